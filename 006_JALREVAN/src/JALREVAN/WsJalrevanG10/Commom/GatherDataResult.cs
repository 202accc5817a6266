/*
 * Immutable result of a gather step: a progress value, the destination path actually used and any
 * exception, all fixed by the constructor. GetErrorCode turns the exception into a message only
 * when progress is exactly -1 and the error is a FileOperationException.
 */
using System;
using FileOperations;

namespace JALREVAN.WsJalrevanG10.Commom
{
    public class GatherDataResult
    {
        public double Progress
        {
            get;
            private set;
        }

        public string RealDestPath
        {
            get;
            private set;
        }

        public Exception Error
        {
            get;
            private set;
        }

        public GatherDataResult(double progress, string realDestPath, Exception ex)
        {
            Progress = progress;
            RealDestPath = realDestPath;
            Error = ex;
        }

        public string GetErrorCode()
        {
            // Example: a progress of 0.5 with an error attached still yields string.Empty, because
            // only -1 reaches the exception checks below.
            if (Progress != -1d)
            {
                return string.Empty;
            }

            if (Error == null)
            {
                return string.Empty;
            }

            if (!(Error is FileOperationException))
            {
                return string.Empty;
            }

            var ex = Error as FileOperationException;

            if (ex == null)
            {
                return string.Empty;
            }

            // The message is built with true passed to BuildErrorMessage; every other path through
            // this method returns string.Empty.
            return ex.BuildErrorMessage(true);
        }
    }
}
