namespace JALREVAN.Common.Consts
{
    /// <summary>
    /// Message numbers registered as ints.
    /// </summary>
    public enum MessageConstDefinition
    {
        /// <summary>
        /// The officer list of PersonalParameterManager changed (a bool is sent).
        /// </summary>
        InfoChange = 20
    }
}
