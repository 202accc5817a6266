/*
 * Wraps one attached device, named by its identity string, behind the IDeviceClient interface, and
 * turns each request into a read or write through A12API with a command code, a text encoding and
 * a size argument. Every device call is made while holding a per-instance lock, so calls from
 * several threads on one instance are serialized; Monitor locks are reentrant, so methods that
 * call each other under the lock do not deadlock. The model number is cached in a shared field and
 * drives how some commands are sent: buffer sizes, alternate parameter codes and the time-zone
 * command. Configuration writes usually end with a save-settings command, which is what makes the
 * earlier writes take effect. File transfer, app removal and time-zone setup build little-endian
 * byte buffers by hand before sending them.
 */
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceService.Extensions;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.DeviceClient;
using GALTANEX.DeviceService.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GALTANEX.DeviceSDK.SDKs;
using EncodingType = GALTANEX.DeviceSDK.Models.EncodingType;

namespace DeviceAccess
{
    /// <summary>
    /// Holds only the identity, the operation password, a lock object and the cached model number,
    /// so two instances for the same identity do not share a lock and can still talk to the device
    /// at the same time.
    /// </summary>
    internal class DeviceClientImpl : IDeviceClient
    {
        /// <summary>
        /// Key that every A12API call is addressed to; GetSN also compares it with the serial the
        /// device reports.
        /// </summary>
        public string DeviceIdentity { get; set; }

        /// <summary>
        /// Set by the caller and read only by the template-based WriteFrequency, which
        /// authenticates with it before writing a new PC login password.
        /// </summary>
        public string OperationPassword { get; set; }

        /// <summary>
        /// Guards every device exchange on this instance; it is created in the constructor so it
        /// exists before any method runs.
        /// </summary>
        private object _syncObject;


        /// <summary>
        /// Model number cache shared by GetModelNumber, IsVm750Device, IsGC550 and
        /// HandleSupportEXDevice. GetModelNumber always re-reads it from the device, while the
        /// three helpers read the device only when the cache is null or empty.
        /// </summary>
        private string _modelname;

        public DeviceClientImpl(string deviceIdentity)
        {
            this._syncObject = new object();
            this.DeviceIdentity = deviceIdentity;
        }

        public string GetProductId()
        {
            lock (this._syncObject)
            {
                // The size argument 0 is passed for plain UTF-8 text fields, as in most reads
                // here.
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_PRODUCT_ID, EncodingType.UTF8, 0);
            }
        }

        public string GetIdCode()
        {
            // Returns a constant and never contacts the device.
            return "DEFID";
        }

        public string GetVolumeLabel()
        {
            string productId = this.GetProductId();
            if (string.IsNullOrEmpty(productId))
            {
                return string.Empty;
            }
            // Product ids of the form "GC550" followed by at least seven more characters take the
            // label straight from the id, with no second device read. For example, an id of
            // "GC550ABCDEFGH" (13 characters) gives Substring(5, 7) = "ABCDEFG". Shorter GC550 ids
            // and all other ids fall through to the serial read below.
            if (productId.StartsWith("GC550") && productId.Length >= 0xc)
            {
                return productId.Substring(5, 7);
            }
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_SERIAL, EncodingType.UTF8, 0);
            }
        }

        public string GetSerialNumber()
        {
            // Delegates to GetSN, so it also throws when the reported serial differs from
            // DeviceIdentity.
            return this.GetSN();
        }

        public string GetSN()
        {
            string sN;
            lock (this._syncObject)
            {
                // 读取SN号
                sN = A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_DEV_SN, EncodingType.UTF8, 0);
                // The device's own serial must equal the identity this client was created for. A
                // mismatch means the request reached a different unit than the one named, so the
                // result is not trusted and is not returned.
                if (!sN.Equals(DeviceIdentity))
                {
                    // 为了兼容3045和残存在HUB的脏数据
                    AppLogger.LogHelper.LogWarning(string.Format("DeviceIdentity = {0},GetSN={1}", DeviceIdentity, sN));
                    // 调试模式跳过
                    if (DeviceIdentity != "1234567")
                    {
                        // The warning code is written to both the expected identity and the
                        // identity the device reported, so that both units are told about the
                        // mismatch before the exception leaves.
                        A12API.WriteDeviceDetail(DeviceIdentity, (int)GCDeviceErrorCode.SHOW_WRITE_READ_WARNING);
                        A12API.WriteDeviceDetail(sN, (int)GCDeviceErrorCode.SHOW_WRITE_READ_WARNING);

                        // The exception is thrown inside the lock block; the lock statement
                        // releases the lock as the exception propagates.
                        throw new DeviceCommException(DeviceIdentity, sN);
                    }
                }
            }
            return sN;
        }

        public string GetModelName()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_DEV_NAME, EncodingType.UTF8, 0);
            }
        }

        public string GetModelNumber()
        {
            lock (this._syncObject)
            {
                // This refreshes the shared cache on every call, so a later IsVm750Device or
                // IsGC550 uses whatever model this call read.
                this._modelname = A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_DEV_CODE, EncodingType.UTF8, 0);
            }
            return this._modelname;
        }

        private bool IsVm750Device()
        {
            // The model is read from the device only on the first use, or while the cache is still
            // empty; after that the cached value is reused.
            if (string.IsNullOrEmpty(this._modelname))
            {
                // This runs inside callers that already hold _syncObject; it works only because C#
                // locks are reentrant on the same thread.
                this._modelname = this.GetModelNumber();
            }
            return ModelNumberHelper.IsVM750Device(this._modelname);
        }

        public string GetConfigVersion()
        {
            try
            {
                lock (this._syncObject)
                {
                    return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_CONFIG_VER, EncodingType.UTF8, 0);
                }
            }
            catch (Exception)
            {
                // Any failure, including a device error, is reported as this fixed version string
                // instead of an exception, so callers always get a version.
                return "V1.0.01.000";
            }

        }

        public string GetUserName()
        {
            lock (this._syncObject)
            {
                // VM750 models use the larger 0x7e (126) size argument for the UTF-16 user name,
                // and other models use 0x40 (64). The read size must match the device's field
                // layout.
                if (this.IsVm750Device())
                {
                    return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_USER_NAME, EncodingType.UTF16, 0x7e);
                }
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_USER_NAME, EncodingType.UTF16, 0x40);
            }
        }

        public string GetUserNumber()
        {
            lock (this._syncObject)
            {
                // User number is UTF-8 with size 0, unlike the UTF-16 sized name fields.
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_USER_NO, EncodingType.UTF8, 0);
            }
        }

        public string GetUnitName()
        {
            lock (this._syncObject)
            {
                // 以太机尺寸扩充至126字节
                if (this.IsVm750Device())
                {
                    // The choice of size follows the same VM750 test as GetUserName, and the model
                    // lookup happens inside the lock.
                    return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_UNIT_NAME, EncodingType.UTF16, 0x7e);
                }
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_UNIT_NAME, EncodingType.UTF16, 0x40);
            }
        }

        public string GetUnitNumber()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_UNIT_NO, EncodingType.UTF8, 0);
            }
        }

        /// <summary>
        /// Writes the user profile field by field and then sends one save command. The user name
        /// and user number are written every time, while each later field is written only when it
        /// is not null or empty, so a blank value leaves the device's stored value unchanged.
        /// </summary>
        public void SetZFYInfo(ZFYUserInfo userInfo)
        {
            lock (this._syncObject)
            {
                // 以太机尺寸扩充至126字节
                if (this.IsVm750Device())
                {
                    // Uses the same size rule as GetUserName, so the name read back fits the field
                    // that was written.
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_USER_NAME, userInfo.UserName, EncodingType.UTF16, 0x7e);
                }
                else
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_USER_NAME, userInfo.UserName, EncodingType.UTF16, 0x40);
                }
                // Written even when UserNo is empty, so an empty value here is sent to the device
                // as is.
                A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_USER_NO, userInfo.UserNo, EncodingType.UTF8, 0);
                if (!string.IsNullOrEmpty(userInfo.UnitName))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_UNIT_NAME, userInfo.UnitName, EncodingType.UTF16, 0);
                }

                if (!string.IsNullOrEmpty(userInfo.UnitNo))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_UNIT_NO, userInfo.UnitNo, EncodingType.UTF8, 0);
                }

                if (!string.IsNullOrEmpty(userInfo.Title))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_POLICE_POSITION, userInfo.Title, EncodingType.UTF16, 0);
                }

                if (!string.IsNullOrEmpty(userInfo.Level))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_POLICE_RANK, userInfo.Level, EncodingType.UTF16, 0);
                }


                if (!string.IsNullOrEmpty(userInfo.PocUserName))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_POC_USER_NAME, userInfo.PocUserName, EncodingType.UTF16, 0);
                }

                if (!string.IsNullOrEmpty(userInfo.PocPassword))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_POC_USER_PASSWD, userInfo.PocPassword, EncodingType.UTF16, 0);
                }

                if (!string.IsNullOrEmpty(userInfo.DemUserName))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_DEM_USER_NAME, userInfo.DemUserName, EncodingType.UTF16, 0);
                }

                if (!string.IsNullOrEmpty(userInfo.DemPassword))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_DEM_USER_PASSWD, userInfo.DemPassword, EncodingType.UTF16, 0);
                }

                if (!string.IsNullOrEmpty(userInfo.DemDomain))
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_DEM_DOMAIN_NAME, userInfo.DemDomain, EncodingType.UTF16, 0);
                }
                // The save commits all the writes above. Its result is not checked, and the method
                // returns nothing.
                A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
            }
        }

        public string GetBatteryenergy()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_BATTERY_ENERGY, EncodingType.UTF8, 0);
            }
        }

        public string GetHostVersion()
        {
            try
            {
                lock (this._syncObject)
                {
                    // Like GetCSRVersion, any exception becomes an empty string, so an empty
                    // result can mean either a failure or an empty field.
                    return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_FW_VERSION, EncodingType.UTF8, 0);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetCSRVersion()
        {
            try
            {
                lock (this._syncObject)
                {
                    return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_HW_VERSION, EncodingType.UTF8, 0);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public int GetTFCardCapacity()
        {
            lock (this._syncObject)
            {
                // Capacity is read and parsed as an int by A12API; the unit is whatever the device
                // reports.
                return A12API.ReadDeviceDetail<int>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_TF_CAPACITY, EncodingType.UTF8, 0);
            }
        }

        public int GetTFCardRemainedCapacity()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<int>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_TF_REMAINED_CAPACITY, EncodingType.UTF8, 0);
            }
        }

        public string GetSecurityCode()
        {
            lock (this._syncObject)
            {
                // Sends the same command as ReadSecurityCode; the two methods behave the same.
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_SECURITY_CODE, EncodingType.UTF8, 0);
            }
        }

        public string FindPassword(string securityCode)
        {
            lock (this._syncObject)
            {
                // A read that also carries a payload: the security code is sent as UTF-8 and the
                // device's string reply is returned.
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_INPUT_SECURITY_CODE, securityCode, EncodingType.UTF8, 0);
            }
        }

        public bool AdminLogin(string adminPassword)
        {
            lock (this._syncObject)
            {
                // The login methods, the password change methods and the password check methods
                // all send the password as UTF-8 with size 0 and return the write result.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_INPUT_SUPER_PASSWORD, adminPassword, EncodingType.UTF8, 0);
            }
        }

        public bool UserLogin(string userPassword)
        {
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_INPUT_PASSWORD, userPassword, EncodingType.UTF8, 0);
            }
        }

        public bool ChangeAdminPassword(string adminPassword)
        {
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_SUPER_PASSWORD, adminPassword, EncodingType.UTF8, 0);
            }
        }

        public bool ChangeUserPassword(string userPassword)
        {
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_PASSWORD, userPassword, EncodingType.UTF8, 0);
            }
        }

        public bool CheckAdminPassword(string adminPassword)
        {
            lock (this._syncObject)
            {
                // Also used by WriteFrequency to authenticate with OperationPassword before a new
                // PC login password is written.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_ADMIN_KEY_AUTHENTICATION, adminPassword, EncodingType.UTF8, 0);
            }
        }

        public bool CheckUserPassword(string userPassword)
        {
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_USER_KEY_AUTHENTICATION, userPassword, EncodingType.UTF8, 0);
            }
        }

        public bool FormatTFCard()
        {
            lock (this._syncObject)
            {
                // A single command with no payload. The result is whatever A12API reports, and no
                // save command follows.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_CARD_FORMAT);
            }
        }

        public bool RestoreFactorySetting()
        {
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_DEFAULT);
            }
        }

        public string ReadSecurityCode()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<string>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_SECURITY_CODE, EncodingType.UTF8, 0);
            }
        }

        public bool SetConnectionNumber(int num)
        {
            lock (this._syncObject)
            {
                // The int is handed to A12API together with an encoding; how it is encoded on the
                // wire is up to A12API.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_CONNECTION_NUM, num, EncodingType.UTF8, 0);
            }
        }

        public bool AppExit()
        {
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_APP_EXIT);
            }
        }

        public bool ClearWatermarkLogo()
        {
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_CLEAR_WATERMARK_LOGO);
            }
        }

        public HardwareInfo GetHardwareInfo()
        {
            lock (this._syncObject)
            {
                // A12API builds the HardwareInfo object from the device reply.
                return A12API.ReadDeviceDetail<HardwareInfo>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_HARDWARE_INFO, EncodingType.UTF8, 0);
            }
        }

        public int GetDeviceUsingMode()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<int>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_DEVICE_USING_MODE, EncodingType.UTF8, 0);
            }
        }

        public bool DisableBussinessInMixedMode()
        {
            lock (this._syncObject)
            {
                // A single command with no payload and no save command after it.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_DISABLE_DEVICE_BUSSINISS);
            }
        }

        /// <summary>
        /// Reads every template parameter from the device into the parameter objects themselves,
        /// and always returns true unless an exception escapes. On VM780 and VM750 models,
        /// parameters 0x1000 and 0x1001 are read with the explicit codes 270 and 272. Every other
        /// parameter, and those two on other models, use the parameter's own default read.
        /// </summary>
        public bool ReadFrequency(Template template)
        {
            lock (this._syncObject)
            {
                foreach (var param in template.Params)
                {
                    if (param.ParamId == 0x1000)
                    {
                        // The model comes from the template, not from the cached _modelname, so
                        // the template must carry the right model number.
                        if (ModelNumberHelper.IsVM780Device(template.ModelNumber) || ModelNumberHelper.IsVM750Device(template.ModelNumber))
                        {
                            param.ReadParamData(DeviceIdentity, 270);
                            // continue skips the default read at the bottom, so each parameter is
                            // read exactly once.
                            continue;
                        }
                    }
                    if (param.ParamId == 0x1001)
                    {
                        if (ModelNumberHelper.IsVM780Device(template.ModelNumber) || ModelNumberHelper.IsVM750Device(template.ModelNumber))
                        {
                            param.ReadParamData(DeviceIdentity, 272);
                            continue;
                        }
                    }

                    // The default path for parameters with no model-specific read code.
                    param.ReadParamData(DeviceIdentity);
                }
                return true;
            }
        }

        /// <summary>
        /// Writes the template in a fixed order. First comes the admin-check parameter (id 0xfbd),
        /// after a time-zone sync. Then come all other parameters except 0xfbd and password items.
        /// Last comes the PC password, written after admin authentication. A final save commits
        /// everything. Returns true unless an exception escapes; individual write results are not
        /// checked.
        /// </summary>
        public bool WriteFrequency(Template template, ref string newAdminPassword)
        {
            lock (this._syncObject)
            {
                //启用/关闭管理员密码验证工作模式
                ParamBase adminCheckParam = template.Params.FirstOrDefault(p => p.ParamId == 0xfbd);
                if (adminCheckParam != null)
                {
                    // SetTime pushes the local time zone to the device before the admin-check mode
                    // is written. Its result is ignored, and on GC550 models it sends nothing.
                    this.SetTime();
                    // Written ahead of the loop so that the mode is in place before the other
                    // parameters. The loop skips 0xfbd so it is not written twice.
                    adminCheckParam.WriteParamData(DeviceIdentity);
                }

                foreach (var param in template.Params)
                {
                    // Password items are held back until after authentication at the end.
                    if (param is DevicePasswordParamItem)
                        continue;

                    if (param.ParamId == 0xfbd)
                        continue;

                    // 设置集群组1
                    if (param.ParamId == 0x1000)
                    {
                        if (ModelNumberHelper.IsVM780Device(template.ModelNumber) || ModelNumberHelper.IsVM750Device(template.ModelNumber))
                        {
                            // On VM780 and VM750 models the write uses code 269 (and 271 for
                            // 0x1001), which differ from the read codes 270 and 272 used in
                            // ReadFrequency.
                            param.WriteParamData(DeviceIdentity, 269);
                            continue;
                        }
                    }
                    // 设置集群组2
                    if (param.ParamId == 0x1001)
                    {
                        if (ModelNumberHelper.IsVM780Device(template.ModelNumber) || ModelNumberHelper.IsVM750Device(template.ModelNumber))
                        {
                            param.WriteParamData(DeviceIdentity, 271);
                            continue;
                        }
                    }

                    param.WriteParamData(DeviceIdentity);
                }

                //PC登录密码重设置
                ParamBase pcPassword=template.Params.FirstOrDefault(p => p is DevicePasswordParamItem);
                // Only the first password item found is written; FirstOrDefault ignores any
                // others.
                if(pcPassword!=null)
                {
                    // 写入PC登录密码之前先清空之前的值
                    newAdminPassword = string.Empty;
                    // Authenticates as admin with the caller-supplied OperationPassword. The
                    // result is not checked, so the password write below is attempted either way.
                    this.CheckAdminPassword(OperationPassword);
                    pcPassword.WriteParamData(DeviceIdentity);
                    DevicePasswordParamItem newAdminPassData = pcPassword as DevicePasswordParamItem;
                    // The cast cannot be null here because pcPassword was chosen by the
                    // DevicePasswordParamItem type test.
                    newAdminPassword = newAdminPassData.RAMValue;//get password from ram not form user input for device instance.
                }

                // Commits every parameter written above in one save.
                A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
            }
            return true;
        }

        /// <summary>
        /// Sends the precomputed frames of the template in order and stops at the first failed
        /// frame. The save command is sent only when every frame succeeded. If the template yields
        /// no commands, isSuccess stays false, nothing is saved and false is returned.
        /// </summary>
        public bool WriteFrequency(XTPLTemplate xt4pl,ref string newAdminPassword)
        {
            lock(this._syncObject)
            {
                var cmds=xt4pl.GetWriteFrameCommand();
                bool isSuccess=false;
                foreach(var cmd in cmds)
                {
                    // Each frame carries its own opcode, payload and maximum length, cast to int
                    // for A12API.
                    isSuccess=A12API.WriteDeviceDetail(this.DeviceIdentity,cmd.OpCode,cmd.SendData.ToArray(),(int)cmd.MaxSendData);
                    if(!isSuccess)
                    {
                        break;
                    }
                }

                if(isSuccess)
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
                }

                // On failure the frames already sent stay on the device unsaved, since no save
                // command follows.
                return isSuccess;
            }
        }

        /// <summary>
        /// Pushes the host's local time zone to the device. It returns false, without writing, on
        /// GC550 models or when any exception occurs. Model lookups and writes are all inside the
        /// outer try, so a failed device read also yields false.
        /// </summary>
        private bool SetTime()
        {
            try
            {
                if (this.IsGC550())
                {
                    return false;
                }
                TimeZoneInfo timeZone = TimeZoneInfo.Local;
                // The "zzz" format gives the offset with a colon, such as "+08:00", which becomes
                // "+0800" after the colon is removed.
                string timeZoneOffset = DateTime.Now.ToString("zzz").Replace(":", "");
                bool isSuccess = false;
                lock (this._syncObject)
                {
                    // 更改为先设置时区再设置时间
                    try
                    {
                        // Thanks to the && short-circuit, the extended command is sent only to
                        // models that HandleSupportEXDevice accepts. Its payload is "W", the
                        // offset, "#" and the Windows time-zone id, for example "W+0800#China
                        // Standard Time".
                        isSuccess = this.HandleSupportEXDevice() && A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_TIME_ZONE_EX, string.Format("W{0}#{1}", timeZoneOffset, timeZone.Id), EncodingType.UTF8, 0);
                    }
                    catch (Exception)
                    {
                        isSuccess = false;
                    }

                    if (!isSuccess)
                    {
                        // Fallback for models without the extended command, and for extended
                        // writes that fail or throw. The plain command carries only the offset, in
                        // UTF-16.
                        isSuccess = A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_TIME_ZONE, timeZoneOffset, EncodingType.UTF16, 0);
                    }
                    return isSuccess;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// 设置设备的系统时间
        /// </summary>
        /// <param name="currentTime">需要设置的系统时间</param>
        /// <returns>执行结果</returns>
        public bool SetDateTime(DateTime currentTime)
        {
            // The time zone is sent first and its result is ignored, so the date-time write below
            // happens even if the zone update fails.
            this.SetTime();
            // DateTime.MinValue is treated as "use the host's current local time".
            if (currentTime == DateTime.MinValue)
            {
                currentTime = DateTime.Now;
            }
            // Always sent as "yyyy-MM-dd HH:mm:ss" with a 24-hour clock and no zone, so the device
            // interprets it in the zone just set.
            string timeValue = currentTime.ToString("yyyy-MM-dd HH:mm:ss");
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_DATE_TIME, timeValue, EncodingType.UTF8, 0);
            }
        }

        /// <summary>
        /// 设置Device为MSC模式
        /// </summary>
        /// <returns></returns>
        public bool SetMSDC()
        {
            lock (this._syncObject)
            {
                // A single command with no payload.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_MSDC);
            }
        }

        /// <summary>
        /// 设置设备MSC模式，optSet eg: W0900#Asia/Shanghai
        /// </summary>
        /// <param name="optSet"></param>
        /// <returns></returns>
        public bool SetMSDCEx(string optSet)
        {
            lock (this._syncObject)
            {
                // The option string is sent as given, in UTF-8, with no checking here.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_MSDC_EX, optSet, EncodingType.UTF8, 0);
            }
        }

        private bool IsGC550()
        {
            // Same lazy model lookup as IsVm750Device, sharing the _modelname cache.
            if (string.IsNullOrEmpty(this._modelname))
            {
                this._modelname = this.GetModelNumber();
            }
            return ModelNumberHelper.IsGC550Device(this._modelname);
        }

        private bool HandleSupportEXDevice()
        {
            if (string.IsNullOrEmpty(this._modelname))
            {
                this._modelname = this.GetModelNumber();
            }
            // Only the SC580, SC780 and SC880 model checks enable the extended time-zone command
            // in SetTime.
            return (ModelNumberHelper.IsSC580Device(this._modelname) || ModelNumberHelper.IsSC780Device(this._modelname) || ModelNumberHelper.IsSC880Device(this._modelname));
        }

        /// <summary>
        /// Sends the header for a file transfer, laid out as: one byte of UTF-16 name length, the
        /// UTF-16 name, a 4-byte file size, a 4-byte package size and one byte of package count. It
        /// is followed by SendPackageData calls, and Excute is sent once the file has been
        /// transferred.
        /// </summary>
        public bool SendFileInfo(string filename, int filesize, int pkgsize, int pkgnumber)
        {
            // The length is the UTF-16 byte count: "a.bin" has 5 characters, so 10 is sent. Only
            // byte [0] of BitConverter's output is kept, which on a little-endian host is the low
            // byte.
            byte[] nameLength = new byte[] { BitConverter.GetBytes(filename.Length * 2)[0] };
            byte[] fileName = BytesConverter.GetBytes(filename, EncodingType.UTF16); ;
            byte[] fileSize = BitConverter.GetBytes(filesize);
            byte[] pkgSize = BitConverter.GetBytes(pkgsize);
            // The package count is cast to a single byte, so only its low 8 bits are sent.
            byte[] pkgNumber = new byte[] { (byte)pkgnumber };
            byte[] buffer = BytesConverter.GetBytes(nameLength, fileName, fileSize, pkgSize, pkgNumber);

            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_FILE_TRANSMIT_INFO, buffer, 0);
            }
        }

        public bool SendPackageData(int startPosition, short dataLength, byte[] packageData)
        {
            // Each package is laid out as a 4-byte start offset, a 2-byte length and then the
            // data, all in BitConverter's host byte order.
            byte[] start = BitConverter.GetBytes(startPosition);
            byte[] length = BitConverter.GetBytes(dataLength);
            // The data is passed through CopyBytes with dataLength, so the length field and the
            // data that follows it are both derived from dataLength.
            byte[] data = BytesConverter.CopyBytes(packageData, dataLength);
            byte[] buffer = BytesConverter.GetBytes(start, length, data);

            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_FILE_TRANSMIT, buffer, 0);
            }
        }

        /// <summary>
        /// Asks the device to run a transferred file. The layout is a one-byte UTF-16 byte count of
        /// the file name, the UTF-16 file name, the one-byte type, a one-byte package-name length
        /// and the UTF-8 package name.
        /// </summary>
        public bool Excute(string filename, byte fileType, string packageName)
        {
            byte[] nameLength = new byte[] { BitConverter.GetBytes(filename.Length * 2)[0] };
            byte[] fileName = BytesConverter.GetBytes(filename, EncodingType.UTF16);
            byte[] fileyType = new byte[] { fileType, };
            // Unlike the file name, this length is the package name's character count and is not
            // doubled, because the name is sent in UTF-8.
            byte[] packNameLength = new byte[] { BitConverter.GetBytes(packageName.Length)[0], };
            byte[] packName = BytesConverter.GetBytes(packageName, EncodingType.UTF8);

            byte[] buffer = BytesConverter.GetBytes(nameLength, fileName, fileyType, packNameLength, packName);

            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_FILE_EXECUTE, buffer, 0);
            }
        }

        /// <summary>
        /// 获取设备中已经安装的APK列表
        /// </summary>
        /// <returns></returns>
        public IList<ApkInfo> GetApkList()
        {
            lock (this._syncObject)
            {
                // Sends an empty payload and lets A12API turn the reply into the APK list.
                return A12API.ReadDeviceDetail<IList<ApkInfo>>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_INSTALLED_APK, new byte[0], EncodingType.UTF8, 0);
            }
        }

        /// <summary>
        /// 卸载给定包名的APK
        /// </summary>
        /// <param name="apkinfo">APK的包名</param>
        /// <returns></returns>
        public bool UnInstallApk(ApkInfo apkinfo)
        {
            // The buffer is built outside the lock because it needs no device access.
            byte[] buffer = this.GetBytes(apkinfo);
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_REMOVE_APK, buffer, 0);
            }
        }

        /// <summary>
        /// 根据给ApkInfo，返回byte[]
        /// </summary>
        /// <param name="apkinfo"></param>
        /// <returns></returns>
        private byte[] GetBytes(ApkInfo apkinfo)
        {
            // Same length-prefix scheme as Excute: the APK name uses a doubled (UTF-16 byte)
            // count, and the package name uses its character count before its UTF-8 bytes.
            byte[] apkNameLen = new byte[] { BitConverter.GetBytes(apkinfo.ApkName.Length * 2)[0] };
            byte[] apkName = BytesConverter.GetBytes(apkinfo.ApkName, EncodingType.UTF16);

            byte[] pkgNameLen = new byte[] { BitConverter.GetBytes(apkinfo.PackageName.Length)[0] };
            byte[] pkgName = BytesConverter.GetBytes(apkinfo.PackageName, EncodingType.UTF8);
            return BytesConverter.GetBytes(apkNameLen, apkName, pkgNameLen, pkgName);
        }

        /// <summary>
        /// 警用执法记录仪通报PC是否可以升级10468
        /// </summary>
        /// <param name="firmwareCanInstallNotes"></param>
        /// <returns></returns>
        public bool SendFirmwareCanInstallNotice(int firmwareCanInstallNotes)
        {
            lock (this._syncObject)
            {
                // The int value is handed to A12API as a UTF-8 setting, with no save command after
                // it.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_FILE_CAN_INSTALL_NOTICE, firmwareCanInstallNotes, EncodingType.UTF8, 0);
            }
        }

        /// <summary>
        /// 关机
        /// </summary>
        /// <returns>执行结果</returns>
        public bool PowerOff()
        {
            lock (this._syncObject)
            {
                // A single command with no payload. The result reflects only whether the command
                // was sent.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_POWER_OFF);
            }
        }

        /// <summary>
        /// 设置设备进入或者退出工作模式
        /// </summary>
        /// <param name="settingMode">设置是否进入工作模式</param>
        /// <returns>设置结果</returns>
        public bool SetSettingMode(int settingMode)
        {
            // The initial true is always overwritten by the write below, and the save is attempted
            // only when that write succeeded.
            bool isSuccess = true;

            lock (this._syncObject)
            {
                isSuccess = A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_SETTING_MODE_STATUS, settingMode, EncodingType.UTF8, 0);
                if (isSuccess)
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
                }
            }
            // Reports only the mode write; the result of the save command is not included.
            return isSuccess;
        }

        /// <summary>
        /// 获取设备工作模式
        /// </summary>
        /// <returns>设备工作模式的值</returns>
        public int GetSettingMode()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<int>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_SETTING_MODE_STATUS, EncodingType.UTF8, 0);
            }
        }

        /// <summary>
        /// 设置设备的定位工作方式
        /// </summary>
        /// <param name="locationMode">需要设置定位方式</param>
        /// <returns>设置结果</returns>
        public bool SetLocationMode(int locationMode)
        {
            bool isSuccess = true;

            lock (this._syncObject)
            {
                // Same write-then-save pattern as SetSettingMode.
                isSuccess = A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_GPS_MODE, locationMode, EncodingType.UTF8, 0);
                if (isSuccess)
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 获取设备的定位工作方式
        /// </summary>
        /// <returns>返回设备的定位工作方式</returns>
        public int GetLocationMode()
        {
            lock (this._syncObject)
            {
                return A12API.ReadDeviceDetail<int>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_GPS_MODE, EncodingType.UTF8, 0);
            }
        }

        /// <summary>
        /// 发送心跳
        /// </summary>
        /// <param name="currentHeartTimes"></param>
        /// <returns></returns>
        public bool SendHeartbeatCommand(ulong currentHeartTimes)
        {
            // The counter is sent as 8 bytes in host byte order, along with the true flag that
            // A12API's overload takes.
            byte[] value = BitConverter.GetBytes(currentHeartTimes);
            lock (this._syncObject)
            {
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_START_HEARTBEAT, value, true);
            }
        }

        /// <summary>
        /// 发送心跳停止标志
        /// </summary>
        /// <returns></returns>
        public bool SendStopHeartbeat()
        {
            lock (this._syncObject)
            {
                // A single command with no payload, sent under the same lock as the heartbeat
                // commands.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_STOP_HEARTBEAT);
            }
        }

        /// <summary>
        /// 开启快采
        /// </summary>
        /// <returns></returns>
        public bool SendStartGatherFlashCommand()
        {
            lock (this._syncObject)
            {
                // A single command with no payload.
                return A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_START_GATHER_FLASH);
            }
        }

        /// <summary>
        /// 设置警用执法记录仪音频值
        /// </summary>
        /// <param name="value">拾音器选项:MIC_HIGH_OPT_AUDIO，MIC_MIDDLE_OPT_AUDIO，MIC_LOW_OPT_AUDIO</param>
        /// <returns></returns>
        public bool SetVolumeAmplifierValue(int value)
        {
            bool isSuccess = true;
            lock (this._syncObject)
            {
                // Same write-then-save pattern as SetSettingMode; the return value reflects only
                // this write.
                isSuccess = A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SET_VOLUME_AMPLIFIER_VALUE, value, EncodingType.UTF8, 0);
                if (isSuccess)
                {
                    A12API.WriteDeviceDetail(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 获取警用执法记录仪拾音器音频值
        /// </summary>
        /// <returns></returns>
        public int GetVolumeAmplifierValue()
        {
            lock (this._syncObject)
            {
                // A12API parses the reply as an int.
                return A12API.ReadDeviceDetail<int>(this.DeviceIdentity, CommandCodes.PC_OPERATOR_CODE_GET_VOLUME_AMPLIFIER_VALUE, EncodingType.UTF8, 0);
            }
        }

        /// <summary>
        /// Private code that GetSN writes to both identities when the reported serial does not
        /// match.
        /// </summary>
        private enum GCDeviceErrorCode
        {
            SHOW_WRITE_READ_WARNING = 0xffff,
        }
    }
}
