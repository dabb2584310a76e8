/*
 * Mutable holder for deployment progress: a main counter and a sub counter, each with its maximum,
 * plus four strings describing the current action. CopyTo copies every field onto another
 * instance.
 */
using System;

namespace Tortabex.Deployment.Installers
{
    /// <summary>
    /// Informations sur le déroulement du deploiement
    /// </summary>
    public class DeploymentProgressSnapshoot
    {
        /// <summary>
        /// On a fresh instance all counters start at zero and all strings are empty rather than
        /// null.
        /// </summary>
        public Int32 progressValue = 0;
        public Int32 progressMax = 0;
        public Int32 subProgressValue = 0;
        public Int32 subProgressMax = 0;
        public String actionType = "";
        public String actionTitle = "";
        public String actionDescription = "";
        public String actionSubDescription = "";

        /// <summary>
        /// Overwrites all eight fields of target, so one snapshot can be refreshed from another
        /// without being replaced; a null target throws ArgumentNullException.
        /// </summary>
        public void CopyTo(DeploymentProgressSnapshoot target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.progressMax = progressMax;
            target.progressValue = progressValue;
            target.subProgressMax = subProgressMax;
            target.subProgressValue = subProgressValue;
            target.actionDescription = actionDescription;
            target.actionSubDescription = actionSubDescription;
            target.actionTitle = actionTitle;
            target.actionType = actionType;
        }

    }
}
