/*
 * A password parameter whose read never touches the device but only clears RAMValue, and whose
 * write is skipped, still reporting success, while no new value has been entered.
 */
using System;
namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public class DevicePasswordParamItem : ParamItem
    {
       
        public override bool ReadParamData(string sn)
        {
            RAMValue = string.Empty;
            return true;
        }

        public override bool WriteParamData(string sn)
        {
            if (string.IsNullOrEmpty(RAMValue)) { return true; }
            return base.WriteParamData(sn);
        }
    }
}
