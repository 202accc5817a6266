/*
 * Registers the PushAPN menu entry through MEF: the Export attribute lets a container that imports
 * IMenuPlug find this class. Its getters all return fixed values, with PushAPNView as the form
 * type and false for IsShow.
 */
using SolvaLia.PlugFrame;
using JALREVAN.Plug.PushAPN.UI.Views;
using System.ComponentModel.Composition;
using System;
using System.Windows;

namespace JALREVAN.Plug.PushAPN.UI
{
    [Export(typeof(IMenuPlug))]
    public class PushAPNMainMenu : IMenuPlug
    {
        public string MenuName
        {
            get { return "PushAPN"; }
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
            get { return typeof(PushAPNView); }
        }
        public bool IsShow
        {
            get { return false; }
        }
    }
}
