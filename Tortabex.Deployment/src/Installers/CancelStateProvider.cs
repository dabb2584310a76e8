/*
 * Tracks, under one lock, whether an install may be cancelled right now and who asked for
 * cancellation. RequestCancel and InternalRequestCancel record a user or system request only while
 * CanCancel is true, and the first request's source is kept. DisableCanCancel closes that window
 * unless a request is already pending, so its result tells the caller whether cancellation is
 * still allowed.
 */
namespace Tortabex.Deployment.Installers
{
    public class CancelStateProvider
    {
        private object sync = new object();
        private bool canCancel = false;
        private CancelStateSource cancelSource = CancelStateSource.None;

        /// <summary>
        /// Returns to the initial state: cancelling not allowed and no request recorded.
        /// </summary>
        internal void Reset()
        {
            lock (sync)
            {
                canCancel = false;
                cancelSource = CancelStateSource.None;
            }
        }

        public CancelStateSource CancelSource { get { return cancelSource; } }

        public bool CanCancel
        {
            get { lock (sync) { return canCancel; } }
            internal set { lock (sync) { canCancel = value; } }
        }
        public bool CancelPending
        {
            get { lock (sync) { return cancelSource != CancelStateSource.None; } }
            internal set { lock (sync) { cancelSource = CancelStateSource.System; } }
        }

        public bool RequestCancel()
        {
            lock (sync)
            {
                if (canCancel)
                {
                    // Only the first request sets the source. A user request after a system one
                    // still returns true but leaves System in place.
                    if (cancelSource == CancelStateSource.None)
                        cancelSource = CancelStateSource.User;

                    return true;
                }
                else
                    return false;
            }
        }

        internal bool InternalRequestCancel()
        {
            lock (sync)
            {
                if (canCancel)
                {
                    if (cancelSource == CancelStateSource.None)
                        cancelSource = CancelStateSource.System;

                    return true;
                }
                else
                    return false;
            }
        }

        public bool DisableCanCancel()
        {
            lock (sync)
            {
                // CancelPending takes the same lock again, which works because C# monitors are
                // reentrant. A pending request keeps cancelling allowed, and false reports that.
                if (CancelPending)
                    return false;

                canCancel = false;
                return true;
            }
        }
    }
}
