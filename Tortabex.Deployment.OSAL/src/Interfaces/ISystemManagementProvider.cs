namespace Tortabex.Deployment.OSAL.Interfaces
{
    /// <summary>
    /// only hook to get system management stuffs
    /// </summary>
    public interface ISystemManagementProvider
    {
        /// <summary>
        /// Query the status of the system and retreive information about the need to perform a cold boot.
        /// </summary>
        bool RebootRequired { get; }

        /// <summary>
        /// Is called when system manager need to perform a cold boot.
        /// </summary>
        void Reboot();
    }
}
