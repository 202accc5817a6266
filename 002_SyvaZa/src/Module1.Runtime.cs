// The C runtime, Win32 and container helpers that the decompiled Module1 calls but that came from
// the lost native image. They do their work in managed code (Marshal, Monitor). The list, map and
// vector helpers keep the 32-bit layouts that the surrounding code reads; nothing in this build
// reaches them.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

internal unsafe partial class Module1
{
    internal static bool apk;
    internal static uint g_LogLev;
    internal static uint g_LogModule;
    internal static void* atk;
    internal static int aym;

    private static readonly ConcurrentDictionary<IntPtr, object> CriticalSections = new ConcurrentDictionary<IntPtr, object>();

    #region C runtime and Win32

    internal static void* @new(uint size)
    {
        return Marshal.AllocHGlobal((IntPtr)size).ToPointer();
    }

    internal static void delete(void* block)
    {
        if (block != null)
        {
            Marshal.FreeHGlobal((IntPtr)block);
        }
    }

    /// <summary>
    /// Placement delete: the storage belongs to someone else, so nothing is freed.
    /// </summary>
    internal static void delete(void* block, void* place)
    {
    }

    internal static void* memmove(void* dest, void* src, nuint count)
    {
        Buffer.MemoryCopy(src, dest, (long)count, (long)count);
        return dest;
    }

    /// <summary>
    /// Returns 0, or 22 (EINVAL) for a null pointer, or 34 (ERANGE) when count exceeds destSize.
    /// </summary>
    internal static int memcpy_s(void* dest, uint destSize, void* src, uint count)
    {
        if (dest == null || src == null)
        {
            return 22;
        }
        if (count > destSize)
        {
            return 34;
        }
        Buffer.MemoryCopy(src, dest, destSize, count);
        return 0;
    }

    internal static int _wcsicmp(char* left, char* right)
    {
        return Math.Sign(string.Compare(new string(left), new string(right), StringComparison.OrdinalIgnoreCase));
    }

    internal static void* CreateMutexW(void* attributes, int initialOwner, char* name)
    {
        var mutex = name == null ? new Mutex(initialOwner != 0) : new Mutex(initialOwner != 0, new string(name));
        return GCHandle.ToIntPtr(GCHandle.Alloc(mutex)).ToPointer();
    }

    private static object SectionLock(bS.Uf* section)
    {
        return CriticalSections.GetOrAdd((IntPtr)section, _ => new object());
    }

    internal static void EnterCriticalSection(bS.Uf* section)
    {
        Monitor.Enter(SectionLock(section));
    }

    internal static int TryEnterCriticalSection(bS.Uf* section)
    {
        return Monitor.TryEnter(SectionLock(section)) ? 1 : 0;
    }

    internal static void LeaveCriticalSection(bS.Uf* section)
    {
        Monitor.Exit(SectionLock(section));
    }

    /// <summary>
    /// Major version in the low byte, minor in the next, build in the high word; the top bit stays
    /// clear as on NT.
    /// </summary>
    internal static uint GetVersion()
    {
        Version version = Environment.OSVersion.Version;
        return (uint)(version.Major & 0xFF) | (uint)(version.Minor & 0xFF) << 8 | (uint)(Math.Max(0, version.Build) & 0x7FFF) << 16;
    }

    /// <summary>
    /// Flag 64 (GMEM_ZEROINIT) zero-fills the block.
    /// </summary>
    internal static void* GlobalAlloc(uint flags, nuint size)
    {
        return (flags & 64U) != 0 ? AllocateZeroed((uint)size) : @new((uint)size);
    }

    internal static void* GlobalFree(void* block)
    {
        delete(block);
        return null;
    }

    /// <summary>
    /// Code page 0 is the system ANSI code page. A length of -1 converts up to and with the
    /// terminating null. With no output buffer it returns the size needed; with one too small it
    /// returns 0.
    /// </summary>
    internal static int WideCharToMultiByte(uint codePage, uint flags, char* wide, int wideLength, sbyte* multi, int multiLength, sbyte* defaultChar, int* usedDefaultChar)
    {
        string text = wideLength < 0 ? new string(wide) + "\0" : new string(wide, 0, wideLength);
        byte[] bytes = (codePage == 0 ? Encoding.Default : Encoding.GetEncoding((int)codePage)).GetBytes(text);
        if (multiLength == 0)
        {
            return bytes.Length;
        }
        if (multiLength < bytes.Length)
        {
            return 0;
        }
        Marshal.Copy(bytes, 0, (IntPtr)multi, bytes.Length);
        return bytes.Length;
    }

    #endregion

    #region allocation failures, logging, CRC

    /// <summary>
    /// The allocator's out-of-memory report.
    /// </summary>
    internal static void dpp()
    {
        throw new OutOfMemoryException();
    }

    /// <summary>
    /// The managed allocator keeps no failure state, so there is nothing to reset.
    /// </summary>
    internal static void ResetState()
    {
    }

    private static CLog* s_log;

    /// <summary>
    /// The process log object, made on first use.
    /// </summary>
    internal static CLog* cku()
    {
        if (s_log == null)
        {
            s_log = (CLog*)AllocateZeroed(4);
        }
        return s_log;
    }

    internal static void chh(CLog* log)
    {
        ResetAndReturnClog(log);
    }

    /// <summary>
    /// A log entry owns no storage of its own.
    /// </summary>
    internal static void chn(CLog.ZY* entry)
    {
    }

    internal static void cmm()
    {
        SetLogEnabled(false);
    }

    /// <summary>
    /// CRC-16/CCITT (polynomial 0x1021, initial value 0xFFFF) over len bytes.
    /// </summary>
    internal static ushort CalBufferCRC(byte* data, ushort len)
    {
        ushort crc = 0xFFFF;
        for (int i = 0; i < len; i++)
        {
            crc ^= (ushort)(data[i] << 8);
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
        }
        return crc;
    }

    #endregion

    #region strings, lists, maps and vectors of the native layouts

    /// <summary>
    /// std::string: a 16-byte buffer (its first word points at the heap block when the capacity
    /// is 16 or more), then size and capacity as pointer-sized words.
    /// </summary>
    internal static uint StringSize => (uint)(16 + 2 * IntPtr.Size);

    internal static std.Buffer* ConstructString(std.Buffer* self, string text)
    {
        byte[] bytes = Encoding.Default.GetBytes(text ?? string.Empty);
        byte* data = (byte*)self;
        if (bytes.Length >= 16)
        {
            data = (byte*)@new((uint)bytes.Length + 1);
            *(void**)self = data;
        }
        Marshal.Copy(bytes, 0, (IntPtr)data, bytes.Length);
        data[bytes.Length] = 0;
        *(nuint*)((byte*)self + 16) = (nuint)bytes.Length;
        *(nuint*)((byte*)self + 16 + IntPtr.Size) = (nuint)Math.Max(15, bytes.Length);
        return self;
    }

    internal static sbyte* StringData(std.ff* self)
    {
        return *(nuint*)((byte*)self + 16 + IntPtr.Size) >= 16 ? *(sbyte**)self : (sbyte*)self;
    }

    /// <summary>
    /// Frees the heap block of a built string and leaves it empty with room for 15 chars.
    /// </summary>
    internal static void bgm(std.Buffer* self, bool built, uint newSize)
    {
        if (built && *(nuint*)((byte*)self + 16 + IntPtr.Size) >= 16)
        {
            delete(*(void**)self);
        }
        *(nuint*)((byte*)self + 16 + IntPtr.Size) = 15;
        *(nuint*)((byte*)self + 16) = newSize;
        *((byte*)self + newSize) = 0;
    }

    /// <summary>
    /// A head node whose two links point at itself, as an empty list or tree starts.
    /// </summary>
    private static void* BuyHeadNode(uint size)
    {
        int* node = (int*)AllocateZeroed(size);
        node[0] = (int)node;
        node[1] = (int)node;
        node[2] = (int)node;
        return node;
    }

    internal static void* cce(void* tree, nint left, nint right)
    {
        return BuyHeadNode(16);
    }

    internal static std.ni* cfe(std.ne* list, std.ni* next, std.ni* prev)
    {
        return (std.ni*)BuyHeadNode(40);
    }

    internal static void* cfh(std.ListHead* list, nint next, nint prev)
    {
        return BuyHeadNode(40);
    }

    internal static void* cqq(std.BufferHead* list, nint next, nint prev)
    {
        return BuyHeadNode(40);
    }

    /// <summary>
    /// Erases every node of the list (head at offset 0, size at 4) and leaves it empty.
    /// </summary>
    internal static void den(std.nc* list)
    {
        int head = *(int*)list;
        int node = *(int*)head;
        while (node != head)
        {
            int next = *(int*)node;
            FreeDescriptorNode((std.nd*)list, (std.ni*)node);
            node = next;
        }
        *(int*)head = head;
        *(int*)(head + 4) = head;
        *(int*)((byte*)list + 4) = 0;
    }

    /// <summary>
    /// Erases every node of the tree (head at offset 0; links left 0, parent 4, right 8).
    /// </summary>
    internal static void cdr(std.mq* map)
    {
        int head = *(int*)map;
        EraseTree(head, *(int*)(head + 4));
        delete((void*)head);
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
    }

    private static void EraseTree(int head, int node)
    {
        if (node == 0 || node == head)
        {
            return;
        }
        EraseTree(head, *(int*)node);
        EraseTree(head, *(int*)(node + 8));
        delete((void*)node);
    }

    internal static void ccy(bS.pm* descriptor)
    {
        DestroyDescriptorMap(descriptor);
    }

    internal static void cgc(TreeNodeRef* self, uint flags)
    {
        if ((flags & 1U) != 0)
        {
            delete(self);
        }
    }

    /// <summary>
    /// The record owns nothing beyond its own block.
    /// </summary>
    internal static void clf(bS.Z7* self)
    {
    }

    /// <summary>
    /// Release of a shared control block: the use count at offset 4, the weak count at 8.
    /// </summary>
    internal static void bsd(uint counter)
    {
        int* block = (int*)counter;
        if (Interlocked.Decrement(ref block[1]) == 0 && Interlocked.Decrement(ref block[2]) == 0)
        {
            delete(block);
        }
    }

    internal static void btf(bS.ZN* target, bS.ZN* source)
    {
        int counter = *(int*)((byte*)source + 4);
        if (counter != 0)
        {
            Interlocked.Increment(ref ((int*)counter)[1]);
        }
        *(int*)target = *(int*)source;
        *(int*)((byte*)target + 4) = counter;
    }

    internal static void bsq(std.lg* vector)
    {
        delete((void*)*(int*)vector);
        ClearEntryVector(vector, 0);
    }

    /// <summary>
    /// Iterator debugging is off, so there are no iterator lists to swap.
    /// </summary>
    internal static void dry(bS.Yg* left, bS.Yg* right)
    {
    }

    /// <summary>
    /// The entries are plain data: there is nothing to destroy.
    /// </summary>
    internal static void DisposeCursor(Cursor* cursor)
    {
    }

    /// <summary>
    /// A node value is the 32 bytes after the 8-byte node header.
    /// </summary>
    internal static void dfw(pm* target, pm* source)
    {
        memmove(target, source, 32);
    }

    internal static void deb(ListNodeBase* target, ListNodeBase* source)
    {
        memmove(target, source, 32);
    }

    internal static void chx(std.nu* self)
    {
        for (int i = 0; i < 5; i++)
        {
            ((int*)self)[i] = 0;
        }
    }

    /// <summary>
    /// Appends one pointer to the block at offset 0 (count at offset 16), growing it by one slot.
    /// </summary>
    internal static void cic(std.nu* self, CLog.ZY** value)
    {
        uint count = *(uint*)((byte*)self + 16);
        int* slots = (int*)@new((count + 1) * 4);
        if (count != 0)
        {
            memmove(slots, (void*)*(int*)self, count * 4);
            delete((void*)*(int*)self);
        }
        slots[count] = *(int*)value;
        *(int*)self = (int)slots;
        *(uint*)((byte*)self + 16) = count + 1;
    }

    internal static CLog.ZY** cje(std.ny* self)
    {
        return (CLog.ZY**)*(int*)self;
    }

    internal static void ResetBuilder(TextBuilder* builder)
    {
        *(int*)((byte*)builder + 12) = 0;
        *(int*)((byte*)builder + 16) = 0;
    }

    internal static void FinishBuilder(TextBuilder* builder)
    {
        ResetBuilder(builder);
    }

    /// <summary>
    /// Moves the 556-byte entries of [first, last) to dest and returns the end of what was written.
    /// </summary>
    internal static bS.ZA* dde(std.rf first, std.rf last, bS.ZA* dest, std.li* allocator, bS.Ul category)
    {
        uint size = (uint)(last.Ptr - first.Ptr);
        memmove(dest, (void*)first.Ptr, size);
        return (bS.ZA*)((byte*)dest + size);
    }

    /// <summary>
    /// Rotates [first, last) so that mid comes first.
    /// </summary>
    internal static void ddg(bS.ZA* first, bS.ZA* mid, bS.ZA* last, int* distanceTag, bS.ZA* valueTag)
    {
        uint head = (uint)((byte*)mid - (byte*)first), tail = (uint)((byte*)last - (byte*)mid);
        void* saved = @new(head);
        memmove(saved, first, head);
        memmove(first, mid, tail);
        memmove((byte*)first + tail, saved, head);
        delete(saved);
    }

    #endregion

    #region USB host (Windows only)

    /// <summary>
    /// The filter driver's device list exists only on Windows; here there is none.
    /// </summary>
    internal static FilterList* EnumDevice(int present, int installed, int needInstall)
    {
        return null;
    }

    /// <summary>
    /// Hub string descriptors are read through a Windows hub handle; here the fetch fails.
    /// </summary>
    internal static bS.pG* GetStringDescriptor(void* hubDevice, uint connectionIndex, byte descriptorIndex, ushort languageId)
    {
        return null;
    }

    #endregion
}
