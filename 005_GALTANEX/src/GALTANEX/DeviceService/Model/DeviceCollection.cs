/*
 * Keeps Device objects in a thread-safe dictionary keyed by their SN, with lookups and in-place
 * updates of each device's mode and mode-change status. Adding and removing are internal and log
 * each change, and adding an SN that is already present succeeds without replacing the stored
 * object. The public lookup throws on a null or empty SN. The state and mode methods instead
 * swallow any exception and report null or false, so their callers cannot tell a bad SN from an
 * unknown one.
 */
using System;
using System.Collections.Concurrent;

namespace GALTANEX.DeviceService.Model
{
    public class DeviceCollection : ConcurrentDictionary<string, Device>
    {
        public DeviceCollection()
            : base()
        {
        }

        internal bool AddDevice(Device device)
        {
            // A blank or whitespace SN is rejected as well as a null device, and both throw
            // ArgumentNullException named device.
            if (device == null || string.IsNullOrWhiteSpace(device.SN))
            {
                throw new ArgumentNullException("device");
            }

            // An SN that is already present counts as success: the stored Device is kept, the new
            // one is not stored, and nothing is logged.
            if (this.ContainsKey(device.SN))
            {
                return true;
            }
            AppLogger.LogHelper.LogInfo(string.Format("[AddDevice]TryAdd:{0}-{1}-{2}", device.SN, device.Guid.ToString(), device.GetHashCode()));
            // TryAdd returns false only if another thread added the same SN after the check above.
            return this.TryAdd(device.SN, device);
        }

        internal bool RemoveDevice(string sn)
        {
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException("sn");
            }

            Device removedDevice;
            // An unknown SN returns false and logs nothing.
            bool result = this.TryRemove(sn, out removedDevice);
            if (result && removedDevice != null)
            {
                AppLogger.LogHelper.LogInfo(string.Format("[RemoveDevice]TryRemove:{0}-{1}-{2}", sn, removedDevice.Guid.ToString(), removedDevice.GetHashCode()));
            }
            return result;
        }

        /// <summary>
        /// 根据SN获取设备
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public Device GetDevice(string sn)
        {
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException("sn");
            }

            Device device;
            // An absent SN leaves device null, so callers get null, not an exception.
            this.TryGetValue(sn, out device);
            return device;
        }

        /// <summary>
        /// 根据SN获取设备状态
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public DeviceState GetDeviceStateBySN(string sn)
        {
            try
            {
                Device device;
                // A null sn makes TryGetValue throw ArgumentNullException, which the catch below
                // turns into null, the same answer as for an unknown SN.
                this.TryGetValue(sn, out device);
                if (device == null)
                {
                    return null;
                }
                // The state is built from the device's values at call time, so setting them later
                // through this collection does not change a state that was already returned.
                return new DeviceState(sn, device.ModeChangeStatus, device.DeviceMode);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 根据SN设置设备工作模式
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="deviceMode"></param>
        /// <returns></returns>
        public bool SetDeviceModeBySN(string sn, DeviceMode deviceMode)
        {
            try
            {
                Device device;
                this.TryGetValue(sn, out device);
                if (device == null)
                {
                    return false;
                }
                // Assigns on the stored Device itself with no lock, so every holder of that object
                // sees the new mode.
                device.DeviceMode = deviceMode;
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 根据SN设置模式切换状态
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool SetModeChangeStatusBySN(string sn, ModeChangeStatus status)
        {
            try
            {
                Device device;
                this.TryGetValue(sn, out device);
                if (device == null)
                {
                    return false;
                }
                device.ModeChangeStatus = status;
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
