using JALREVAN.Common;
using JALREVAN.Plug.RecorderSetting.Msg;

namespace JALREVAN.Plug.RecorderSetting.ViewModels
{
    /// <summary>
    /// The tokens of NRecorderSettingViewModel, which sends and registers them cast to int: each
    /// one is the MessengerToken of the same meaning.
    /// </summary>
    public enum MessageToken
    {
        ChangeLanguage = MessengerToken.Language,
        DisplayLoading = MessengerToken.IsProgmaming,
        ModifyPassword = MessengerToken.ModifyPassword,
        SaveTemplate = MessengerToken.SaveTemplate,
        DisplayDialog = Token.MessageBox,
        SelectedChanged = MessengerToken.DeviceSelected,

        /// <summary>
        /// Only unregistered; nothing sends or awaits it.
        /// </summary>
        ComBoxClick = 524,

        LoadTipView = MessengerToken.TipInfoHandle
    }
}
