using JALREVAN.Common.Consts;

namespace JALREVAN.Common
{
    /// <summary>
    /// Messenger tokens for changes to the officer data of recorders.
    /// </summary>
    public enum RcChangedTypes
    {
        /// <summary>
        /// The officer info of the recorder whose serial number is sent was written.
        /// </summary>
        RC_USER_INFO_CHANGED = 21,

        /// <summary>
        /// A new officer list was imported (a bool is sent). Same number as
        /// MessageConstDefinition.InfoChange, whose receivers register it as an int.
        /// </summary>
        RC_REFRESH_USERINFOS = (int)MessageConstDefinition.InfoChange
    }
}
