/*
 * Offers the recorder settings page to the host as an IMenuPlug through an MEF export, with fixed
 * menu metadata and view types.
 */
using JALREVAN.Plug.RecorderSetting.UI.Views;
using System.ComponentModel.Composition;
using JALREVAN.Plug.RecorderSetting.UI.Views.TipViews;

namespace JALREVAN.Plug.RecorderSetting.UI
{
    /// <summary>
    /// The Export attribute lets an MEF container find this class under the IMenuPlug contract
    /// without a direct reference to it.
    /// </summary>
    [Export(typeof(SolvaLia.PlugFrame.IMenuPlug))]
    public class RecorderSetting : SolvaLia.PlugFrame.IMenuPlug
    {
        #region MenuMetadata

        public string MenuName
        {

            get
            {
                return "RecorderSetting";
            }

        }

        public string MenuImage
        {

            get
            {
                return "/image/MainView/settingmove.png";
            }

        }

        public int Index
        {

            get
            {
                return 0;
            }

        }

        /// <summary>
        /// These properties return types, not instances: RecorderSettingView for the page and three
        /// tip views.
        /// </summary>
        public System.Type FrmType
        {

            get { return typeof(RecorderSettingView); }

        }

        public System.Type DiskMode
        {
            get { return typeof(DiskModeTipView); }
        }
        public System.Type UnCheckedMode
        {
            get { return typeof(UnCheckedTipView); }
        }
        
        public System.Type WelcomeTip
        {
            get { return typeof(WelcomeTipView); }
        }


        /// <summary>
        /// Fixed at false, like the other metadata values, none of which change at run time.
        /// </summary>
        public bool IsShow
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
