namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// Where a batch user stands. The names are language keys: the views show
    /// LanguageReader.GetValue(status.ToString()).
    /// </summary>
    public enum UserWriteStatus
    {
        Unwritten = 0,
        Writing,
        Writed
    }
}
