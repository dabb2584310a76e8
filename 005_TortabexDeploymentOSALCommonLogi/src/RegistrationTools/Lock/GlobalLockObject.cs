namespace Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools.Lock
{
    using System;
    using System.Threading;

    /// <summary>
    /// Takes the lock in the constructor and releases it once on Dispose or finalization; the
    /// exchange on disposed keeps a second Dispose from releasing it twice.
    /// </summary>
    public class GlobalLockObject:IDisposable
    {

        public GlobalLockManager Manager { get; private set; }
        int disposed = 0;
        public GlobalLockObject(GlobalLockManager manager, int timeout = -1)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");
            this.Manager = manager;
            this.Manager.AquireLock();
        }

        ~GlobalLockObject()
        {
            Dispose();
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
