namespace Tortabex.Deployment.OSAL.Windows
{
    #region Usings
    using System;
    using Tortabex.Deployment.OSAL.CommonLogic.Providers;
    using Tortabex.Deployment.OSAL.Interfaces;
    using Tortabex.Deployment.OSAL.Windows.Providers;
    #endregion

    /// <summary>
    /// The Windows platform module, created once per process by OSALProvider.
    /// </summary>
    public class ProviderClass : IPlatformProvider
    {
        public ProviderClass()
            : this(new RegistrationProvider())
        {
        }

        /// <summary>
        /// The registration provider keeps the running products and the lock, so one instance
        /// serves the whole process.
        /// </summary>
        protected ProviderClass(RegistrationProvider registrationProvider)
        {
            RegistrationProvider = registrationProvider;
            SpecialIOProvider = new BaseSpecialIOProvider();
            DirectoriesProvider = new DirectoriesProvider();
            UserRightsProvider = new UserRightsProvider();
            RuntimeManager = new BaseRuntimeComponentsManager();
        }

        #region IPlatformProvider

        /// <summary>
        /// No system management (reboot) is offered.
        /// </summary>
        public ISystemManagementProvider SystemManagementProvider
        {
            get { return null; }
        }

        public IRegistrationProvider RegistrationProvider { get; private set; }

        public ISpecialIOProvider SpecialIOProvider { get; private set; }

        public string PlatformName
        {
            get { return "Windows"; }
        }

        public IIODirectoriesProvider DirectoriesProvider { get; private set; }

        public string ProviderName
        {
            get { return "Tortabex.Deployment.OSAL.Windows"; }
        }

        public string ProviderDescription
        {
            get { return "Windows platform module"; }
        }

        public string ProviderAuthor
        {
            get { return "Tortabex"; }
        }

        public Version ProviderVersion
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        public IUserRightsProvider UserRightsProvider { get; private set; }

        public IRuntimeComponentsManager RuntimeManager { get; private set; }

        /// <summary>
        /// The wizard shown by the uninstall launcher.
        /// </summary>
        public object BuildUIProvider()
        {
            return new global::UI.WinForms.WinFormsSetupUI();
        }

        #endregion
    }
}
