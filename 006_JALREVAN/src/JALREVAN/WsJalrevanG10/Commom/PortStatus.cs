namespace JALREVAN.WsJalrevanG10.Commom
{
    /// <summary>
    /// Port status.
    /// </summary>
    public enum PortStatus : byte
    {
        /// <summary>
        /// 'Idle'
        /// </summary>
        Idle,
        /// <summary>
        /// 'NotReady', 
        /// </summary>
        NotReady,
        /// <summary>
        /// 'Ready'
        /// </summary>
        Ready,
        /// <summary>
        /// 'Gathering'
        /// </summary>
        Gathering,
        /// <summary>
        /// 'Pause'
        /// </summary>
        Pause,
        /// <summary>
        /// 'Success'
        /// </summary>
        Success,
        /// <summary>
        /// Failure
        /// </summary>
        Failure
    }
}
