/*
 * Carries a starter's new status, and any exception that caused it, to OnStatusChanged handlers.
 * The one-argument constructor leaves Exception null.
 */
using System;

namespace SolvaLia.PlugFrame
{
    public class StarterEventArgs : EventArgs
    {
        public StarterEventArgs(StarterStatus status)
        {
            this.Status = status;
            this.Exception = null;
        }

        public StarterEventArgs(StarterStatus status, Exception ex)
        {
            this.Status = status;
            this.Exception = ex;
        }

        public StarterStatus Status { get; private set; }

        public Exception Exception { get; private set; }
    }
}
