/*
 * Holds process-wide static state for the shared code: a private initialization flag and an
 * internal Initialize entry point.
 */
using log4net;
using System.Resources;
using Shared;
using FileGathering;

using JALREVAN.WsJalrevanG10.Commom;
using JALREVAN.Common.FileSys;
using JALREVAN.WsJalrevanG10.WcfService;
using JALREVAN.Common.Xml;

namespace Shared
{
    internal class GlobalState
    {
        private static bool initialized;
        internal static void Initialize()
        {
        }    
        
    }
}
