namespace JALREVAN.WsJalrevanG10.Commom
{
    /// <summary>
    /// Indicate the priority level of file gather.<br />
    /// Most of Gather are in 'Normal' level, only the manual gather for Removing the Device will in 'High' level.
    /// </summary>
    public enum PriorityLevel : byte
    {
        /// <summary>
        /// Normal Priority.
        /// </summary>
        Normal,
        /// <summary>
        /// High Priority.<br />
        /// Used in fore concerned situation, eg, removing volume.<br />
        /// </summary>
        High    
    }
}
