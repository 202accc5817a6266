namespace JALREVAN.Plug.PushWriteFrequency.UI
{
    /// <summary>
    /// Where a recorder's row stands in a push. A row keeps the name as text
    /// (PushWriteFrequencyItemViewModel.PushStatus); the names are also the language keys the
    /// view shows for them.
    /// </summary>
    public enum PushStatus
    {
        WaittingForPush,
        Pushing,
        PushSuccessed,
        PushFailed
    }
}
