// Namespaces that RecorderSettingViewModel.cs and PropertyChangedBehavior.cs import but use nothing
// from; declared here so that their using lines resolve.
namespace JALREVAN.Common.Tool
{
}

namespace JALREVAN.Plug.RecorderSetting.Config
{
}

namespace JALREVAN.Plug.RecorderSetting.Interface
{
}

namespace JALREVAN.Plug.RecorderSetting.Model
{
}

namespace JALREVAN.Plug.RecorderSetting.UI.UCs
{
}

namespace JALREVAN.Plug.RecorderSetting.UI.Messages
{
}
