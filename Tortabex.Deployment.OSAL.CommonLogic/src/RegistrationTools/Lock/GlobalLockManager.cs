/*
 * Serializes registration work across processes with a named system mutex. AquireLock opens the
 * mutex named from a fixed prefix plus the sub-name and waits on it, and ReleaseLock releases and
 * disposes it. Calls must alternate acquire then release, otherwise
 * InvalidRegistryLockOperationException is thrown.
 */
using System;
using System.Threading;

namespace Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools.Lock
{
    public class GlobalLockManager
    {
        public String LockName { get; private set; }

        private Mutex MutexInstance { get; set; }
        /// <summary>
        /// Guards MutexInstance so that concurrent calls on one instance cannot both acquire or
        /// both release.
        /// </summary>
        private object localProcessLock = new object();


        public GlobalLockManager(string lockSubName)
        {
            if (string.IsNullOrEmpty(lockSubName))
                throw new ArgumentNullException("lockSubName");
            LockName = "/tortabex/api/deployment/registration_lock/" + lockSubName;
            MutexInstance = null;
        }


        public void AquireLock(int timeout = Timeout.Infinite)
        {
            lock (localProcessLock)
            {
                if (MutexInstance != null)
                    throw new InvalidRegistryLockOperationException("Runtime 0 : Le lock système a déjà été aquis");
                // The mutex is created without initial ownership, so ownership comes only from the
                // wait below, which is bounded by timeout in milliseconds.
                Mutex _aquiredM = new Mutex(false, LockName);
                bool aquis;
                try
                {
                    aquis = _aquiredM.WaitOne(timeout, false);
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex is still handed to the waiting thread, so it counts as
                    // acquired.
                    aquis = true; 
                }
                if (!aquis)
                {
                    _aquiredM.Dispose();
                    throw new InvalidRegistryLockOperationException("Runtime 1 : Impossible d'aquérir le lock système");
                }
                MutexInstance = _aquiredM;
            }
        }

        public void ReleaseLock()
        {
            lock (localProcessLock)
            {
                if (MutexInstance == null)
                    throw new InvalidRegistryLockOperationException("Runtime 2 : Le lock système " +
                                                                    "n'a pas été aquis avant la demande de libération");
                // A mutex belongs to the thread that waited on it, so release must run on that
                // same thread or ReleaseMutex throws.
                MutexInstance.ReleaseMutex();
                MutexInstance.Dispose();
                MutexInstance = null;
            }
        }
    }
}
