namespace Tortabex.Deployment.OSAL.Interfaces
{
    /// <summary>
    /// Provide access to functions retrieving platform informations.
    /// </summary>
    public interface IUserRightsProvider
    {
        /// <summary>
        /// Check whether the current user has administrator informations.
        /// </summary>
        bool HasAdministratorRights { get; }
    }
}
