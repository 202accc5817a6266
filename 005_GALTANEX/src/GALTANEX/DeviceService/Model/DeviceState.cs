/*
 * Carries an SN together with a mode-change status and a device mode, all fixed at construction
 * because every setter is private.
 */
namespace GALTANEX.DeviceService.Model
{
    public class DeviceState
    {
        private string sn;
        public string SN
        {
            get { return sn; }
            private set { sn = value; }
        }

        private ModeChangeStatus modeChangeStatus;
        public ModeChangeStatus ModeChangeStatus
        {
            get { return modeChangeStatus; }
            private set { modeChangeStatus = value; }
        }

        private DeviceMode deviceMode;
        public DeviceMode DeviceMode
        {
            get { return deviceMode; }
            private set { deviceMode = value; }
        }

        /// <summary>
        /// Values are stored as given with no checks, so a null sn or any status is accepted.
        /// </summary>
        public DeviceState(string sn, ModeChangeStatus status, DeviceMode deviceMode)
        {
            SN = sn;
            this.ModeChangeStatus = status;
            this.DeviceMode = deviceMode;
        }
    }
}
