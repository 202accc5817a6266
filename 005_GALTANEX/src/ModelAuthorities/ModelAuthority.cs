/*
 * Decides whether a parameter may be read or written for a given model number and configuration
 * version, and yields the device code for it. The rules come from DeviceAuthoritySync2, which
 * Refresh reloads, and the user type is fixed at construction. GetParamAuthority finds the
 * parameter's entry and filters it by user type. GetParamCode then checks the parameter type and
 * parses the read or write code as hex. IsParamSupported counts any resulting code above zero as
 * allowed.
 */
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using DeviceAuthoritySync;
using System;
using System.Linq;

namespace ModelAuthorities
{
    /// <summary>
    /// 操作权限判别器
    /// </summary>
    class ModelAuthority
    {
        /// <summary>
        /// Created empty in the constructor. Its rules are only as current as the last Refresh
        /// call.
        /// </summary>
        private DeviceAuthoritySync2 _authorityManager;
        private UserType _userType;

        /// <summary>
        /// 构造函数
        /// 用户类型是必须的
        /// </summary>
        internal ModelAuthority(UserType option)
        {
            // 由于不能够自动识别当前运行环境，所以使用显性设置
            _userType = option;
            _authorityManager = new DeviceAuthoritySync2();
        }

        /// <summary>
        /// 加载服务器配置
        /// </summary>
        internal void Refresh()
        {
            _authorityManager.LoadAuthorities();
        }

        internal UserType GetUserType()
        {
            return _userType;
        }

        /// <summary>
        /// 验证服务指令权限，有效则返回true
        /// </summary>
        /// <param name="modelNumber">机型号</param>
        /// <param name="configurationVersion">版本号</param>
        /// <param name="paramId"></param>
        /// <param name="operationType"></param>
        /// <param name="paramType"></param>
        internal bool IsParamSupported(string modelNumber, string configurationVersion, int paramId, OperationType operationType, ParamType paramType)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                throw new ArgumentNullException("modelNumber");
            }

            if (string.IsNullOrEmpty(configurationVersion))
            {
                throw new ArgumentNullException("configurationVersion");
            }

            // Zero means not permitted or not found. For example, an allowed entry with code "1A"
            // gives 26, so this returns true.
            int commandBuffer = GetParamCode(modelNumber, configurationVersion, paramId, operationType, paramType);
            return commandBuffer > 0;
        }

        /// <summary>
        /// 得到下发到设备的指令码
        /// </summary>
        /// <param name="modelNumber">机型号</param>
        /// <param name="configurationVersion">版本号</param>
        /// <param name="paramId"></param>
        /// <param name="operationType"></param>
        /// <param name="paramType"></param>
        internal int GetParamCode(string modelNumber, string configurationVersion, int paramId, OperationType operationType, ParamType paramType)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                throw new ArgumentNullException("modelNumber");
            }

            if (string.IsNullOrEmpty(configurationVersion))
            {
                throw new ArgumentNullException("configurationVersion");
            }

            // Both arguments are checked again here because GetParamCode can also be called
            // directly.
            ParamAuthority per = GetParamAuthority(modelNumber, configurationVersion, paramId, operationType);
            if (per == null)
            {
                return 0;
            }

            // The stored ParamType number is cast to ParamType and compared. A mismatch returns 0,
            // the same result as a missing entry.
            if (paramType != (ParamType)per.ParamType)
            {
                return 0;
            }

            // ReadData selects ReadCode; any other OperationType selects WriteCode. The text is
            // parsed as hex, so "0A" gives 10. Text that is not hex makes int.Parse throw.
            return operationType == OperationType.ReadData ?
                int.Parse(per.ReadCode, System.Globalization.NumberStyles.HexNumber) :
                int.Parse(per.WriteCode, System.Globalization.NumberStyles.HexNumber);
        }

        private ParamAuthority GetParamAuthority(string modelNumber, string configurationVersion, int paramId, OperationType operation)
        {
            // 符合权限码
            ParamAuthorities paramAuthorities = _authorityManager.GetParamAuthorities(modelNumber, configurationVersion);
            // Nothing is returned when there are no rules for this model and version, or when the
            // rule set is empty.
            if (paramAuthorities == null || paramAuthorities.ParamAuthorityCollection.Count == 0)
            {
                return null;
            }
            // Matches on ParamId only and takes the first entry when more than one has the same
            // id.
            ParamAuthority paramAu = paramAuthorities.ParamAuthorityCollection.FirstOrDefault(pac => pac.ParamId == paramId);

            // Admin gets the entry unfiltered, including entries marked as admin-only.
            if (GetUserType() == UserType.Admin)
            {
                return paramAu;
            }
            else if (GetUserType() == UserType.User)
            {
                // 用户模式下，判断参数码是否属于系统
                if (paramAu == null)
                {
                    return null;
                }
                // In User mode, entries whose UserType is Admin are hidden, which makes the
                // parameter count as unsupported.
                return paramAu.UserType == UserType.Admin ? null : paramAu;
            }
            // Any other user type gets the entry without filtering.
            return paramAu;
        }
    }
}
