using System;

namespace Tortabex.Deployment.OSAL.Interfaces
{
    /// <summary>
    /// Main platform interface that encapsulate virtualization layer touch point.
    /// </summary>
    public interface IPlatformProvider
    {
        /// <summary>
        /// Gets an instance of <see cref="ISystemManagementProvider"/> that can be used to 
        /// communicate with the system manager to perform requested operations.
        /// </summary>
        ISystemManagementProvider SystemManagementProvider { get; }

        /// <summary>
        /// Gets an instance of <see cref="IRegistrationProvider"/> that can be used to 
        /// interract with underlayer the system registration services.
        /// </summary>
        IRegistrationProvider RegistrationProvider { get; }
        
        /// <summary>
        /// Gets an instance of <see cref="ISpecialIOProvider"/> that can be used to 
        /// perform custom IO operations. Usually used to manage backups and compression operation.
        /// </summary>
        ISpecialIOProvider SpecialIOProvider { get; }

        /// <summary>
        /// Gets the current native platform name.
        /// </summary>
        string PlatformName { get; }

        /// <summary>
        /// Gets an instance of <see cref="IIODirectoriesProvider" /> use to get access to
        /// the underlying file system directories and retrieve knowed or not config/home paths.
        /// </summary>
        IIODirectoriesProvider DirectoriesProvider { get; }

        /// <summary>
        /// Gets the provider name.
        /// </summary>
        string ProviderName { get; }

        /// <summary>
        /// Gets provider description.
        /// </summary>
        string ProviderDescription { get; }

        /// <summary>
        /// Gets provider author
        /// </summary>
        string ProviderAuthor { get; }

        /// <summary>
        /// Gets provider version.
        /// </summary>
        Version ProviderVersion { get; }

        /// <summary>
        /// Gets an instance of <see cref="IUserRightsProvider"/>.
        /// </summary>
        IUserRightsProvider UserRightsProvider { get; }

        /// <summary>
        /// Gets an instance of <see cref="IRuntimeComponentsManager"/>.
        /// </summary>
        IRuntimeComponentsManager RuntimeManager { get; }

        /// <summary>
        /// Constructs and return an UI Panel provider.
        /// </summary>
        /// <returns>A panel corresponding to the current OS, null when not available</returns>
        object BuildUIProvider();
    }
}
