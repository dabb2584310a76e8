using System;

namespace Tortabex.Deployment.OSAL
{
    /// <summary>
    /// Bit flags that combine: All is 7, that is UnInstall|Modifiy|ReInstall (1|2|4). A new action
    /// needs the next free power of two, and All must be raised to match.
    /// </summary>
    [Flags]
    public enum ProductUserAction
    {
        /// <summary>
        /// Zero, so HasFlag(None) is true for every value.
        /// </summary>
        None        =   0,
        UnInstall   =   1, 
        /// <summary>
        /// Member names appear in ToString and Enum.Parse text, so renaming one changes any stored
        /// or parsed form.
        /// </summary>
        Modifiy     =   2,
        ReInstall   =   4,
        All         =   7,
        Uninstall   =   UnInstall,
        Modify      =   Modifiy
    }
}

namespace Tortabex.Deployment.OSAL.Interfaces
{
    /// <summary>
    /// Store informations about a registered product
    /// </summary>
    public class RegisteredProductInformations
    {
        /// <summary>
        /// Plain data holder with no validation; every string and the Version stay null until
        /// assigned.
        /// </summary>
        string _Name;
        string _Author;
        string _Company;
        Version _Version; 
        string _Url;
        Guid _Guid;
        string _TargetPath;
        string _RegistrationFolder;
        string _RuntimeInstanceFolder;
        string _CmdLine_Delete;
        string _CmdLine_Modify;
        string _CmdLine_ReInstall;
        /// <summary>
        /// Kept as free text, not a CultureInfo, so its format is not checked here.
        /// </summary>
        string _InstalledCulture;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string Author
        {
            get { return _Author; }
            set { _Author = value; }
        }
        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }
        public Version Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }
        public Guid Guid
        {
            get { return _Guid; }
            set { _Guid = value; }
        }
        public string TargetPath
        {
            get { return _TargetPath; }
            set { _TargetPath = value; }
        }
        public string RegistrationFolder
        {
            get { return _RegistrationFolder; }
            set { _RegistrationFolder = value; }
        }
        public string RuntimeInstanceFolder
        {
            get { return _RuntimeInstanceFolder; }
            set { _RuntimeInstanceFolder = value; }
        }
        public string CmdLine_Delete
        {
            get { return _CmdLine_Delete; }
            set { _CmdLine_Delete = value; }
        }
        public string CmdLine_Modify
        {
            get { return _CmdLine_Modify; }
            set { _CmdLine_Modify = value; }
        }
        public string CmdLine_ReInstall
        {
            get { return _CmdLine_ReInstall; }
            set { _CmdLine_ReInstall = value; }
        }
        public string InstalledCulture
        {
            get { return _InstalledCulture; }
            set { _InstalledCulture = value; }
        }
    }

    /// <summary>
    /// RegistrationProvider must provide access to platform dependent registration functions
    /// To make it very "universal" we need a very dynamic interface. Path within repository will
    /// be a virtual path or a physical filesystem path that must be reconstructed using <see cref="DirectoryProvider"/>.
    /// </summary>
    public interface IRegistrationProvider
    {
        /// <summary>
        /// Indicates is the specified product was installed with administrator privileges.
        /// </summary>
        /// <param name="productGuid">The product identifier</param>
        /// <returns>True when the product was installed with administrator privileges</returns>
        bool IsAdministratorProduct(Guid productGuid);

        /// <summary>
        /// Indicate is the product specified by his product guid is already registered.
        /// </summary>
        /// <param name="productGuid">The product identifier</param>
        /// <returns>True when the product is already registerd</returns>
        bool IsProductRegistered(Guid productGuid);

        /// <summary>
        /// Retrieve an array of registered products.
        /// </summary>
        Guid[] RegistredProducts { get; }

        /// <summary>
        /// Register the product in the system and retrieve informations about.
        /// </summary>
        /// <param name="product">The product that need to be registered</param>
        /// <param name="targetPath">A filesystem path to the installation target path</param>
        /// <param name="registrationInfos">The informations received by the product.</param>
        /// <returns>Return a <see cref="RegisteredProductInfos"/> instance.</returns>
        object RegisterProduct(object product, string targetPath, out RegisteredProductInformations registrationInfos);

        /// <summary>
        /// Gets registration informations about specified product by guid.
        /// </summary>
        /// <param name="productGuid">The product identifier</param>
        /// <returns>Retun a <see cref="RegisteredProductInfos"/> instance</returns>
        RegisteredProductInformations GetRegisteredInfos(Guid productGuid);

        /// <summary>
        /// Retreive a product by guid.
        /// </summary>
        /// <param name="productGuid">The product identifier to retreive.</param>
        /// <param name="readOnly">Indicate that the product must be preloaded as readonly. Metainformations will not be available.</param>
        /// <returns>The associated product in the registrykey.</returns>
        object OpenRegisteredProduct(Guid productGuid, bool readOnly = false);

        /// <summary>
        /// Unregister the specified product.
        /// </summary>
        /// <param name="productGuid">The product identifier</param>
        void UnRegisterProduct(Guid productGuid);

        /// <summary>
        /// Add the specified action to the product registration informations.
        /// </summary>
        /// <param name="obj_product">The product associated</param>
        /// <param name="action">The action user performed.</param>
        /// <param name="cmdLine">An executable binary name with command line use to perform the associated action.</param>
        void RegisterProductAction(object obj_product, ProductUserAction action, string cmdLine = null);

        /// <summary>
        /// Delete a specified action for the specified product.
        /// </summary>
        /// <param name="productGuid">The product identifier associated</param>
        /// <param name="action">The action user performed.</param>
        void UnRegisterProductAction(Guid productGuid, ProductUserAction action);

        /// <summary>
        /// Performs a pains stack garbaging..
        /// </summary>
        /// <param name="productGuid">Release the specified and unloaded.</param>
        void UnLoadRegisteredProduct(Guid productGuid);

        /// <summary> 
        /// This method may be overriden in your implementation 
        /// to provide needed hooks after batch of installs/update/unintall operations
        /// Usually used only for MSI (shell integration).
        /// </summary>
        void RefreshSystemState();
    }
}
