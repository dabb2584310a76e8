namespace Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools.Lock
{
    using System;
    using System.Threading;

    /// <summary>
    /// Takes the lock in the constructor, waiting at most timeout milliseconds, and releases it
    /// once on Dispose; the exchange on disposed keeps a second Dispose from releasing it twice.
    /// Finalization cannot release it, as it runs on another thread.
    /// </summary>
    public class GlobalLockObject:IDisposable
    {

        public GlobalLockManager Manager { get; private set; }
        int disposed = 0;
        public GlobalLockObject(GlobalLockManager manager, int timeout = Timeout.Infinite)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");
            this.Manager = manager;
            this.Manager.AquireLock(timeout);
        }

        ~GlobalLockObject()
        {
            // A finalizer must not throw: the lock may never have been taken (the constructor
            // threw), and a mutex can only be released by the thread that took it, never this one.
            try
            {
                Dispose();
            }
            catch (InvalidRegistryLockOperationException)
            {
            }
            catch (ApplicationException)
            {
            }
        }
    

        #region IDisposable Members

        public void Dispose()
        {
            // The exchange is atomic, so only the first caller, whether user code or the
            // finalizer, sees 0 and releases the lock.
            var old = Interlocked.Exchange(ref disposed, 1);
            if (old == 1)
               return;
           
            this.Manager.ReleaseLock();
         }
        #endregion
    }
}
