/*
 * Drives one recorder through JalrevanDeviceManager from the command line. Main registers the
 * callbacks, blocks until OnTerminalStatus reports the named recorder linked, lets Run carry out
 * the one task, then releases the manager and closes its port service. The callbacks reach Main
 * only through the three events and the static fields: _sn filters status reports, _onlineGuid
 * carries the link's guid to the gather task, and _succeeded carries a task's outcome from Finish
 * to Await. The exit code is 0 for success, 1 for a failure or timeout, and 2 for bad usage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JALREVAN.StructInfo;
using JALREVAN.WsJalrevanService;

namespace WsJalrevanHost
{
    /// <summary>
    /// Plays the outside management system that calls the service entry: creates
    /// JalrevanDeviceManager, registers the eight callbacks (each prints what it receives), waits
    /// for the recorder named on the command line to link, runs the one task the command line
    /// names on it, and ends.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed when fewer than two arguments are given or the task is unknown; each task name
        /// listed is a case label in Run.
        /// </summary>
        private const string Usage =
            "WsJalrevanHost <task> <SN> [arguments]\n" +
            "  watch                       report the recorder linking, then unlinking (delete its folder)\n" +
            "  ports                       GetPortInfo, then SetPriorityPorts with the recorder's port\n" +
            "  query                       mode, using mode, device info, battery, charged time, disk space\n" +
            "  gather <dest>               SetTaskGaInfo: gather the recorder's files to <dest>\\<SN>\n" +
            "  firmware <package>          SetTaskFwInfo: copy the package to the recorder, then reboot\n" +
            "  write <folder>              SetTaskWpInfo: write frequency from a template folder with readme.xml\n" +
            "  read                        SetTaskRpInfo: read frequency to a .tcf file\n" +
            "  push <file>                 PushBatchWriteFrequencyFile: an .xtpl or a template file\n" +
            "  zfy-set <no> <name> <unit no> <unit name>    SetZFYInfo\n" +
            "  zfy-get                     GetZFYInfo\n" +
            "  zfy-file <file>             SetZFYInfoOnFile (recorder in disk mode)\n" +
            "  sigkey <file>               SendVideoDigitalSignatureKey\n" +
            "  time | poweroff | reboot | tosetting | pregather | disablemixed | clearlogs\n" +
            "  sdkpassword <password>      SetSDKPassword\n" +
            "The recorder's admin password is taken from RECORDER_PASSWORD, else 888888.";

        /// <summary>
        /// These are manual-reset events and nothing resets them, so once set they stay set.
        /// Finished is shared by every task kind, which works because Run starts only one awaited
        /// task per run.
        /// </summary>
        private static readonly ManualResetEvent Linked = new ManualResetEvent(false);
        private static readonly ManualResetEvent Unlinked = new ManualResetEvent(false);
        private static readonly ManualResetEvent Finished = new ManualResetEvent(false);
        /// <summary>
        /// Set before RegisterCallback, so OnTerminalStatus can filter even the first status
        /// report.
        /// </summary>
        private static string _sn;
        private static string _onlineGuid;
        /// <summary>
        /// Finish writes this before setting Finished, and Await reads it only after the wait
        /// returns, so the value read belongs to the final report.
        /// </summary>
        private static bool _succeeded;

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine(Usage);
                return 2;
            }

            // arg is the first task argument, or empty. more holds every argument from index 2 on,
            // so more[0] equals arg and At(more, 1) is the task's second argument.
            string task = args[0], sn = args[1], arg = args.Length > 2 ? args[2] : "";
            string password = Environment.GetEnvironmentVariable("RECORDER_PASSWORD") ?? "888888";
            _sn = sn;
            // The call without a file reads the log4net section of the program's config file.
            log4net.Config.XmlConfigurator.Configure();
            // The service entry's read task keeps its files under %TEMP%, which a Windows service has.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TEMP")))
            {
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            }

            var manager = new JalrevanDeviceManager();
            // The callbacks are positional: port status, terminal status, then the write, firmware
            // and gather reports, the port question, then the read and push-file reports. The
            // gather callback must return an int and the port question a bool; this host answers
            // true for every port.
            manager.RegisterCallback(
                info => Print("PortStatus", info),
                OnTerminalStatus,
                info => Finish("ExecTaskWpStatus", info, info.State),
                info => Finish("ExecTaskFwStatus", info, info.State),
                info =>
                {
                    Finish("ExecTaskGaStatus", info, info.State);
                    return 0;
                },
                (portType, portName) =>
                {
                    Print("AllowUsePort", new { portType, portName });
                    return true;
                },
                info => Finish("ExecTaskReadStatus", info, info.State),
                info => Finish("ExecTaskPushFileStatus", info, info.State));

            // If no Linked report for this SN arrives within 30 seconds, Main returns 1 without
            // calling ReleaseResourceBeforeTerminated or ClosePortService.
            if (!Linked.WaitOne(TimeSpan.FromSeconds(30)))
            {
                Console.WriteLine("Recorder " + sn + " did not link.");
                return 1;
            }

            // Cleanup follows whatever Run returns, including failed and timed-out tasks.
            int result = Run(manager, task, sn, arg, args.Skip(2).ToArray(), password);
            Console.WriteLine("ReleaseResourceBeforeTerminated: " + manager.ReleaseResourceBeforeTerminated());
            manager.ClosePortService();
            return result;
        }

        private static int Run(JalrevanDeviceManager manager, string task, string sn, string arg, string[] more, string password)
        {
            switch (task)
            {
                case "watch":
                    Console.WriteLine("Linked; delete the recorder's folder to unlink it.");
                    // The recorder is already linked here; this waits up to five minutes for its
                    // UnLinked report.
                    return Unlinked.WaitOne(TimeSpan.FromMinutes(5)) ? 0 : 1;
                case "ports":
                    // count starts as the array's length, and after the call only the first count
                    // entries are read.
                    var ports = new QueryPortInfo[16];
                    int count = ports.Length;
                    Console.WriteLine("GetPortInfo: " + manager.GetPortInfo(ref ports, ref count));
                    ports.Take(count).ToList().ForEach(p => Print("Port", p));
                    // Only ports whose TEI equals the SN become priority ports; if none match, an
                    // empty list is set.
                    var mine = ports.Take(count).Where(p => p.TEI == sn).Select(p => p.PortName).ToList();
                    manager.SetPriorityPorts(mine);
                    Console.WriteLine("SetPriorityPorts: " + string.Join(",", mine));
                    return 0;
                case "query":
                    Console.WriteLine("GetDeviceMode: " + manager.GetDeviceMode(sn));
                    Console.WriteLine("GetDeviceUsingMode: " + manager.GetDeviceUsingMode(sn));
                    Console.WriteLine("GetDeviceInfo: " + manager.GetDeviceInfo(sn, "admin", password, out DeviceInfo info));
                    Print("DeviceInfo", info);
                    Console.WriteLine("GetBatteryEnergy: " + manager.GetBatteryEnergy(sn));
                    Console.WriteLine("GetChangedTimeMins: " + manager.GetChangedTimeMins(sn));
                    Console.WriteLine("GetDiskFreeSpace: " + manager.GetDiskFreeSpace(sn));
                    Console.WriteLine("GetDiskTotalSpace: " + manager.GetDiskTotalSpace(sn));
                    return 0;
                case "gather":
                    // OnlineGuid is the one saved from this recorder's Linked report; only the
                    // gather task passes it on.
                    var gaInfo = new TaskGaInfo { Path = arg, TEI = sn, TaskID = "1", UPwd = password, OnlineGuid = _onlineGuid };
                    return Await(manager.SetTaskGaInfo(gaInfo));
                case "firmware":
                    // The exit code comes from the task's final report, and the program waits one
                    // second before cleanup.
                    int upgraded = Await(manager.SetTaskFwInfo(new TaskFwInfo { Path = arg, TEI = sn, TaskID = "1", UPwd = password }));
                    // The firmware task reboots the recorder just after its final report.
                    Thread.Sleep(1000);
                    return upgraded;
                case "write":
                    return Await(manager.SetTaskWpInfo(new TaskWpInfo { Path = arg, TEI = sn, TaskID = "1", WPwd = password }));
                case "read":
                    return Await(manager.SetTaskRpInfo(new TaskReadInfo { TEI = sn, TaskID = "1", Pwd = password }));
                case "push":
                    return Await(manager.PushBatchWriteFrequencyFile(new TaskPfInfo { Path = arg, TEI = sn, TaskID = "1", Pwd = password }));
                case "zfy-set":
                    // For "zfy-set 7 A 3 B", more is ["7","A","3","B"], so UserNo is "7", UserName
                    // "A", UnitNo "3" and UnitName "B"; a missing value becomes "".
                    var zfy = new ZFYInfo { UserNo = arg, UserName = At(more, 1), UnitNo = At(more, 2), UnitName = At(more, 3) };
                    // SetZFYInfo and SendVideoDigitalSignatureKey count as successful on their
                    // named status codes; the other int calls count as successful on 0.
                    return Code("SetZFYInfo", manager.SetZFYInfo(sn, zfy, password), TaskExecutedStatusCodes.SetZFYSuccess);
                case "zfy-get":
                    int error = 0;
                    // The exit code follows the error filled in by reference, not the returned
                    // info.
                    Print("GetZFYInfo", manager.GetZFYInfo(sn, password, ref error));
                    return Code("GetZFYInfo error", error, 0);
                case "zfy-file":
                    return Code("SetZFYInfoOnFile", manager.SetZFYInfoOnFile(sn, arg), 0);
                case "sigkey":
                    return Code("SendVideoDigitalSignatureKey", manager.SendVideoDigitalSignatureKey(sn, arg), TaskExecutedStatusCodes.SendKeySuccess);
                case "time":
                    return Done("SetDeviceTime", manager.SetDeviceTime(sn, DateTime.Now));
                case "poweroff":
                    return Code("PowerOff", manager.PowerOff(sn), 0);
                case "reboot":
                    return Code("RebootDevice", manager.RebootDevice(sn), 0);
                case "tosetting":
                    return Done("SwitchDiskModeToSettingMode", manager.SwitchDiskModeToSettingMode(sn));
                case "pregather":
                    // Only TEI and UPwd are set here; Path and TaskID keep their defaults.
                    return Done("SetPreGatherTask", manager.SetPreGatherTask(new TaskGaInfo { TEI = sn, UPwd = password }));
                case "disablemixed":
                    return Done("DisableBussinessInMixedMode", manager.DisableBussinessInMixedMode(sn));
                case "sdkpassword":
                    return Done("SetSDKPassword", manager.SetSDKPassword(arg));
                case "clearlogs":
                    manager.ClearLogsBefore();
                    // ClearLogsBefore returns nothing, so this task always exits 0.
                    return Done("ClearLogsBefore", true);
                default:
                    Console.WriteLine(Usage);
                    return 2;
            }
        }

        private static void OnTerminalStatus(TerminalStatusInfo info)
        {
            Print("TerminalStatus", info);
            // Reports for other recorders are printed but change no state.
            if (info.TEI != _sn)
            {
                return;
            }

            // States arrive as the enum member names, so Linked is compared as the string
            // "Linked".
            if (info.State == DeviceLinkedStateCodes.Linked.ToString())
            {
                _onlineGuid = info.OnlineGuid;
                Linked.Set();
            }
            else if (info.State == DeviceLinkedStateCodes.UnLinked.ToString())
            {
                Unlinked.Set();
            }
        }

        /// <summary>
        /// Prints a task's report; a final one (failure or success) ends the wait of Await.
        /// </summary>
        private static void Finish(string name, object info, string state)
        {
            Print(name, info);
            // Any other state is only printed. A final one records its outcome before setting
            // Finished, so Await sees the right value.
            if (state == TaskStateCodes.TaskExecutedFailure.ToString() || state == TaskStateCodes.TaskExecutedSuccess.ToString())
            {
                _succeeded = state == TaskStateCodes.TaskExecutedSuccess.ToString();
                Finished.Set();
            }
        }

        /// <summary>
        /// accepted is only printed: even a refused task waits up to two minutes for a final report
        /// and then returns 1.
        /// </summary>
        private static int Await(bool accepted)
        {
            Console.WriteLine("Task accepted: " + accepted);
            if (!Finished.WaitOne(TimeSpan.FromMinutes(2)))
            {
                Console.WriteLine("No final report.");
                return 1;
            }

            return _succeeded ? 0 : 1;
        }

        private static int Code(string name, int code, int success)
        {
            Console.WriteLine(name + ": " + code);
            // With code 0 and success 0 this returns 0; any other code returns 1.
            return code == success ? 0 : 1;
        }

        private static int Done(string name, bool done)
        {
            Console.WriteLine(name + ": " + done);
            return done ? 0 : 1;
        }

        private static string At(string[] values, int index)
        {
            return index < values.Length ? values[index] : "";
        }

        private static void Print(string name, object info)
        {
            // Lists the public properties by reflection. For the anonymous object from the port
            // question this prints "portType=… portName=…"; public fields would not show.
            var values = info.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(info, null));
            Console.WriteLine(name + ": " + string.Join(" ", values));
        }
    }
}
