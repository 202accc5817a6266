/*
 * Exports a plugin menu entry through MEF as an IMenuPlug with fixed values: a label, an image
 * path, position 0 and the view type it opens.
 */
using JALREVAN.Plug.PushWriteFrequency.UI.Views;
using System;
using SolvaLia.PlugFrame;
using System.ComponentModel.Composition;

namespace JALREVAN.Plug.PushWriteFrequency.UI
{
    [Export(typeof(IMenuPlug))]
    public class PushWriteFrequencyMainMenu : IMenuPlug
    {
        #region IMenuPlug 成员

        public string MenuName
        {
            get { return "PushWriteFrequency"; }
        }

        public string MenuImage
        {
            get { return "/image/MainView/settingmove.png"; }
        }

        public int Index
        {
            get { return 0; }
        }

        public Type FrmType
        {
            get { return typeof(PushWriteFrequencyView); }
        }

        public bool IsShow
        {
            // Constant false, so this entry always reports itself as hidden.
            get { return false; }
        }

        #endregion
    }
}
