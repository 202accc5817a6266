/*
 * Builds a list of parameter authorities from the device model configuration and looks entries up
 * in it by model number and configuration version. LoadAuthorities walks each series and each of
 * its configuration versions, and stamps every loaded result with a model number and version.
 * GetParamAuthorities searches only that list, so it returns null until LoadAuthorities has filled
 * it.
 */
#region [using namespace]
using GALTANEX.DeviceService.Configs;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using GALTANEX.DeviceService.Model.Authority;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace DeviceAuthoritySync
{
    class DeviceAuthoritySync2
    {
        #region [field]
        private ISerializerOperation<ParamAuthorities> serializerOperation;
        /// <summary>
        /// Only LoadAuthorities adds to this list; GetParamAuthorities matches on the ModelNumber
        /// and ConfigurationVersion stamped on each entry.
        /// </summary>
        private IList<ParamAuthorities> authorities;
        #endregion
        internal DeviceAuthoritySync2()
        {
            this.authorities = new List<ParamAuthorities>();
            this.serializerOperation = new XmlOperation<ParamAuthorities>();
        }

        internal void LoadAuthorities()
        {
            // A non-empty list makes later calls do nothing, so the configuration is read into the
            // list only once.
            if (this.authorities == null || this.authorities.Count == 0)
            {
                DeviceModelConfig deviceConfigs = AppConfigHolder.ConfigHelper.GetDeviceModelConfig();

                if (deviceConfigs == null || deviceConfigs.DeviceSeries.Count == 0) return;

                //第一步，迭代每一个设备列表，用设备显示名称获取每一个型号名称和配置版本号（设备显示名称可能会有多个列表对应的名称相同，比如 MECAPV301 对应二个设备列表，期中一个含IAP 一个不含）
                deviceConfigs.DeviceSeries.ForEach(serie =>
                {
                    if (serie == null || serie.DeviceModels == null || serie.DeviceModels.Count == 0) return;

                    //因为一个设备可能对应多个型号所以只取第一个 
                    var deviceModel = serie.DeviceModels.FirstOrDefault(d => d.ModelName.Equals(serie.ModelName));

                    if (deviceModel == null) return;

                    //第二步，获取该设备配置版本所有的配置
                    if (serie.ConfigurationVersions == null || serie.ConfigurationVersions.Count == 0) return;

                    serie.ConfigurationVersions.ForEach(configVersion =>
                    {
                        // This overwrites the version on the configuration's own model object on
                        // each pass, so after the loop it holds the series' last version.
                        deviceModel.ConfigurationVersion = configVersion;

                        //获取设备配置权限 这里可能会找到多个设备版本对应的权限，就像IAP 列表，会获取到型号 OPMS-344-4P,OPMS-326-4P 所以再该配置下的所有型号配置权限都获取到
                        serie.DeviceModels.ForEach(m => {

                            // The load depends on the series name and version, not on m. For
                            // example, 2 models and 3 versions make 6 loads and up to 6 entries.
                            var authority=AppConfigHolder.ConfigHelper.LoadParamAuthorities(serie.Name, configVersion);

                            if (authority == null) return;

                            authority.ModelNumber = m.ModelNumber;
                            authority.ConfigurationVersion = configVersion;

                            this.authorities.Add(authority);
                        });
                    });
                });
            }
        }

        internal ParamAuthorities GetParamAuthorities(string modelNumber,string configurationVersion)
        {
            if (this.authorities == null) return null;

            // Both keys must match exactly and case-sensitively. The first entry added wins over
            // any duplicates, and null is returned when nothing matches.
            var authority=this.authorities.FirstOrDefault(p=>p.ModelNumber.Equals(modelNumber) && p.ConfigurationVersion.Equals(configurationVersion));

            return authority;
        }
    }
}
