/*
 * Gives hardware devices the dispose pattern, sending an explicit Dispose call to an overridable
 * Cleanup hook that subclasses fill in.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace FirmwareInterface
{
    public class HardwareDevice : IDisposable
    {
        protected bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~HardwareDevice()
        {
            Dispose(false);
        }

        protected virtual void Cleanup()
        {
            //Do nothing
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Cleanup runs only on explicit disposal; the finalizer passes false, does nothing
                // and leaves disposed unchanged.
                if (disposing)
                {
                    Cleanup();
                    // Set after Cleanup, so later Dispose calls skip it.
                    disposed = true;
                }
            }
        }
    }
}
