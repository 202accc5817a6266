namespace JALREVAN.Common.Models.Param
{
    /// <summary>
    /// Which editor a parameter is shown with.
    /// </summary>
    public enum UIControlType
    {
        Input = 0,
        Enum,
        Bool,
        STAList,
        Time,
        Password,
        Watermark,
        OverlayType,
        TextOverlay,
        WorkType
    }
}
