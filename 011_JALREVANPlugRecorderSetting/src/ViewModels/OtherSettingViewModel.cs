namespace JALREVAN.Plug.RecorderSetting.ViewModels
{
    /// <summary>
    /// View model of the "other settings" page, which ViewModelLocator registers and hands out to
    /// the Admin account only. No member of it is called.
    /// </summary>
    public class OtherSettingViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
    }
}
