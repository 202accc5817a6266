/*
 * Starts native protocol logging in the constructor and releases it through Dispose(true).
 * Dispose(false) skips the release.
 */
using System;

namespace USBHelperClr
{
    public partial class USBHelperClass : IDisposable
    {
        public USBHelperClass()
        {
            Module1.InitializeLog4cpp_Protocol();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Module1.ReleaseLog_Protocol();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
