using JALREVAN.Common.Models.Param;

namespace JALREVAN.Plug.RecorderSetting.UI.Behaviors
{
    /// <summary>
    /// A view model that PropertyChangedBehavior tells which parameter the user just changed, so
    /// the parameters associated with it follow.
    /// </summary>
    public interface IApplyAssociation
    {
        void ApplyAssociation(ParamModel paramModel);
    }
}
