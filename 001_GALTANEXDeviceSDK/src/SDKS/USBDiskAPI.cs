/*
 * Provides static wrappers around one shared USBHelperClass instance for devices that appear as
 * USB disks. The wrappers enumerate volumes, list, copy and delete files, report space and
 * battery, and send control commands. Most methods reject a null or empty volume with
 * ArgumentException before calling the helper. Helper calls that answer with JSON pass through
 * GetOutput, which cuts trailing extra text and deserializes the rest, returning the type's
 * default on empty or unparsable replies. Text settings such as user and group names go through
 * SendTranslateStringCommand. It splits the string into fixed-length frames tagged with a command
 * id and stops at the first frame the device does not acknowledge.
 */
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace GALTANEX.DeviceSDK.SDKS
{
    public class USBDiskAPI
    {
        /// <summary>
        /// A single helper instance serves every method and every caller in the process.
        /// </summary>
        private static USBHelperClr.USBHelperClass usbHelper = new USBHelperClr.USBHelperClass();

        #region Command ids
        //设置哑终端ID

        private const int PC_SET_USER_NO = 193;

        //设置哑终端姓名

        private const int PC_SET_USER_NAME = 194;

        //设置警组ID

        private const int PC_SET_GROUP_NO = 195;

        //设置警组姓名

        private const int PC_SET_GROUP_NAME = 196;

        //设置POC服务器账户名

        private const int PC_SET_POC_USER_NAME = 197;

        //设置POC服务器密码

        private const int PC_SET_POC_USER_PASSWD = 198;

        //设置DEM服务器账户名

        private const int PC_SET_DEM_USER_NAME = 199;

        //设置DEM服务器密码

        private const int PC_SET_DEM_USER_PASSWD = 200;

        //设置DEM服务器域名

        private const int PC_SET_DEM_DOMAIN = 201;

        #endregion

        /// <summary>
        /// Passes the helper's result through unchanged, with no null handling.
        /// </summary>
        public static string[] GetDiskDevices()
        {
           return usbHelper.FindAllDevice();
        }

        /// <summary>
        /// Maps volume name to volume path. When several devices report the same volume name, only
        /// the first one found is kept. A null result from the helper gives an empty dictionary
        /// rather than null.
        /// </summary>
        public static Dictionary<string, string> GetDiskDevicesEx()
        {
            var devices = new Dictionary<string, string>();

            var deviceInfos = usbHelper.FindAllDeviceEx();
            if (deviceInfos == null)
            {
                return devices;
            }

            foreach(var deviceInfo in deviceInfos)
            {
                if(devices.ContainsKey(deviceInfo.VolumeName) == false)
                {
                    devices.Add(deviceInfo.VolumeName, deviceInfo.VolumePath);
                }
            }
            return devices;
        }

        public static string[] GetFiles(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
          // Returns the helper's list as is; only the volume argument is checked.
          return  usbHelper.SearchFileFromUSBDevice(volume);
        }

        public static List<Tuple<string, string, long>> GetFilesEx(string volume, string dir)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }

            FILE_INFO[] fileInfos = null;
            // Helper failures are rethrown as a plain Exception whose message names the folder and
            // includes the full original exception text, so callers catching a specific exception
            // type will not see it.
            try
            {
                fileInfos = usbHelper.SearchFileFromUSBDeviceEx(volume, dir);
            }
            catch(Exception ex)
            {
                throw new Exception(string.Format("Search file in folder {0} failed, messgae={1}", dir, ex.ToString()));
            }

            // No files yields null, not an empty list, so callers must check for null.
            if(fileInfos == null || fileInfos.Length == 0)
            {
                return null;
            }

            var fileDetails = new List<Tuple<string, string, long>>();
            fileInfos.ToList().ForEach(file =>
            {
                // Each tuple is (full path, path without the volume part, size) in the helper's
                // order.
                var details = new Tuple<string, string, long>(file.FilePath, 
                    file.FilePathNoVolume, 
                    file.FileSize);
                fileDetails.Add(details);
            });

            return fileDetails;
        }

        public static int CopyFileFromDisk(string volume, string sourceFile, string destFile)
        {
            // The three arguments are checked in order, so the exception names the first empty
            // one; the helper's int result is returned without interpretation.
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }

            if (string.IsNullOrEmpty(sourceFile))
            {
                throw new ArgumentException("sourceFile is null or empty");
            }

            if (string.IsNullOrEmpty(destFile))
            {
                throw new ArgumentException("destFile is null or empty");
            }
            return usbHelper.CopyFileFromUSBDevice(volume, sourceFile, destFile);
        }
        /// <summary>
        /// 拷贝文件到设备中去
        /// </summary>
        /// <param name="volume">卷标</param>
        /// <param name="sourceFile">源文件物理路径</param>
        /// <param name="destFile">USBDisk上文件路径</param>
        /// <returns></returns>
        public static bool CopyFileToDisk(string volume, string sourceFile,string destFile)
        {
            // Same argument checks as CopyFileFromDisk, but the helper here reports a bool instead
            // of an int.
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }

            if (string.IsNullOrEmpty(sourceFile))
            {
                throw new ArgumentException("sourceFile is null or empty");
            }

            if (string.IsNullOrEmpty(destFile))
            {
                throw new ArgumentException("destFile is null or empty");
            }
          return usbHelper.CopyFileToUSBDevice(volume, sourceFile, destFile);
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="volume">卷标</param>
        /// <param name="file">相对路径</param>
        /// <returns></returns>
        public static bool DeleteFile(string volume, string file)
        {
            // The file argument is the path relative to the volume and is passed through
            // unchanged.
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }

            if (string.IsNullOrEmpty(file))
            {
                throw new ArgumentException("file is null or empty");
            }
            return usbHelper.DeleteFileFromUSBDevice(volume, file);
        }

        /// <summary>
        /// 读取电池能量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static BatteryEnergy ReadDeviceBatteryDumpEnergy(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            // This and ReadDeviceBatteryDumpEnergy2 call different helper methods but parse into
            // the same BatteryEnergy. Each returns the type's default when the reply is empty, "?"
            // or unparsable.
            string json = usbHelper.ReadDeviceBatteryDumpEnergy(volume);
            return GetOutput<BatteryEnergy>(json);

        }

        public static BatteryEnergy ReadDeviceBatteryDumpEnergy2(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            string json = usbHelper.ReadDeviceBatteryDumpEnergy2(volume);
            return GetOutput<BatteryEnergy>(json);
        }

        public static SCSICommandResponse SendStartGatherFlashCommand(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            // Like the other command senders below, the parsed response is the type's default on
            // an empty or bad reply, so callers must check it before reading its status.
            string json = usbHelper.GatherStartedFlashCommand(volume);
            return GetOutput<SCSICommandResponse>(json);
        }
        /// <summary>
        /// 发送warden采集成功命令
        /// </summary>
        /// <param name="volume">卷标</param>
        /// <returns>状态</returns>
        public static SCSICommandResponse SendStopGatherFlashCommand(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            string json = usbHelper.GatherFinishedFlashCommand(volume);
            return GetOutput<SCSICommandResponse>(json);
        }

        /// <summary>
        /// 发送warden采集异常命令
        /// </summary>
        /// <param name="volume">卷标</param>
        /// <returns>状态</returns>
        public static SCSICommandResponse SendGatherExceptionFlashCommand(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            string json = usbHelper.GatherExceptionFlashCommand(volume);
            return GetOutput<SCSICommandResponse>(json);
        }

        /// <summary>
        /// 发送进度命令
        /// </summary>
        /// <param name="volume">卷标</param>
        /// <param name="percent">进度</param>
        /// <returns></returns>
        public static SCSICommandResponse SendGatherProgressCommand(string volume, int percent)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            // percent is forwarded without any range check.
            string json = usbHelper.GatherProgress(volume, percent);
            return GetOutput<SCSICommandResponse>(json);
        }
        /// <summary>
        /// 发送切换到设置模式命令
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static SCSICommandResponse SwitchDiskModeToSettingMode(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            string json = usbHelper.SwitchDiskModeToSettingModeCommand(volume);
            return GetOutput<SCSICommandResponse>(json);
        }

        /// <summary>
        /// 发送重启命令
        /// </summary>
        /// <param name="volume">卷标</param>
        /// <returns>状态</returns>
        public static SCSICommandResponse SendRebootCommand(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            string json = usbHelper.Reboot(volume);
            return GetOutput<SCSICommandResponse>(json);
        }

        /// <summary>
        /// 发送写入UserID的命令
        /// </summary>
        /// <param name="volume">卷标</param>
        /// <param name="strValue">UserID</param>
        /// <returns>状态</returns>
        public static SCSICommandResponse SendUserIDCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            // IDs are sent as ASCII, which SendTranslateStringCommand splits into 12-character
            // frames; the name and credential commands below use Unicode and get 6 characters per
            // frame.
            return SendTranslateStringCommand(volume, strValue, PC_SET_USER_NO, EncodingType.ASCII);
        }

        public static SCSICommandResponse SendUserNameCommand(string volume,string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
           return SendTranslateStringCommand(volume, strValue, PC_SET_USER_NAME, EncodingType.Unicode);
        }

        public static SCSICommandResponse SendUnitIDCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            // Group ID uses ASCII framing like the user ID.
            return SendTranslateStringCommand(volume, strValue, PC_SET_GROUP_NO, EncodingType.ASCII);
        }

        public static SCSICommandResponse SendUnitNameCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            return SendTranslateStringCommand(volume, strValue, PC_SET_GROUP_NAME, EncodingType.Unicode);
        }

        public static SCSICommandResponse SendPocUserNameCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            // POC and DEM account names, passwords and domain all use Unicode framing. Unlike
            // volume, strValue is not checked here, so null or empty values reach the splitter.
            return SendTranslateStringCommand(volume, strValue, PC_SET_POC_USER_NAME, EncodingType.Unicode);
        }

        public static SCSICommandResponse SendPocPasswordCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            return SendTranslateStringCommand(volume, strValue, PC_SET_POC_USER_PASSWD, EncodingType.Unicode);
        }

        public static SCSICommandResponse SendDemUserNameCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            return SendTranslateStringCommand(volume, strValue, PC_SET_DEM_USER_NAME, EncodingType.Unicode);
        }

        public static SCSICommandResponse SendDemPasswordCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            return SendTranslateStringCommand(volume, strValue, PC_SET_DEM_USER_PASSWD, EncodingType.Unicode);
        }

        public static SCSICommandResponse SendDemDomainCommand(string volume, string strValue)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            return SendTranslateStringCommand(volume,strValue, PC_SET_DEM_DOMAIN, EncodingType.Unicode);
        }
        /// <summary>
        /// first 10 bytes is identifier, length < 8 character
        /// Parameter:
        /// totalNums is count of 'SCSI-CMD, frames'
        /// currentNo = (1-total),index for current command
        /// byte size is 12, so utf8 is 2, ascii is 6
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="strValue"></param>
        /// <param name="opCode"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static SCSICommandResponse SendTranslateStringCommand(string volume, string strValue, int opCode, EncodingType encoding)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            SCSICommandResponse result = null;
            string json = string.Empty;
            // Characters per frame: 12 for any encoding other than Unicode, and 6 for Unicode.
            int perLength = 12;
            if (encoding == EncodingType.Unicode)
            {
                perLength = 6;
            }

            // Ceiling division gives the frame count; a 14-character Unicode name gives (14 + 5) /
            // 6 = 3 frames of 6, 6 and 2 characters. An empty string gives 0 frames, skips the
            // loop and returns null. A null strValue throws NullReferenceException here.
            int totalNums = (strValue.Length + perLength - 1) / perLength;
            // Frames are numbered from 1 to totalNums, and every frame carries both numbers along
            // with the same opcode.
            int currentNo = 1;

            int offset = 0;
            int curLength = 0;

            while (offset < strValue.Length)
            {
                curLength = strValue.Length - offset;
                if (curLength > perLength)
                {
                    curLength = perLength;
                }
                // Splitting counts UTF-16 chars, so a surrogate pair can be divided across two
                // frames.
                string curString = strValue.Substring(offset, curLength);

                byte[] usbPayload = curString.GetBytes(encoding);
                json = usbHelper.SendTranslateStringCommand(volume, opCode, totalNums, currentNo, usbPayload, usbPayload.Length);
                result = GetOutput<SCSICommandResponse>(json);
                // An unreadable reply or a status other than 1 stops the sequence. That response
                // is returned and the remaining frames are never sent.
                if (result == null || result.status != 1)
                {
                    break;
                }
                offset = offset + curLength;
                currentNo++;
            }
            // When every frame succeeds, this is the response to the last frame.
            return result;
        }

        public static int GetTotalSpace(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            double TotalSpace = 0;
            double FreeSpace = 0;

            // Sizes come back as doubles. Dividing by 1,048,576 and casting to int truncates, so
            // 3,221,225,472 gives 3072. A failed query returns 0.
            var result = usbHelper.GetDiskSpaceFromUSBDevice(volume, ref TotalSpace, ref FreeSpace);
            if (result)
            {
                return (int)(TotalSpace / (1024 * 1024));
            }
            return 0;
        }

        public static int GetFreeSpace(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentException("volume is null or empty");
            }
            double TotalSpace = 0;
            double FreeSpace = 0;
            // Uses the same query as GetTotalSpace but keeps the free value. A failed query also
            // returns 0, which cannot be told apart from a full disk.
            var result = usbHelper.GetDiskSpaceFromUSBDevice(volume, ref TotalSpace, ref FreeSpace);
            if (result)
            {
                return (int)(FreeSpace / ( 1024 * 1024));
            }
            return 0;
        }
        /// <summary>
        /// Deserializer Json
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        internal static T GetOutput<T>(string json)
        {
            try
            {
                // A reply of "?" is treated the same as an empty one.
                if (string.IsNullOrWhiteSpace(json) || json == "?")
                {
                    return default(T);
                }
                //解决返回数据多个}的情况
                json = json.Trim();
                // Everything after the first '}' is dropped, so {"status":1}} becomes
                // {"status":1}. The trim runs first so trailing whitespace does not count as extra
                // text.
                var index = json.IndexOf('}');
                if (index + 1 < json.Length)
                    json = json.Substring(0, index + 1);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                var result = serializer.Deserialize<T>(json);
                return result;
            }
            catch (Exception)
            {
                // Any exception, including malformed JSON, yields default(T), so a parse failure
                // looks the same as an empty reply.
                return default(T);
            }
        }
        /// <summary>
        /// 得到Volume根目录
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static string GetVolumePathByVolueLable(string volume)
        {
            // Passes the volume label straight to the helper without the null or empty check the
            // other methods apply.
            return usbHelper.GetVolumePathByVolueLable(volume);
        }
        /// <summary>
        /// 得到U盘文件
        /// </summary>
        /// <param name="volumePath"></param>
        /// <param name="logicFilePath">逻辑路径</param>
        /// <returns></returns>
        public static string[] ReadFile(string volumePath, string logicFilePath)
        {
            // Returns the helper's lines for the file at the logical path under the given volume
            // root, unchanged.
            return usbHelper.ReadFile(volumePath, logicFilePath);
        }

        /// <summary>
        /// 获取USB深度与Hub
        /// 用于开发人员测试SDK
        /// </summary>
        /// <param name="sn"></param>
        /// <returns>clr.tuple(hub level, port level)</returns>
        public static Tuple<int,int> GetHubPortBySn(string sn)
        {
            string tmp = string.Empty;
            try
            {
                // NUL characters padding either end of the helper's string are trimmed. If the
                // call throws, tmp stays empty and the result is (0, 0).
                tmp = usbHelper.GetHubPortBySN(sn).Trim(new char[] { '\0' });
            }
            catch (Exception ex)
            {
            }
           
            int hubLevel = 0;
            int portLevel = 0;

            // Expects "hub-port": "2-5" gives (2, 5). Empty segments from repeated dashes are
            // dropped, and a missing or non-numeric part becomes 0.
            var hubPortLevels = tmp.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (hubPortLevels.Count() > 0)
            {
                try
                {
                    hubLevel = Convert.ToInt32(hubPortLevels[0]);
                }
                catch (Exception ex)
                {
                    hubLevel = 0;
                }
            }

            if (hubPortLevels.Count() > 1)
            {
                try
                {
                    portLevel = Convert.ToInt32(hubPortLevels[1]);
                }
                catch (Exception ex)
                {
                    portLevel = 0;
                }
            }

            // Negative values are clamped to 0, so neither level in the result is ever negative.
            return Tuple.Create<int, int>(hubLevel < 0 ? 0 : hubLevel, portLevel < 0 ? 0 : portLevel);
        }
    }
}
