namespace Tortabex.Deployment.OSAL.Windows.Providers
{
    #region Usings
    using System.Security.Principal;
    using Tortabex.Deployment.OSAL.CommonLogic.Providers;
    #endregion

    /// <summary>
    /// Administrator rights of the current user: true only for an elevated administrator.
    /// </summary>
    public class UserRightsProvider : BaseUserRightsProvider
    {
        protected override bool EvaluateHasAdminRights()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
