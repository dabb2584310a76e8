/*
 * Caches whether the current user has administrator rights: the first read of
 * HasAdministratorRights calls the subclass's EvaluateHasAdminRights and stores the result, and
 * later reads return the stored value.
 */
using Tortabex.Deployment.OSAL.Interfaces;

namespace Tortabex.Deployment.OSAL.CommonLogic.Providers
{
    public abstract class BaseUserRightsProvider : IUserRightsProvider
    {
        protected abstract bool EvaluateHasAdminRights();
        public virtual bool HasAdministratorRights
        {
            get { return 
                (hasAdministratorRights.HasValue) ? 
                hasAdministratorRights.Value : 
                (hasAdministratorRights = EvaluateHasAdminRights()).Value; }
        }
        /// <summary>
        /// Null means not evaluated yet; because the field is protected, a subclass can set it back
        /// to null to force a new evaluation.
        /// </summary>
        protected bool? hasAdministratorRights = null;
        
        protected BaseUserRightsProvider()
        {
            
        }
    }
}
