namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// Outcome of the last parameter write to a recorder.
    /// </summary>
    public enum WriteState
    {
        None = 0,
        WriteSucceeded,
        WriteFailed
    }
}
