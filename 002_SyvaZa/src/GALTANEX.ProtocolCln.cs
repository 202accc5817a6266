/*
 * Provides the raw memory and layout helpers that the unmanaged list, map, vector and counted
 * containers in Module1 rely on, plus a few logging, USB and device-enumeration entry points.
 * Allocation helpers turn an element count into a byte size, refuse counts whose size would wrap a
 * 32-bit unsigned value, and call ResetState and return null when no block is obtained. Construct
 * helpers write into caller-provided storage inside try/finally, so the storage is released if
 * construction throws. Accessors read and write fields at fixed byte offsets in the container
 * structs, so any change to those layouts must be mirrored here. Logging settings are kept in
 * static fields shared across the class.
 */
#pragma warning disable 109
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using Interop.Native;

internal unsafe partial class Module1
{
    /// <summary>
    /// The ceiling is the largest count whose size at 40 bytes per node fits in a uint: 107374182 *
    /// 40 = 4294967280, and one more would exceed 4294967295. The node allocators below enforce the
    /// same bound.
    /// </summary>
    internal static unsafe uint MaxCountNn(std.NodeArray* self)
    {
        return 107374182;
    }

    /// <summary>
    /// Returns the same pointer it receives, with nothing read or written through it.
    /// </summary>
    internal static unsafe std.nl* PassThroughNl(std.nl* self)
    {
        return self;
    }

    /// <summary>
    /// Same 107374182 ceiling as MaxCountNn; the argument is not read.
    /// </summary>
    internal static unsafe uint MaxCountNp(std.np* _Al)
    {
        return 107374182;
    }

    internal static unsafe std.NodeArray* PassThroughNn(std.NodeArray* self)
    {
        return self;
    }

    internal static unsafe uint MaxCountNr(std.NodeAllocator* _Al)
    {
        return 107374182;
    }

    internal static unsafe std.np* PassThroughNp(std.np* self)
    {
        return self;
    }

    internal static unsafe uint MaxCountNpAlt(std.np* self)
    {
        return 107374182;
    }

    internal static unsafe std.NodeAllocator* PassThroughNr(std.NodeAllocator* self)
    {
        return self;
    }

    internal static unsafe uint MaxCountNrAlt(std.NodeAllocator* self)
    {
        return 107374182;
    }

    internal static unsafe pm* PassThroughPm(pm* _Arg)
    {
        return _Arg;
    }

    internal static unsafe ListNodeBase* PassThroughPi(ListNodeBase* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Has no body, so neither _Ptr nor the slot it points at is touched.
    /// </summary>
    internal static unsafe void DeallocateNoOpMs(std.MapAllocator* _Al, std.TreeNode** _Ptr)
    {
    }

    /// <summary>
    /// Passes the node reference to cgc with a second argument of 0; the allocator argument is not
    /// read.
    /// </summary>
    internal static unsafe void DestroyZ5(std.MapAllocator* _Al, TreeNodeRef* _Ptr)
    {
        cgc(_Ptr, 0);
    }

    /// <summary>
    /// _Count and self are ignored; the whole block is released by a single delete call.
    /// </summary>
    internal static unsafe void DeallocateNi(std.nl* self, std.ni* _Ptr, uint _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// The stored value begins 8 bytes into the node, so a node at address 1000 yields its value at
    /// 1008.
    /// </summary>
    internal static unsafe pm* GetValuePmFromNode(std.ni* _Pnode)
    {
        return (pm*)((byte*)_Pnode + 8);
    }

    internal static unsafe void DeallocateNj(std.NodeArray* self, std.ListNode* _Ptr, uint _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe ListNodeBase* GetValuePiFromNode(std.ListNode* _Pnode)
    {
        return (ListNodeBase*)((byte*)_Pnode + 8);
    }

    /// <summary>
    /// Worked example: a count of 3 requests 120 bytes from AllocateMemory. A count of 0 returns
    /// null without allocating or calling ResetState, so a null result alone does not show that
    /// allocation failed.
    /// </summary>
    internal static unsafe std.ni* AllocateNi(std.nl* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            // The bound stops _Count * 40 from wrapping past uint range; a larger count skips
            // allocation, leaves the pointer null and takes the failure branch.
            if (_Count <= 107374182)
            {
                _Ptr = AllocateMemory(_Count * 40);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (std.ni*)_Ptr;
    }

    /// <summary>
    /// Frees the block the same way DeallocateNi does; count and self are not read.
    /// </summary>
    internal static unsafe void DeallocateNiFromNp(std.np* self, std.ni* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Identical sizing, bound and failure handling to AllocateNi, typed for list nodes.
    /// </summary>
    internal static unsafe std.ListNode* AllocateNj(std.NodeArray* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 107374182)
            {
                _Ptr = AllocateMemory(_Count * 40);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (std.ListNode*)_Ptr;
    }

    internal static unsafe void DeallocateNjFromNr(std.NodeAllocator* self, std.ListNode* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Same 40-byte sizing and failure path as AllocateNi, reached through the np allocator.
    /// </summary>
    internal static unsafe std.ni* AllocateNiFromNp(std.np* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 107374182)
            {
                _Ptr = AllocateMemory(_Count * 40);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (std.ni*)_Ptr;
    }

    internal static unsafe std.ListNode* AllocateNjFromNr(std.NodeAllocator* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 107374182)
            {
                _Ptr = AllocateMemory(_Count * 40);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (std.ListNode*)_Ptr;
    }

    internal static unsafe pm* PassThroughPmValue(pm* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// If dfw throws, constructed stays false and the finally block passes _Ptr to delete before
    /// the exception propagates; on success, or when _Ptr is null, nothing is freed.
    /// </summary>
    internal static unsafe void ConstructPmAt(std.nl* self, pm* _Ptr, pm* _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                dfw(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe ListNodeBase* PassThroughPiValue(ListNodeBase* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Mirrors ConstructPmAt for list values, with deb doing the construction.
    /// </summary>
    internal static unsafe void ConstructPiAt(std.NodeArray* self, ListNodeBase* _Ptr, ListNodeBase* _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                deb(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void DeallocateNoOpMsPtr(std.MapAllocator* self, std.TreeNode** _Ptr)
    {
    }

    internal static unsafe void DestroyZ5Alt(std.MapAllocator* self, TreeNodeRef* _Ptr)
    {
        cgc(_Ptr, 0);
    }

    internal static unsafe std.ni** PassThroughNiPtr(std.ni** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Copies the pointer stored at _V0 into the slot at _Ptr; when _Ptr is null the write is
    /// skipped and _V0 is not read.
    /// </summary>
    internal static unsafe void AssignNiPtrAt(std.nl* self, std.ni** _Ptr, std.ni** _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.ListNode** PassThroughNjPtr(std.ListNode** _Val)
    {
        return _Val;
    }

    internal static unsafe void AssignNjPtrAt(std.NodeArray* self, std.ListNode** _Ptr, std.ListNode** _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// hint is not read; only _Count decides the size, with the same 40-byte stride and limit as
    /// AllocateNi.
    /// </summary>
    internal static unsafe std.ni* AllocateNiByCount(uint _Count, std.ni* hint)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 107374182)
            {
                _Ptr = AllocateMemory(_Count * 40);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (std.ni*)_Ptr;
    }

    internal static unsafe std.ListNode* AllocateNjByCount(uint _Count, std.ListNode* hint)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 107374182)
            {
                _Ptr = AllocateMemory(_Count * 40);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (std.ListNode*)_Ptr;
    }

    /// <summary>
    /// Same try/finally release as ConstructPmAt; the allocator argument is not read.
    /// </summary>
    internal static unsafe void ConstructPmAtNp(std.np* _Al, pm* _Ptr, pm* _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                dfw(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void ConstructPiAtNr(std.NodeAllocator* _Al, ListNodeBase* _Ptr, ListNodeBase* _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                deb(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.ni** PassThroughNiPtrArg(std.ni** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same conditional pointer copy as AssignNiPtrAt, reached through the np allocator.
    /// </summary>
    internal static unsafe void AssignNiPtrAtNp(std.np* _Al, std.ni** _Ptr, std.ni** _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.ListNode** PassThroughNjPtrArg(std.ListNode** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignNjPtrAtNr(std.NodeAllocator* _Al, std.ListNode** _Ptr, std.ListNode** _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void ConstructPmAtNpAlt(std.np* self, pm* _Ptr, pm* _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                dfw(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void ConstructPiAtNrAlt(std.NodeAllocator* self, ListNodeBase* _Ptr, ListNodeBase* _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                deb(_Ptr, _V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void AssignNiPtrAtNpAlt(std.np* self, std.ni** _Ptr, std.ni** _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void AssignNjPtrAtNrAlt(std.NodeAllocator* self, std.ListNode** _Ptr, std.ListNode** _V0)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Reinterprets self as a std.Buffer and calls bgm with true and 0.
    /// </summary>
    internal static unsafe void ReleaseP5(p5* self)
    {
        bgm((std.Buffer*)self, true, 0);
    }

    /// <summary>
    /// Calls EnumDevice with the fixed triple (1, 0, 0); the three siblings differ only in that
    /// triple: (1, 1, 0), (1, 0, 1) and (0, 1, 0).
    /// </summary>
    internal static unsafe FilterList* EnumDeviceFilterAll()
    {
        return EnumDevice(1, 0, 0);
    }

    internal static unsafe FilterList* EnumDeviceFilterPresentInstalled()
    {
        return EnumDevice(1, 1, 0);
    }

    internal static unsafe FilterList* EnumDeviceFilterNeedInstall()
    {
        return EnumDevice(1, 0, 1);
    }

    internal static unsafe FilterList* EnumDeviceFilterInstalled()
    {
        return EnumDevice(0, 1, 0);
    }

    /// <summary>
    /// The Win32 GetVersion result has its high bit clear on NT-based Windows, so a value below
    /// 2147483648 yields 1 and any other value yields 0.
    /// </summary>
    internal static int usb_registry_is_nt()
    {
        return GetVersion() < 2147483648u ? 1 : 0;
    }

    /// <summary>
    /// Walks a sequence of consecutive zero-terminated wide strings ended by an empty entry,
    /// comparing each whole entry with str. A nonzero no_case uses _wcsicmp; otherwise an inline
    /// loop compares characters exactly. It returns the start of the first matching entry, or null
    /// on reaching the empty entry. Example: for "ab\0cd\0\0" and "cd", the first entry differs,
    /// src moves past "ab" and its terminator, and the second entry matches.
    /// </summary>
    internal static unsafe sbyte* usb_registry_mz_string_find(char* src, char* str, int no_case)
    {
        while (*src != '\0')
        {
            int compare;
            if (no_case != 0)
            {
                compare = _wcsicmp(src, str);
            }
            else
            {
                char* left = src;
                char* right = str;
                // Advances while both characters agree and neither has ended; the first differing
                // pair sets the sign below, and reaching both terminators together gives 0.
                while (*left == *right && *left != '\0')
                {
                    left++;
                    right++;
                }
                if ((short)*left > (short)*right)
                {
                    compare = 1;
                }
                else if ((short)*left < (short)*right)
                {
                    compare = -1;
                }
                else
                {
                    compare = 0;
                }
            }
            if (compare == 0)
            {
                return (sbyte*)src;
            }
            // Moves to this entry's terminator and then one past it, landing on the next entry or
            // on the empty entry that stops the loop.
            char* end = src;
            while (*end != '\0')
            {
                end++;
            }
            src = end + 1;
        }
        return null;
    }

    /// <summary>
    /// Both arguments are ignored and false is returned on every call.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InitializeFilter(sbyte* deviceId, Element* deviceDetail)
    {
        return false;
    }

    /// <summary>
    /// Zeroes the 32-bit field at offset 4; flags is not read. The nu, nv and nw versions below do
    /// the same.
    /// </summary>
    internal static unsafe void ClearNtCounter(std.nt* self, uint flags)
    {
        *(int*)((byte*)self + 4) = 0;
    }

    internal static unsafe void ClearNuCounter(std.nu* self, uint flags)
    {
        *(int*)((byte*)self + 4) = 0;
    }

    internal static unsafe void ClearNvCounter(std.nv* self, uint flags)
    {
        *(int*)((byte*)self + 4) = 0;
    }

    internal static unsafe void ClearNwCounter(std.nw* self, uint flags)
    {
        *(int*)((byte*)self + 4) = 0;
    }

    /// <summary>
    /// chn runs on every call, self is freed only when bit 0 of flags is set, and the same pointer
    /// value is returned in both cases.
    /// </summary>
    internal static unsafe void* DestroyLogEntry(CLog.ZY* self, uint flags)
    {
        chn(self);
        if ((flags & 1) != 0)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Zeroes the 32-bit fields at offsets 60, 64, 68 and 84 and leaves the bytes between them
    /// alone. ResetJjState clears the matching set shifted down by 4: 56, 60, 64 and 80.
    /// </summary>
    internal static unsafe void ResetJhState(std.jh* self, uint flags)
    {
        *(int*)((byte*)self + 60) = 0;
        *(int*)((byte*)self + 64) = 0;
        *(int*)((byte*)self + 68) = 0;
        *(int*)((byte*)self + 84) = 0;
    }

    internal static unsafe void ResetJjState(std.jj* self, uint flags)
    {
        *(int*)((byte*)self + 56) = 0;
        *(int*)((byte*)self + 60) = 0;
        *(int*)((byte*)self + 64) = 0;
        *(int*)((byte*)self + 80) = 0;
    }

    internal static unsafe std.nt* ResetAndReturnNt(std.nt* self)
    {
        // The nt struct is handed to chx as an nu, so both views must share one layout; the size
        // at offset 16 is read the same way through either type.
        chx((std.nu*)self);
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNtEmpty(std.nt* self)
    {
        // Tests the count at offset 16, the same field GetNtSize, GetNuSize and ReleaseNuRef use.
        return *(int*)((byte*)self + 16) == 0;
    }

    internal static unsafe uint GetNtSize(std.nt* self)
    {
        return *(uint*)((byte*)self + 16);
    }

    internal static unsafe void AssignNtFromPointer(std.nt* self, CLog.ZY** _Val)
    {
        cic((std.nu*)self, _Val);
    }

    internal static unsafe void ReleaseNtRef(std.nt* self)
    {
        ReleaseNuRef((std.nu*)self);
    }

    internal static unsafe uint GetNuSize(std.nu* self)
    {
        return *(uint*)((byte*)self + 16);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNuEmpty(std.nu* self)
    {
        return *(int*)((byte*)self + 16) == 0;
    }

    /// <summary>
    /// Decrements the count at offset 16 and changes nothing when the count is already zero. When
    /// the count reaches zero, the field at offset 12 is cleared; otherwise that field is
    /// incremented. Example: count 3 and field 5 become count 2 and field 6, while count 1 and
    /// field 5 become count 0 and field 0.
    /// </summary>
    internal static unsafe void ReleaseNuRef(std.nu* self)
    {
        uint count = *(uint*)((byte*)self + 16);
        if (count != 0)
        {
            count = count - 1;
            *(uint*)((byte*)self + 16) = count;
            if (count == 0)
            {
                *(int*)((byte*)self + 12) = 0;
            }
            else
            {
                *(int*)((byte*)self + 12) = *(int*)((byte*)self + 12) + 1;
            }
        }
    }

    internal static unsafe void NoOpNx(std.nx* self)
    {
    }

    internal static unsafe void FinalizeNw(std.nw* self)
    {
        FinishBuilder((TextBuilder*)self);
    }

    internal static unsafe void NoOpNy(std.ny* self)
    {
    }

    /// <summary>
    /// Differs from ReleaseNuRef only while the count stays above zero: count 3 and field 5 become
    /// count 2 and field 5, with offset 12 left as it was.
    /// </summary>
    internal static unsafe void DecrementNuRef(std.nu* self)
    {
        uint count = *(uint*)((byte*)self + 16);
        if (count != 0)
        {
            count = count - 1;
            *(uint*)((byte*)self + 16) = count;
            if (count == 0)
            {
                *(int*)((byte*)self + 12) = 0;
            }
        }
    }

    internal static unsafe std.nz* PassThroughNz(std.nz* self)
    {
        return self;
    }

    /// <summary>
    /// After ResetBuilder, the block held in the first pointer-sized field is freed and the field
    /// is set to null, so the struct no longer refers to the freed block.
    /// </summary>
    internal static unsafe void DestroyNv(std.nv* self)
    {
        ResetBuilder((TextBuilder*)self);
        delete(*(void**)self);
        *(void**)self = null;
    }

    internal static unsafe std.oc* PassThroughOcArg(std.nv* self, std.oc* target)
    {
        return target;
    }

    /// <summary>
    /// Four bytes per element; 1073741823 * 4 = 4294967292 is the largest product that fits in a
    /// uint. A count of 5 requests 20 bytes, and a count of 0 returns null without calling
    /// ResetState.
    /// </summary>
    internal static unsafe CLog.ZY** AllocateZyPtrArray(std.oc* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 1073741823)
            {
                _Ptr = AllocateMemory(_Count * 4);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (CLog.ZY**)_Ptr;
    }

    internal static unsafe void DeallocateZyPtrArray(std.oc* self, CLog.ZY** _Ptr, uint _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe void DeallocateZyPtrPtrArray(std.oy* self, CLog.ZY*** _Ptr, uint _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Masks _Off divided by 4 with the field at offset 8 minus one, which equals a modulo only
    /// when that field is a power of two. Example: field 8 and _Off 20 give 7 &amp; 5 = 5. A field
    /// of 0 turns the mask into all ones.
    /// </summary>
    internal static unsafe uint ComputeNwBucket(std.nw* self, uint _Off)
    {
        return (uint)(*(int*)((byte*)self + 8) - 1) & (_Off >> 2);
    }

    internal static unsafe CLog.ZY** GetNxBegin(std.nx* self)
    {
        return cje((std.ny*)self);
    }

    /// <summary>
    /// Same 1073741823 ceiling that the 4-byte allocators enforce.
    /// </summary>
    internal static unsafe uint GetNuMaxSize(std.nu* self)
    {
        return 1073741823;
    }

    internal static unsafe void DeallocateZyPtrNz(std.nz* self, CLog.ZY** _Ptr, uint count)
    {
        delete(_Ptr);
    }

    internal static unsafe CLog.ZY** AllocateZyPtrNz(std.nz* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 1073741823)
            {
                _Ptr = AllocateMemory(_Count * 4);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (CLog.ZY**)_Ptr;
    }

    internal static unsafe std.oc* PassThroughOc(std.oc* self)
    {
        return self;
    }

    internal static unsafe CLog.ZY*** AllocateZyPtrPtrOy(std.oy* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 1073741823)
            {
                _Ptr = AllocateMemory(_Count * 4);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (CLog.ZY***)_Ptr;
    }

    internal static unsafe void DeallocatePtrPtrPb(std.pb* self, CLog.ZY*** _Ptr, uint count)
    {
        delete(_Ptr);
    }

    internal static unsafe uint GetOcMaxSize(std.oc* self)
    {
        return 1073741823;
    }

    internal static unsafe CLog.ZY*** AllocatePtrPtrPb(std.pb* self, uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 1073741823)
            {
                _Ptr = AllocateMemory(_Count * 4);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (CLog.ZY***)_Ptr;
    }

    internal static unsafe uint GetNzMaxSize(std.nz* _Al)
    {
        return 1073741823;
    }

    internal static unsafe uint GetNzMaxSizeAlt(std.nz* self)
    {
        return 1073741823;
    }

    internal static unsafe void NoOpOcPointer(std.oc* self, CLog.ZY** _Ptr)
    {
    }

    /// <summary>
    /// Writes only when _Ptr is not null; unlike the Assign*At helpers, there is no try/finally
    /// here.
    /// </summary>
    internal static unsafe void AssignOcPointer(std.oc* self, CLog.ZY** _Ptr, CLog.ZY** _V0)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_V0;
        }
    }

    internal static unsafe std.oy* PassThroughOy(std.oy* self, std.oc* _Right)
    {
        return self;
    }

    internal static unsafe void NoOpOcPtrPtr(std.oc* self, CLog.ZY*** _Ptr)
    {
    }

    /// <summary>
    /// The byte count is the element count times the pointer size, and memmove allows the source
    /// and destination to overlap. The result points one past the last element written: moving 3
    /// elements with 4-byte pointers copies 12 bytes and returns _Dest + 3. An empty range copies
    /// nothing and returns _Dest.
    /// </summary>
    internal static unsafe CLog.ZY*** MoveRangePtrPtr(CLog.ZY*** _First, CLog.ZY*** _Last, CLog.ZY*** _Dest, std.oy* _Al)
    {
        uint count = (uint)((_Last - _First) * sizeof(CLog.ZY**));
        return (CLog.ZY***)((byte*)memmove(_Dest, _First, count) + count);
    }

    internal static unsafe void NoOpDestroyRange(CLog.ZY*** _First, CLog.ZY*** _Last, std.oy* _Al)
    {
    }

    /// <summary>
    /// hint is not read; the sizing and failure path match AllocateZyPtrArray.
    /// </summary>
    internal static unsafe CLog.ZY** AllocateZyPtrByCount(uint _Count, CLog.ZY** hint)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 1073741823)
            {
                _Ptr = AllocateMemory(_Count * 4);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (CLog.ZY**)_Ptr;
    }

    internal static unsafe CLog.ZY*** AllocatePtrPtrByCount(uint _Count, CLog.ZY*** hint)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (_Count <= 1073741823)
            {
                _Ptr = AllocateMemory(_Count * 4);
            }
            if (_Ptr == null)
            {
                ResetState();
                return null;
            }
        }
        return (CLog.ZY***)_Ptr;
    }

    internal static unsafe void NoOpDeallocateZy(std.nz* _Al, CLog.ZY** _Ptr)
    {
    }

    internal static unsafe CLog.ZY** PassThroughZyPtr(CLog.ZY** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignZyPtr(std.nz* _Al, CLog.ZY** _Ptr, CLog.ZY** _V0)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_V0;
        }
    }

    internal static unsafe std.pb* PassThroughPb(std.pb* self, std.nz* allocator)
    {
        return self;
    }

    internal static unsafe void NoOpDeallocatePtrPtr(std.nz* _Al, CLog.ZY*** _Ptr)
    {
    }

    /// <summary>
    /// Returns a zero-initialized jd; first and last are not read.
    /// </summary>
    internal static unsafe jd CreateDefaultJd(CLog.ZY*** first, CLog.ZY*** last)
    {
        return default(jd);
    }

    /// <summary>
    /// Performs the same move as MoveRangePtrPtr; the allocator and tag are not read.
    /// </summary>
    internal static unsafe CLog.ZY*** MoveRangePtrPtrWithJd(CLog.ZY*** _First, CLog.ZY*** _Last, CLog.ZY*** _Dest, std.oy* allocator, jd tag)
    {
        uint count = (uint)((_Last - _First) * sizeof(CLog.ZY**));
        return (CLog.ZY***)((byte*)memmove(_Dest, _First, count) + count);
    }

    /// <summary>
    /// Returns null whatever value is passed.
    /// </summary>
    internal static unsafe CLog.ZY*** ReturnNullPtrPtr(CLog.ZY*** value)
    {
        return null;
    }

    internal static unsafe void NoOpDestroyRangeWithJd(CLog.ZY*** _First, CLog.ZY*** _Last, std.oy* _Al, jd tag)
    {
    }

    internal static unsafe void AssignZyPtrNz(std.nz* self, CLog.ZY** _Ptr, CLog.ZY** _Val)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_Val;
        }
    }

    internal static unsafe void NoOpDeallocateZyNz(std.nz* self, CLog.ZY** _Ptr)
    {
    }

    internal static unsafe void NoOpDeallocatePtrPtrNz(std.nz* self, CLog.ZY*** _Ptr)
    {
    }

    /// <summary>
    /// Writes *_Val into _Count consecutive slots, rereading _Val on each pass, and returns the
    /// slot after the last one written; a count of 0 returns _Dest unchanged.
    /// </summary>
    internal static unsafe CLog.ZY*** FillPtrPtrRange(CLog.ZY*** _Dest, uint _Count, CLog.ZY*** _Val)
    {
        while (_Count > 0)
        {
            *_Dest = *_Val;
            _Count = _Count - 1;
            _Dest++;
        }
        return _Dest;
    }

    internal static unsafe void ResetSw(TextBlock* self, uint flags)
    {
        *(int*)self = 0;
    }

    /// <summary>
    /// Passes the result of cku directly to chh.
    /// </summary>
    internal static unsafe void ResetLogState()
    {
        chh(cku());
    }

    /// <summary>
    /// The three setters only store into static fields read elsewhere in the class; level and
    /// module values are not range-checked.
    /// </summary>
    internal static void SetLogEnabled([MarshalAs(UnmanagedType.U1)] bool bEnable)
    {
        apk = bEnable;
    }

    internal static void SetLogLevel(uint uLevel)
    {
        g_LogLev = uLevel;
    }

    internal static void SetLogModule(uint uModule)
    {
        g_LogModule = uModule;
    }

    internal static unsafe void ResetClogState(CLog* self, uint flags)
    {
        *(int*)self = 0;
    }

    /// <summary>
    /// Clears the first 32-bit field like ResetClogState and returns self for use in an expression.
    /// </summary>
    internal static unsafe CLog* ResetAndReturnClog(CLog* self)
    {
        *(int*)self = 0;
        return self;
    }

    internal static unsafe void ResetZu(ZU* self, uint flags)
    {
        *(int*)self = 0;
    }

    /// <summary>
    /// Clears the first field and the fields at offsets 60 and 64; flags is not read.
    /// </summary>
    internal static unsafe void ResetZa(Za* self, uint flags)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 60) = 0;
        *(int*)((byte*)self + 64) = 0;
    }

    internal static unsafe void ResetPo(std.PoVector* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPq(std.PqHolder* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPr(std.PrHolder* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPs(std.PsLink* self, uint flags)
    {
        *(int*)self = 0;
    }

    /// <summary>
    /// Creates an unnamed mutex with default security and no initial ownership, and atk receives
    /// whatever CreateMutexW returns, including null on failure.
    /// </summary>
    internal static unsafe void CreateAtkMutex()
    {
        atk = CreateMutexW(null, 0, null);
    }

    internal static unsafe void ResetPt(std.ValuePointer* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPu(std.ValueIterator* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPv(std.NodeIterator* self, uint flags)
    {
        *(int*)self = 0;
    }

    /// <summary>
    /// Clears the two adjacent 32-bit fields at offsets 0 and 4; ResetZn does the same for its
    /// struct.
    /// </summary>
    internal static unsafe void ResetZf(ThreadHandle* self, uint flags)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
    }

    internal static unsafe void ResetPj(std.TreeIterator* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetZn(ZN* self, uint flags)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
    }

    internal static unsafe void ResetMp(std.TreeIteratorCopy* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetNb(std.ListHolder* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPw(std.ListIteratorHolder* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetNs(std.ListContainer* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPx(std.ListIterator* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetNm(std.ListHead* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetNa(std.na* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetNk(std.ListLinkHolder* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetPz(std.PairIteratorSource* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetQa(std.BufferContainer* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetQb(std.BufferHead* self, uint flags)
    {
        *(int*)self = 0;
    }

    internal static unsafe void ResetQc(std.ArrayLink* self, uint flags)
    {
        *(int*)self = 0;
    }

    /// <summary>
    /// usb_init runs before usb_find_busses, because the libusb bus scan depends on the library
    /// being initialized first.
    /// </summary>
    internal static void InitializeUsbBusses()
    {
        usb_init();
        usb_find_busses();
    }

    /// <summary>
    /// The kind field sits at offset 12; the three predicates compare it with 1, 3 and 2.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsZ7KindOne(ThreadRecord* self)
    {
        return *(int*)((byte*)self + 12) == 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsZ7KindThree(ThreadRecord* self)
    {
        return *(int*)((byte*)self + 12) == 3;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsZ7KindTwo(ThreadRecord* self)
    {
        return *(int*)((byte*)self + 12) == 2;
    }

    /// <summary>
    /// Copies 556 bytes starting 24 bytes into the record; 556 is also the Element stride in
    /// GetLgElementAt, so deviceDetail must have room for a full Element.
    /// </summary>
    internal static unsafe void CopyZ7DeviceDetail(ThreadRecord* self, Element* deviceDetail)
    {
        memcpy_s(deviceDetail, 556, (byte*)self + 24, 556);
    }

    /// <summary>
    /// Offset 548 falls inside the 556 bytes CopyZ7DeviceDetail copies from offset 24, at byte 524
    /// of that block.
    /// </summary>
    internal static unsafe sbyte* GetZ7NameString(ThreadRecord* self)
    {
        return (sbyte*)((byte*)self + 548);
    }

    /// <summary>
    /// Copies only the first 32-bit word of self into target and returns target, so the call can be
    /// nested.
    /// </summary>
    internal static unsafe std.NodeIterator* CopyMqToPv(std.mq* self, std.NodeIterator* target)
    {
        *(int*)target = *(int*)self;
        return target;
    }

    /// <summary>
    /// Returns the 32-bit word at offset 4.
    /// </summary>
    internal static unsafe uint GetMqSecondWord(std.mq* self)
    {
        return *(uint*)((byte*)self + 4);
    }

    /// <summary>
    /// Takes the first field, the start of the element block; CopyLgEndToPt takes the field at
    /// offset 4 instead.
    /// </summary>
    internal static unsafe std.ValuePointer* CopyLgToPt(std.VectorBase* self, std.ValuePointer* target)
    {
        *(int*)target = *(int*)self;
        return target;
    }

    internal static unsafe std.ValuePointer* CopyLgEndToPt(std.VectorBase* self, std.ValuePointer* target)
    {
        *(int*)target = *(int*)((byte*)self + 4);
        return target;
    }

    /// <summary>
    /// Elements lie 556 bytes apart from the start pointer, so position 2 is 1112 bytes past the
    /// start.
    /// </summary>
    internal static unsafe Element* GetLgElementAt(std.VectorBase* self, uint _Pos)
    {
        return (Element*)(*(byte**)self + _Pos * 556);
    }

    /// <summary>
    /// DisposeCursor runs first, and then the end field is set equal to the start field, so the
    /// range reads as empty afterwards.
    /// </summary>
    internal static unsafe void ResetLgEnd(std.VectorBase* self)
    {
        DisposeCursor((Cursor*)self);
        *(int*)((byte*)self + 4) = *(int*)self;
    }

    internal static unsafe Element* GetPtFirst(std.ValuePointer* self)
    {
        return *(Element**)self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualPu(std.ValueIterator* self, std.ValueIterator* _Right)
    {
        // Compares only the first 32-bit word of each iterator; NotEqualPj and NotEqualPx do the
        // same.
        return *(int*)self != *(int*)_Right;
    }

    internal static unsafe TreeNodeRef* GetPvPayload(std.NodeIterator* self)
    {
        // Follows the node pointer held in the first field and skips its first 8 bytes, as
        // GetValuePmFromNode does.
        return (TreeNodeRef*)(*(byte**)self + 8);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualPj(std.TreeIterator* self, std.TreeIterator* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// Zeroes the head and the size at offset 4 first, then stores the result of cfh as the head;
    /// GetNbSize later reads that offset-4 size.
    /// </summary>
    internal static unsafe std.ListHolder* InitializeNb(std.ListHolder* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(void**)self = cfh((std.ListHead*)self, 0, 0);
        return self;
    }

    internal static unsafe std.ListIteratorHolder* CopyNbToPw(std.ListHolder* self, std.ListIteratorHolder* target)
    {
        *(int*)target = *(int*)self;
        return target;
    }

    internal static unsafe uint GetNbSize(std.ListHolder* self)
    {
        return *(uint*)((byte*)self + 4);
    }

    internal static unsafe ListNodeBase* GetPwPayload(std.ListIteratorHolder* self)
    {
        return (ListNodeBase*)(*(byte**)self + 8);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualPx(std.ListIterator* self, std.ListIterator* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// Same zero-then-assign sequence as InitializeNb, with cqq supplying the head and GetPzSize
    /// reading offset 4.
    /// </summary>
    internal static unsafe std.PairIteratorSource* InitializePz(std.PairIteratorSource* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(void**)self = cqq((std.BufferHead*)self, 0, 0);
        return self;
    }

    internal static unsafe uint GetPzSize(std.PairIteratorSource* self)
    {
        return *(uint*)((byte*)self + 4);
    }

    /// <summary>
    /// Frees the block referenced by the first field but leaves the field itself holding the old
    /// pointer; DestroyQa behaves the same way.
    /// </summary>
    internal static unsafe void DestroyNs(std.ListContainer* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void DestroyQa(std.BufferContainer* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe std.TreeIterator* CopyMqToPj(std.mq* self, std.TreeIterator* target)
    {
        *(int*)target = *(int*)self;
        return target;
    }

    /// <summary>
    /// _Al is not read; uses the same zero-then-assign-head pattern, with cce supplying the head.
    /// </summary>
    internal static unsafe std.my* InitializeMy(std.my* self, MapAllocatorBase* _Al)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(void**)self = cce((std.MapContainer*)self, 0, 0);
        return self;
    }

    /// <summary>
    /// Returns target and does not read self.
    /// </summary>
    internal static unsafe std.MapBase* PassThroughMv(std.MapBase* self, std.MapBase* target)
    {
        return target;
    }

    /// <summary>
    /// True only for a pointer in the half-open range from the start field up to, but not
    /// including, the end field at offset 4; the end address itself gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsInLgRange(std.VectorBase* self, Element* _Ptr)
    {
        return (byte*)_Ptr < *(byte**)((byte*)self + 4) && *(byte**)self <= (byte*)_Ptr;
    }

    /// <summary>
    /// Has no body, so the elements from first to last are left as they are.
    /// </summary>
    internal static unsafe void NoOpLgRange(std.VectorBase* self, Element* first, Element* last)
    {
    }
}
