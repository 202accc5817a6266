/*
 * Declares the contract for gathering and validating a GatherItem, with each call reporting its
 * outcome as a GatherFileState.
 */
using log4net;
using JALREVAN.WsJalrevanG10.Commom;
using JALREVAN.WsJalrevanG10.Timers;
using FileGathering.Models;

namespace FileGathering
{
    internal interface IFileGatherer
    {
        GatherFileState GatherFile(GatherItem item);
        GatherFileState ValidateFile(GatherItem item);
    }
}
