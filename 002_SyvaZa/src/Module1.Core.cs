// The lost native core of the protocol framework. Here its device side is the simulated recorder
// (stubs/RecorderSimulator): the port manager watches the recorders appear and go, a query command
// asks the recorder, and the hub port comes from the recorder's state.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Interop.Native;
using RecorderSimulator;
using SyvaZa;

internal unsafe partial class Module1
{
    /// <summary>
    /// What the port manager calls for each recorder that appears or goes.
    /// </summary>
    internal delegate void LinkCallback(Element* device, DeviceLinkStatusClr linkedStatus);

    internal static void* AllocateMemory(uint size)
    {
        return @new(size);
    }

    internal static void* AllocateZeroed(uint size)
    {
        byte* block = (byte*)@new(size);
        for (uint i = 0; i < size; i++)
        {
            block[i] = 0;
        }
        return block;
    }

    internal static void DestroyObject(void* block)
    {
        delete(block);
    }

    internal static void InitializeLog4cpp_Protocol()
    {
        SetLogEnabled(true);
    }

    internal static void ReleaseLog_Protocol()
    {
        SetLogEnabled(false);
    }

    internal static void InitializeProtocolFramework()
    {
        InitializeUsbBusses();
    }

    internal static void usb_init()
    {
    }

    /// <summary>
    /// Returns the number of busses: one while the recorders' root folder exists.
    /// </summary>
    internal static int usb_find_busses()
    {
        return System.IO.Directory.Exists(Recorders.Root) ? 1 : 0;
    }

    /// <summary>
    /// The 52-byte manager keeps the handle of its recorder watcher in its first word.
    /// </summary>
    internal static PortUsbManager* ConstructPortUsbManager(PortUsbManager* self)
    {
        for (int i = 0; i < 52; i++)
        {
            ((byte*)self)[i] = 0;
        }
        return self;
    }

    internal static void DestructPortUsbManager(PortUsbManager* self)
    {
        IntPtr handle = *(IntPtr*)self;
        if (handle != IntPtr.Zero)
        {
            GCHandle watcher = GCHandle.FromIntPtr(handle);
            ((RecorderWatcher)watcher.Target).Dispose();
            watcher.Free();
            *(IntPtr*)self = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Starts watching the recorders for the manager; each one that appears or goes reaches the
    /// callback as a device record that lives for that call only. The manager watches once: a
    /// later call changes nothing.
    /// </summary>
    internal static void WatchLinks(PortUsbManager* self, LinkCallback callback)
    {
        if (self == null || *(IntPtr*)self != IntPtr.Zero)
        {
            return;
        }
        var watcher = new RecorderWatcher((recorder, devicePath, linked) =>
        {
            Element* device = NewElement(recorder, devicePath);
            try
            {
                callback(device, linked ? DeviceLinkStatusClr.deviceLinked : DeviceLinkStatusClr.deviceRemoved);
            }
            finally
            {
                delete(device);
            }
        });
        *(IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(watcher));
    }

    /// <summary>
    /// The device record of a recorder: hub and port, USB ids, its USB device interface path (the
    /// one given, else its setting-mode one) and its serial number. The caller deletes it.
    /// </summary>
    internal static Element* NewElement(Recorder recorder, string devicePath = null)
    {
        Element* device = (Element*)AllocateZeroed((uint)sizeof(Element));
        device->HubIndex = recorder.Hub;
        device->PortIndex = recorder.Port;
        device->vid = Recorder.Vid;
        device->pid = devicePath == recorder.VolumeDevicePath ? Recorder.DiskPid : Recorder.Pid;
        CopyText(devicePath ?? recorder.DevicePath, device->detailPath, 500);
        CopyText(recorder.SN, device->sn, 32);
        return device;
    }

    /// <summary>
    /// Writes text as zero-terminated ANSI, cut to fit size bytes.
    /// </summary>
    internal static void CopyText(string text, sbyte* target, int size)
    {
        byte[] bytes = Encoding.Default.GetBytes(text ?? string.Empty);
        int length = Math.Min(bytes.Length, size - 1);
        Marshal.Copy(bytes, 0, (IntPtr)target, length);
        target[length] = 0;
    }

    /// <summary>
    /// Writes "hub-port" of the recorder with that serial number, in either mode.
    /// </summary>
    internal static bool cmt(std.ff* sn, sbyte* hubPortName, int hubPortNameLen)
    {
        string serial = NativeStringHelper.FromNativeString(StringData(sn));
        Recorder recorder = Recorders.Present().FirstOrDefault(r => r.SN == serial);
        if (recorder == null || hubPortName == null)
        {
            return false;
        }
        CopyText(recorder.Hub + "-" + recorder.Port, hubPortName, hubPortNameLen);
        return true;
    }

    /// <summary>
    /// The command keeps its opcode in its first two bytes.
    /// </summary>
    internal static QueryCommand* ConstructQueryCommand(QueryCommand* self, ushort opcode)
    {
        for (int i = 0; i < 8212; i++)
        {
            ((byte*)self)[i] = 0;
        }
        *(ushort*)self = opcode;
        return self;
    }

    /// <summary>
    /// Sends the query, with no payload, to the first protocol device (by serial number) and
    /// copies at most length bytes of its reply; returns the whole reply length, 0 when no
    /// recorder answers.
    /// </summary>
    internal static int GetQueryData(QueryCommand* command, sbyte* dest, int length)
    {
        Recorder recorder = Recorders.ProtocolDevices().FirstOrDefault();
        byte[] reply;
        if (command == null || recorder == null || recorder.Execute(*(ushort*)command, null, out reply) != Recorder.Ok)
        {
            return 0;
        }
        Marshal.Copy(reply, 0, (IntPtr)dest, Math.Min(length, reply.Length));
        return reply.Length;
    }

    internal static short GetOperatorMsgBufferLength(int opcode)
    {
        return RecorderCommands.MaxMessageLength(opcode);
    }
}
