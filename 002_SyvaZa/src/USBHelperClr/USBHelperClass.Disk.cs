// The disk-mode members of the USB helper, whose native core is lost. The volumes here are the
// disk/ folders of the simulated recorders in disk mode (stubs/RecorderSimulator); a volume is
// named by its label or by its path. Paths on a volume are relative, with '\' or '/'.
using System;
using System.IO;
using System.Linq;
using System.Text;
using RecorderSimulator;
using SyvaZa;

namespace USBHelperClr
{
    public partial class USBHelperClass
    {
        /// <summary>
        /// The volume labels of the recorders in disk mode.
        /// </summary>
        public string[] FindAllDevice()
        {
            return Recorders.Volumes().Select(r => r.VolumeLabel).ToArray();
        }

        public DISK_DRIVER_INFO[] FindAllDeviceEx()
        {
            return Recorders.Volumes().Select(r => new DISK_DRIVER_INFO { VolumeName = r.VolumeLabel, VolumePath = r.DiskPath }).ToArray();
        }

        /// <summary>
        /// The full paths of every file on the volume; null when the volume is missing.
        /// </summary>
        public string[] SearchFileFromUSBDevice(string volume)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            if (recorder == null || !Directory.Exists(recorder.DiskPath))
            {
                return null;
            }
            return Directory.GetFiles(recorder.DiskPath, "*", SearchOption.AllDirectories);
        }

        /// <summary>
        /// The files under dir on the volume, with their paths relative to the volume (joined by
        /// '\'); empty when dir does not exist. A missing volume throws.
        /// </summary>
        public FILE_INFO[] SearchFileFromUSBDeviceEx(string volume, string dir)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            if (recorder == null)
            {
                throw new DirectoryNotFoundException("volume " + volume + " not found");
            }
            string folder = OnVolume(recorder, dir);
            if (!Directory.Exists(folder))
            {
                return new FILE_INFO[0];
            }
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => new FILE_INFO
            {
                FilePath = f,
                FilePathNoVolume = f.Substring(recorder.DiskPath.Length + 1).Replace(Path.DirectorySeparatorChar, '\\'),
                FileSize = new FileInfo(f).Length,
            }).ToArray();
        }

        /// <summary>
        /// 0 copied, -1 volume missing, -2 the file could not be read, -3 file not found, -4 the
        /// copy does not match the source.
        /// </summary>
        public int CopyFileFromUSBDevice(string volume, string sourceFile, string destFile)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            if (recorder == null)
            {
                return -1;
            }
            string source = OnVolume(recorder, sourceFile);
            if (!File.Exists(source))
            {
                return -3;
            }
            try
            {
                File.Copy(source, destFile, true);
            }
            catch (IOException)
            {
                return -2;
            }
            return new FileInfo(source).Length == new FileInfo(destFile).Length ? 0 : -4;
        }

        /// <summary>
        /// Copies a host file to destFile on the volume, making its folders.
        /// </summary>
        public bool CopyFileToUSBDevice(string volume, string sourceFile, string destFile)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            if (recorder == null || !File.Exists(sourceFile))
            {
                return false;
            }
            string dest = OnVolume(recorder, destFile);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(sourceFile, dest, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// False when the volume or the file is missing.
        /// </summary>
        public bool DeleteFileFromUSBDevice(string volume, string file)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            string path = recorder == null ? null : OnVolume(recorder, file);
            if (path == null || !File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        /// <summary>
        /// The vendor commands answer the recorder's JSON, or null when the volume is missing.
        /// </summary>
        public string ReadDeviceBatteryDumpEnergy(string volume)
        {
            return DiskCommand(volume, "battery");
        }

        public string ReadDeviceBatteryDumpEnergy2(string volume)
        {
            return DiskCommand(volume, "battery");
        }

        public string GatherStartedFlashCommand(string volume)
        {
            return DiskCommand(volume, "gather_started");
        }

        public string GatherFinishedFlashCommand(string volume)
        {
            return DiskCommand(volume, "gather_finished");
        }

        public string GatherExceptionFlashCommand(string volume)
        {
            return DiskCommand(volume, "gather_exception");
        }

        public string GatherProgress(string volume, int percent)
        {
            return DiskCommand(volume, "gather_progress", percent.ToString());
        }

        /// <summary>
        /// Progress of a task of a newer recorder: task type 1 push, 2 gather, 3 firmware.
        /// </summary>
        public string GatherProgress(string volume, int taskType, int percent)
        {
            return DiskCommand(volume, "gather_progress", percent + " " + taskType);
        }

        public string PowerOff(string volume)
        {
            return DiskCommand(volume, "power_off");
        }

        public string Heartbeat(string volume, ulong seqNumber)
        {
            return DiskCommand(volume, "heartbeat", seqNumber.ToString());
        }

        public string StopHeartbeat(string volume)
        {
            return DiskCommand(volume, "stop_heartbeat");
        }

        /// <summary>
        /// The minutes the recorder has been charged.
        /// </summary>
        public string ReadDeviceChargedTimeMins(string volume)
        {
            return DiskCommand(volume, "charged_time");
        }

        public string SwitchDiskModeToSettingModeCommand(string volume)
        {
            return DiskCommand(volume, "setting_mode");
        }

        public string Reboot(string volume)
        {
            return DiskCommand(volume, "reboot");
        }

        /// <summary>
        /// One frame (currentNo of totalNums) of a string for a disk-mode opcode; the first length
        /// bytes of payload are sent.
        /// </summary>
        public string SendTranslateStringCommand(string volume, int opCode, int totalNums, int currentNo, byte[] payload, int length)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            return recorder == null ? null : recorder.TranslateString(opCode, totalNums, currentNo, payload.Take(length).ToArray());
        }

        /// <summary>
        /// Total and free bytes of the volume's TF card.
        /// </summary>
        public bool GetDiskSpaceFromUSBDevice(string volume, ref double TotalSpace, ref double FreeSpace)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            if (recorder == null)
            {
                return false;
            }
            TotalSpace = recorder.TotalBytes();
            FreeSpace = recorder.FreeBytes();
            return true;
        }

        /// <summary>
        /// The root folder of the volume with that label, or null.
        /// </summary>
        public string GetVolumePathByVolueLable(string volume)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            return recorder == null ? null : recorder.DiskPath;
        }

        /// <summary>
        /// The lines of a file on the volume at volumePath, or null when it is missing.
        /// </summary>
        public string[] ReadFile(string volumePath, string logicFilePath)
        {
            Recorder recorder = Recorders.FindVolume(volumePath);
            string path = recorder == null ? null : OnVolume(recorder, logicFilePath);
            return path != null && File.Exists(path) ? File.ReadAllLines(path, Encoding.Default) : null;
        }

        /// <summary>
        /// "hub-port" of the recorder with that serial number, empty when it is not plugged in.
        /// </summary>
        public unsafe string GetHubPortBySN(string sn)
        {
            std.Buffer* serial = Module1.ConstructString((std.Buffer*)Module1.AllocateZeroed(Module1.StringSize), sn);
            sbyte* hubPort = (sbyte*)Module1.AllocateZeroed(64);
            try
            {
                return CPortUsbManagerClr.instance().GetHubPortBySN(serial, hubPort, 64) ? new string(hubPort) : string.Empty;
            }
            finally
            {
                Module1.bgm(serial, true, 0);
                Module1.delete(serial);
                Module1.delete(hubPort);
            }
        }

        private static string DiskCommand(string volume, string command, string detail = null)
        {
            Recorder recorder = Recorders.FindVolume(volume);
            return recorder == null ? null : recorder.DiskCommand(command, detail);
        }

        /// <summary>
        /// A path on the volume as a host path.
        /// </summary>
        private static string OnVolume(Recorder recorder, string path)
        {
            string relative = (path ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(recorder.DiskPath, relative);
        }
    }
}
