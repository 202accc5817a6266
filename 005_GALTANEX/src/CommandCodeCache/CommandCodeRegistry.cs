/*
 * Holds one process-wide command code table and looks entries up in it. The instance starts with
 * an empty CommandCodes whose Codes list is null, so both find methods return null until
 * EnsureLoaded has run. EnsureLoaded calls ConfigHelper.LoadCommandCodes only while the table is
 * missing or empty, so later calls keep the table already loaded.
 */
using GALTANEX.DeviceService.Configs;
using GALTANEX.DeviceService.Model;
using System.Linq;
using AppConfigHolder;
using CommandCodes = GALTANEX.DeviceService.Configs.CommandCodes;

namespace CommandCodeCache
{
    /// <summary>
    /// 指令配置管理器类
    /// </summary>
    class CommandCodeRegistry
    {
        #region Singleton
        private static CommandCodeRegistry _instance = null;
        private static readonly object objLockObj = new object();
        internal static CommandCodeRegistry GetInstance()
        {
            if (_instance == null)
            {
                lock (objLockObj)
                {
                    // The second null check inside the lock stops two threads that both passed the
                    // first check from each building an instance.
                    if (_instance == null)
                    {
                        _instance = new CommandCodeRegistry();
                    }
                }
            }
            return _instance;
        }
        #endregion

        private CommandCodeRegistry()
        {
            // Codes stays null here, which EnsureLoaded reads as not yet loaded.
            codesConfig = new CommandCodes();
        }

        private CommandCodes codesConfig;

        /// <summary>
        /// 强行加载集成指令码配置，以确保指令码存在，避免指令无法编码
        /// </summary>
        internal void EnsureLoaded()
        {
            if (codesConfig == null || codesConfig.Codes == null || codesConfig.Codes.Count == 0)
            {
                codesConfig = ConfigHelper.LoadCommandCodes();
            }
        }

        /// <summary>
        /// 得到指令号
        /// </summary>
        internal CommandCode FindCommandCode(int paramId, OperationType operationType)
        {
            if (codesConfig == null || codesConfig.Codes == null)
            {
                return null;
            }
            // Both ParamId and CodeType must match. If several entries match, the earliest in list
            // order wins, and no match gives null.
            CommandCode cmdCode = codesConfig.Codes.FirstOrDefault(c => c.ParamId == paramId && c.CodeType == operationType);
            return cmdCode;
        }

        internal CommandCode FindCommandCodeByValue(int cmdCode)
        {            
            if (codesConfig == null || codesConfig.Codes == null)
            {
                return null;
            }
            // Each Code string goes through int.Parse before it is compared, so Code "136" matches
            // 136. The scan stops at the first match, so later entries are never parsed.
            CommandCode code = codesConfig.Codes.FirstOrDefault(c => int.Parse(c.Code) == cmdCode);
            return code;
        }
    }
}
