/*
 * Keeps a registration hive and per-product storage folders on disk for each profile, and tracks
 * which registered products are currently loaded in memory. Each public operation takes the global
 * lock and then works through the unwrapped lookup. That lookup checks the per-user hive before
 * the machine hive and reports which profile holds the product. RegisterProduct writes the hive
 * entry and a trimmed copy of the product's package into a fresh instance folder,
 * OpenRegisteredProduct reloads that copy, and UnRegisterProduct removes both. Loaded products
 * live in two dictionaries, which a close handler attached to each opened package empties.
 */
namespace Tortabex.Deployment.OSAL.CommonLogic.Providers
{
    using System;
    using System.Collections.Generic;
    using Tortabex.Deployment.Package.Helpers;
    using Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools;
    using System.IO;
    using Tortabex.Data.Models;
    using Tortabex.Deployment.Package;
    using Tortabex.Deployment.Package.Products;
    using Tortabex.Deployment.OSAL.Interfaces;
    using Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools.Lock;

    public abstract partial class BaseRegistrationProvider : IRegistrationProvider
    {
        /// <summary>
        /// Builds the command line for one user action; RegisterProduct calls it only after every
        /// path and culture field of registrationInfos is set, so implementations can read those
        /// fields.
        /// </summary>
        protected abstract string CreateManagementLauncher(RegisteredProductInformations registrationInfos, Product product, ProductUserAction productUserAction);

        public abstract void RegisterProductAction(object obj_product, ProductUserAction action, string cmdLine = null);

        public abstract void UnRegisterProductAction(Guid productGuid, ProductUserAction action);

        /// <summary>
        /// Serializes hive and folder access; methods named UnWrapped do not take it themselves,
        /// and every shown caller holds it around them.
        /// </summary>
        public virtual GlobalLockManager GlobalLocks { get; protected set; }
        /// <summary>
        /// Each EnterGlobalLock in this class is paired with LeaveGlobalLock in a finally block, so
        /// an exception cannot leave the lock held.
        /// </summary>
        protected virtual void EnterGlobalLock()
        {
            GlobalLocks.AquireLock();
        }
        protected virtual void LeaveGlobalLock()
        {
            GlobalLocks.ReleaseLock();
        }


        public BaseRegistrationProvider()
        {
            RunningRegisteredProducts = new Dictionary<Guid, Product>();
            RunningPackagesForProducts = new Dictionary<Product, DeploymentPackage>();
            // The lock is built with a fixed name, so every provider instance constructed here
            // uses the same lock name.
            GlobalLocks = new GlobalLockManager(@"products_registration");
        }

        /// <summary>
        /// Administrator maps to the system directory and LimitedUser to the current user's roaming
        /// application data folder; any other value cast to the enum throws NotSupportedException.
        /// </summary>
        protected virtual string GetStorageBase(RegistryKeyProfile profile)
        {
            string value = "";

            switch (profile)
            {
                case RegistryKeyProfile.Administrator:
                    value = Environment.SystemDirectory;
                    break;
                case RegistryKeyProfile.LimitedUser:
                    value = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    break;
                default:
                    throw new NotSupportedException(profile.ToString());
            }

            return value;
        }

        /// <summary>
        /// Appends a fixed folder chain ending in v2, Content and the product GUID, e.g. base plus
        /// ...\v2\Content\&lt;guid&gt; on Windows. With canCreate false a missing folder throws
        /// DirectoryNotFoundException rather than returning null, unlike
        /// GetRegistrationStoragePath.
        /// </summary>
        protected virtual string GetProductStoragePath(Guid productGuid, RegistryKeyProfile profile, bool canCreate = false)
        {
            string storageFolder = GetStorageBase(profile);
            storageFolder += Path.DirectorySeparatorChar + "ElleNia" + Path.DirectorySeparatorChar + "Configuration" + Path.DirectorySeparatorChar + "Products" + Path.DirectorySeparatorChar + "v2" + Path.DirectorySeparatorChar + "Content" + Path.DirectorySeparatorChar + productGuid.ToString();
            if (!Directory.Exists(storageFolder))
            {
                if (canCreate)
                    Directory.CreateDirectory(storageFolder);
                else
                    throw new DirectoryNotFoundException(storageFolder);
            }
            
            return storageFolder;
        }

        protected virtual string GetRegistrationStoragePath(RegistryKeyProfile profile, bool canCreate = false)
        {
            string storageFolder = GetStorageBase(profile);
            // This is the same v2 folder that holds every product's Content subfolder, so the hive
            // and the product data share one root per profile.
            storageFolder += Path.DirectorySeparatorChar + "ElleNia" + Path.DirectorySeparatorChar + "Configuration" + Path.DirectorySeparatorChar + "Products" + Path.DirectorySeparatorChar + "v2";
            if (!Directory.Exists(storageFolder))
            {
                // Returns null only when the folder is missing and may not be created; the hive
                // file itself is not checked here, OpenHive does that.
                if (canCreate)
                    Directory.CreateDirectory(storageFolder);
                else
                    return null;
            }
            
            return Path.Combine(storageFolder, @"registration.hive");
        }

        /// <summary>
        /// An empty GUID is answered false without taking the lock.
        /// </summary>
        public virtual bool IsProductRegistered(Guid productGuid)
        {
            if (productGuid == Guid.Empty)
                return false;
            EnterGlobalLock();
            try
            {
                RegistryKeyProfile profile;
                return IsProductRegisteredUnWrapped(productGuid, out profile);
            }
            finally
            {
                LeaveGlobalLock();
            }
        }

        /// <summary>
        /// Read-only opens never create anything: they return null if the folder or the hive file
        /// is missing, so readers must null-check. Writable opens create the folder and build a
        /// hive even when the file does not yet exist.
        /// </summary>
        protected virtual RegistrationHive OpenHive(RegistryKeyProfile profile, bool readOnly)
        {
            string file = GetRegistrationStoragePath(profile, !readOnly);
            if (!string.IsNullOrEmpty(file)
                && (!readOnly || File.Exists(file)))
            {
                return new RegistrationHive(file, readOnly, Path.GetDirectoryName(file));
            }
            return null;
        }

        /// <summary>
        /// Checks the user hive first, so a GUID present in both hives reports LimitedUser. When
        /// nothing is found, profile stays LimitedUser, so callers must check the return value
        /// before using profile.
        /// </summary>
        protected virtual bool IsProductRegisteredUnWrapped(Guid productGuid, out RegistryKeyProfile profile)
        {
            profile = RegistryKeyProfile.LimitedUser;
            if (productGuid == Guid.Empty)
                return false;

            // Each hive is disposed before the next is opened, so at most one is open at a time.
            using (var userHive = OpenHive(RegistryKeyProfile.LimitedUser, true))
            {
                if (userHive != null
                    && userHive.Products.ItemExists(productGuid))
                {
                    return true;
                }
            }

            using (var machineHive = OpenHive(RegistryKeyProfile.Administrator, true))
            {
                if (machineHive != null
                    && machineHive.Products.ItemExists(productGuid))
                {
                    profile = RegistryKeyProfile.Administrator;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Not-found cases leave isAdministrator false, because the unwrapped lookup defaults to
        /// LimitedUser.
        /// </summary>
        public virtual bool IsProductRegistered(Guid productGuid, out bool isAdministrator)
        {
            isAdministrator = false;
            if (productGuid == Guid.Empty)
                return false;
            EnterGlobalLock();
            try
            {
                RegistryKeyProfile profile;
                var exists = IsProductRegisteredUnWrapped(productGuid, out profile);
                isAdministrator = profile == RegistryKeyProfile.Administrator;

                return exists;
            }
            finally
            {
                LeaveGlobalLock();
            }
        }

        /// <summary>
        /// Unlike IsProductRegistered, an empty GUID throws, and an unregistered product throws
        /// ProductNotInstalledException rather than returning false.
        /// </summary>
        public virtual bool IsAdministratorProduct(Guid productGuid)
        {
            if (productGuid == Guid.Empty)
                throw new ArgumentNullException(@"productGuid");

            EnterGlobalLock();
            try
            {
                RegistryKeyProfile profile;
                if (IsProductRegisteredUnWrapped(productGuid, out profile))
                {
                    return profile == RegistryKeyProfile.Administrator;
                }

                throw new Tortabex.Deployment.Common.Exceptions.ProductNotInstalledException(productGuid.ToString());
            }
            finally
            {
                LeaveGlobalLock();
            }
        }

        /// <summary>
        /// Concatenates the user hive keys, then the machine hive keys. A GUID registered in both
        /// appears twice, and a missing hive contributes nothing, so the result may be empty.
        /// </summary>
        public virtual Guid[] RegistredProducts
        {
            get
            {
                List<Guid> guids = new List<Guid>();
                EnterGlobalLock();
                try
                {
                    using (var userHive = OpenHive(RegistryKeyProfile.LimitedUser, true))
                    {
                        if (userHive != null)
                        {
                            guids.AddRange(userHive.Products.Keys);
                        }
                    }

                    using (var machineHive = OpenHive(RegistryKeyProfile.Administrator, true))
                    {
                        if (machineHive != null)
                        {
                            guids.AddRange(machineHive.Products.Keys);
                        }
                    }
                }
                finally
                {
                    LeaveGlobalLock();
                }

                return guids.ToArray();
            }
        }

        /// <summary>
        /// Loaded products by GUID. RegisterProduct and OpenRegisteredProduct add entries, and
        /// UnLoadRegisteredProduct or the package close handler removes them.
        /// </summary>
        private Dictionary<Guid, Product> _RunningRegisteredProducts;
        protected virtual Dictionary<Guid, Product> RunningRegisteredProducts
        {
            get
            {
                return this._RunningRegisteredProducts;
            }
            set
            {
                this._RunningRegisteredProducts = value;
            }
        }


        /// <summary>
        /// Maps each loaded product object to the package it was read from.
        /// </summary>
        private Dictionary<Product, DeploymentPackage> _RunningPackagesForProducts;
        protected virtual Dictionary<Product, DeploymentPackage> RunningPackagesForProducts
        {
            get
            {
                return this._RunningPackagesForProducts;
            }
            set
            {
                this._RunningPackagesForProducts = value;
            }
        }

        /// <summary>
        /// The argument must be a Product with a non-empty GUID; otherwise the cast throws
        /// InvalidCastException or ArgumentNullException is raised. Registering a GUID already
        /// present in either profile throws InvalidOperationException.
        /// </summary>
        public virtual object RegisterProduct(object obj_product, string targetPath, out RegisteredProductInformations registrationInfos)
        {
            if (obj_product == null)
                throw new ArgumentNullException("obj_product");

            registrationInfos = null;
            Product product;
            product = (Product)obj_product;
            if (product.ProductGuid == Guid.Empty)
                throw new ArgumentNullException("product.ProductGuid");
            EnterGlobalLock();
            try
            {
                RegistryKeyProfile registryProfile;
                if (IsProductRegisteredUnWrapped(product.ProductGuid, out registryProfile))
                    throw new InvalidOperationException(string.Format("Le produit {0} est déjà enregsitré", product.ProductGuid));
                bool admin;
                DeploymentPackage source;
                string productStoragePath;
                string productInstance_RuntimeInstanceFolder;
                string productInstance_CmdLine_Delete;
                string productInstance_CmdLine_Modify;
                string productInstance_CmdLine_ReInstall;
                string productRegistrationFile_Product;
                if (product.IsAdministratorPackage)
                    admin = true;
                else
                    admin = false;
                // The target profile comes only from IsAdministratorPackage; the profile returned
                // by the lookup above is overwritten.
                registryProfile = admin ? RegistryKeyProfile.Administrator : RegistryKeyProfile.LimitedUser;
                source = product.Container.DeploymentPackage;
                // The product folder is created if needed, and a folder that already exists is
                // reused.
                productStoragePath = GetProductStoragePath(product.ProductGuid, registryProfile, true);
                productInstance_RuntimeInstanceFolder = @"";
                // Draws new GUIDs until the Instances subfolder name is unused, so each
                // registration gets its own new instance folder.
                do
                {
                    productInstance_RuntimeInstanceFolder = Path.Combine(productStoragePath, Path.Combine(@"Instances", Guid.NewGuid().ToString()));
                } while (Directory.Exists(productInstance_RuntimeInstanceFolder));
                Directory.CreateDirectory(productInstance_RuntimeInstanceFolder);
                registrationInfos = new RegisteredProductInformations();
                registrationInfos.Guid = product.ProductGuid;
                registrationInfos.Name = product.ProductName;
                registrationInfos.Author = product.ProductAuthor;
                registrationInfos.Company = product.ProductCompany;
                registrationInfos.Url = product.ProductUrl;
                registrationInfos.Version = product.ProductVersion;
                registrationInfos.TargetPath = targetPath;
                registrationInfos.RegistrationFolder = productStoragePath;
                registrationInfos.RuntimeInstanceFolder = productInstance_RuntimeInstanceFolder;
                // A product with no current culture is recorded under the invariant culture's
                // name.
                registrationInfos.InstalledCulture = product.Resources.CurrentCulture == null ? Tortabex.Deployment.Package.Objects.DeploymentCultureInfo.InvariantCulture.Name : product.Resources.CurrentCulture.Name;
                // Launchers are created after the folders and culture are filled in, because
                // CreateManagementLauncher receives registrationInfos. Each result is stored in
                // registrationInfos and also in a local that is later written to the hive and to
                // the package copy.
                registrationInfos.CmdLine_Delete = productInstance_CmdLine_Delete = CreateManagementLauncher(registrationInfos, product, ProductUserAction.Uninstall);
                registrationInfos.CmdLine_Modify = productInstance_CmdLine_Modify = CreateManagementLauncher(registrationInfos, product, ProductUserAction.Modify);
                registrationInfos.CmdLine_ReInstall = productInstance_CmdLine_ReInstall = CreateManagementLauncher(registrationInfos, product, ProductUserAction.ReInstall);
                // The package copy always goes to Product.spkg inside the instance folder. This
                // path is stored in the hive as the product index, which OpenRegisteredProduct
                // later reads.
                productRegistrationFile_Product = Path.Combine(productInstance_RuntimeInstanceFolder, "Product.spkg");
                // A writable open creates the folder, so registrationHive is not null here. The
                // entry is filled and saved before the package copy exists.
                using (var registrationHive = OpenHive(registryProfile, false))
                {
                    var prd = registrationHive.Products[product.ProductGuid];
                    prd.ProductName = registrationInfos.Name;
                    prd.ProductAuthor = registrationInfos.Author;
                    prd.ProductCompany = registrationInfos.Company;
                    prd.ProductUrl = registrationInfos.Url;
                    prd.ProductVersion = registrationInfos.Version;
                    prd.TargetPath = registrationInfos.TargetPath;
                    prd.RegistrationStorage = registrationInfos.RegistrationFolder;
                    prd.RuntimeInstanceStorage = registrationInfos.RuntimeInstanceFolder;
                    prd.InstalledCulture = registrationInfos.InstalledCulture;
                    prd.RegistrationProductIndex = productRegistrationFile_Product;
                    prd.CmdLine_Delete = productInstance_CmdLine_Delete;
                    prd.CmdLine_Modify = productInstance_CmdLine_Modify;
                    prd.CmdLine_ReInstall = productInstance_CmdLine_ReInstall;
                    registrationHive.Save();
                }
                
                // The runtime is installed for the same scope that decides the product's profile.
                OSALProvider.CurrentProvider.CurrentPlatformProvider.RuntimeManager.InstallRuntime(product.IsAdministratorPackage);
                // Saves the source package under the new path, then reopens that copy writable, so
                // the edits below go to the copy rather than the source.
                source.SaveAs(productRegistrationFile_Product, true);
                var index = new DeploymentPackage(productRegistrationFile_Product, false);
                var allproducts = index.Products.Items;
                // The copy keeps only the registered product: every other product is deleted, and
                // the kept one receives the target path and the three command lines.
                foreach (var prodFromGuid in allproducts)
                {
                    if (prodFromGuid.ProductGuid != product.ProductGuid)
                        prodFromGuid.Delete();
                    else
                    {
                        prodFromGuid.TargetPath = targetPath;
                        prodFromGuid.ProductActions.CommandLine_Modify = productInstance_CmdLine_Modify;
                        prodFromGuid.ProductActions.CommandLine_ReInstall = productInstance_CmdLine_ReInstall;
                        prodFromGuid.ProductActions.CommandLine_Uninstall = productInstance_CmdLine_Delete;
                    }
                }
                index.Save();


                var guid = product.ProductGuid;
                // The product returned and tracked is the one from the copied package, not the
                // object passed in, and the copy stays open.
                var finalProduct = RunningRegisteredProducts[product.ProductGuid] = index.Products[product.ProductGuid];
                RunningPackagesForProducts[finalProduct] = index;
                // When the copy is closed, its entries leave both dictionaries. The GUID entry is
                // removed only if it still points at this product; a different product under the
                // same GUID throws.
                index.OnClose += (x, y) =>
                {
                    if (RunningRegisteredProducts != null)
                    {
                        if (RunningRegisteredProducts.ContainsKey(guid))
                        {
                            if (RunningRegisteredProducts[guid] == finalProduct)
                                RunningRegisteredProducts.Remove(guid);
                            else
                                throw new InvalidOperationException("IntegrityCheck failed #1 (RegisterProduct)");
                        }
                    }

                    if (RunningPackagesForProducts != null)
                    {
                        RunningPackagesForProducts.Remove(finalProduct);
                    }
                };

                return finalProduct;
            }
            finally
            {
                LeaveGlobalLock();
            }
        }

        /// <summary>
        /// Rebuilds the information from the hive of whichever profile holds the product. Folders
        /// and command lines are the ones recorded at registration, not recomputed.
        /// </summary>
        public RegisteredProductInformations GetRegisteredInfos(Guid productGuid)
        {
            if (productGuid == Guid.Empty)
                throw new ArgumentNullException("productGuid");

            EnterGlobalLock();
            try
            {
                RegistryKeyProfile registryProfile;
                if (IsProductRegisteredUnWrapped(productGuid, out registryProfile) == false)
                    throw new Tortabex.Deployment.Common.Exceptions.ProductNotInstalledException(productGuid.ToString());
                using (var registrationHive = OpenHive(registryProfile, true))
                {
                    var product = registrationHive.Products[productGuid];
                    return new RegisteredProductInformations()
                    {
                        Author = product.ProductAuthor,
                        Company = product.ProductCompany,
                        Guid = product.ProductGuid,
                        Name = product.ProductName,
                        Url = product.ProductUrl,
                        Version = product.ProductVersion,
                        TargetPath = product.TargetPath,
                        RegistrationFolder = product.RegistrationStorage,
                        RuntimeInstanceFolder = product.RuntimeInstanceStorage,
                        InstalledCulture = product.InstalledCulture,
                        CmdLine_Delete = product.CmdLine_Delete,
                        CmdLine_Modify = product.CmdLine_Modify,
                        CmdLine_ReInstall = product.CmdLine_ReInstall,
                    };
                }
            }
            finally
            {
                LeaveGlobalLock();
            }
        }

        /// <summary>
        /// Returns an already loaded product without reading the hive. A cached read-only product
        /// refuses a writable request with InvalidOperationException, while a cached writable
        /// product is returned even for a read-only request.
        /// </summary>
        public virtual object OpenRegisteredProduct(Guid productGuid, bool readOnly = true)
        {
            if (productGuid == Guid.Empty)
                throw new ArgumentNullException("productGuid");
            Product runningRegisteredProduct;
            if (RunningRegisteredProducts.TryGetValue(productGuid, out runningRegisteredProduct))
            {
                if (runningRegisteredProduct.Container.DeploymentPackage.ReadOnly && !readOnly)
                    throw new InvalidOperationException(string.Format("Le produit {0} est chargé en lecture seule. La demande en accès lecture-écriture ne peut aboutir avant le déchargement préalable du produit chargé", productGuid));
                return runningRegisteredProduct;
            }
            EnterGlobalLock();
            try
            {
                // Another thread may have loaded the product since the check above.
                if (RunningRegisteredProducts.TryGetValue(productGuid, out runningRegisteredProduct))
                {
                    if (runningRegisteredProduct.Container.DeploymentPackage.ReadOnly && !readOnly)
                        throw new InvalidOperationException(string.Format("Le produit {0} est chargé en lecture seule. La demande en accès lecture-écriture ne peut aboutir avant le déchargement préalable du produit chargé", productGuid));
                    return runningRegisteredProduct;
                }
                RegistryKeyProfile registryProfile;
                if (IsProductRegisteredUnWrapped(productGuid, out registryProfile) == false)
                    throw new Tortabex.Deployment.Common.Exceptions.ProductNotInstalledException(productGuid.ToString());
                var productRegistrationFile_Product = @"";
                using (var registrationHive = OpenHive(registryProfile, true))
                {
                    // Reads only the stored index path; the hive is closed before the package file
                    // is opened.
                    var product = registrationHive.Products[productGuid, false];
                    productRegistrationFile_Product = product.RegistrationProductIndex;
                }
                // The package is opened in the requested mode, and that mode decides how later
                // requests for this GUID are answered while it stays loaded.
                var index = new DeploymentPackage(productRegistrationFile_Product, readOnly);

                var installedProduct = RunningRegisteredProducts[productGuid] = index.Products[productGuid, false];
                RunningPackagesForProducts[installedProduct] = index;
                // Same cleanup as in RegisterProduct: closing the package drops it from both
                // dictionaries.
                index.OnClose += (x, y) =>
                {
                    if (RunningRegisteredProducts != null)
                    {
                        if (RunningRegisteredProducts.ContainsKey(productGuid))
                        {
                            if (RunningRegisteredProducts[productGuid] == installedProduct)
                                RunningRegisteredProducts.Remove(productGuid);
                            else
                                throw new InvalidOperationException("IntegrityCheck failed #1 (OpenRegisteredProduct)");
                        }
                    }

                    if (RunningPackagesForProducts != null)
                    {
                        RunningPackagesForProducts.Remove(installedProduct);
                    }
                };

                return installedProduct;
            }
            finally
            {
                LeaveGlobalLock();
            }
        }

        /// <summary>
        /// Action registrations are removed first, outside the lock. Then, under the lock, the
        /// loaded copy is closed, the hive entry is deleted and saved, and the product folder with
        /// all its instances is deleted. An unregistered GUID throws ProductNotInstalledException
        /// after UnRegisterProductAction has already run.
        /// </summary>
        public virtual void UnRegisterProduct(Guid productGuid)
        {
            if (productGuid == Guid.Empty)
                throw new ArgumentNullException("productGuid");
            UnRegisterProductAction(productGuid, ProductUserAction.Uninstall | ProductUserAction.Modify | ProductUserAction.ReInstall);
            EnterGlobalLock();
            try
            {
                RegistryKeyProfile profile;
                if (IsProductRegisteredUnWrapped(productGuid, out profile) == false)
                    throw new Tortabex.Deployment.Common.Exceptions.ProductNotInstalledException(productGuid.ToString());
                // Unloads first, so the loaded copy is closed before its folder is deleted.
                UnLoadRegisteredProduct(productGuid);
                using (var registrationHive = OpenHive(profile, false))
                {
                    registrationHive.Products[productGuid, false].Delete();
                    registrationHive.Save();
                }

                // Throws DirectoryNotFoundException if the folder is gone, and by then the hive
                // entry is already removed and saved.
                string productStoragePath = GetProductStoragePath(productGuid, profile, false);

                DeleteRuntimeInstanceContent(productStoragePath);
            }
            finally
            {
                LeaveGlobalLock();
            }
        }

        /// <summary>
        /// Deletes the whole product folder, not a single instance; a missing folder is ignored.
        /// </summary>
        protected virtual void DeleteRuntimeInstanceContent(string baseRegisteredDirectory)
        {
            if (Directory.Exists(baseRegisteredDirectory))
            {
                DeleteDirectoryRecursive(new DirectoryInfo(baseRegisteredDirectory));
            }
        }

        /// <summary>
        /// Works on a best-effort basis: attributes are reset to Normal so read-only files can be
        /// deleted, and each failure is swallowed. A directory that still has content after a
        /// failure simply stays. Subdirectories are emptied depth-first before the directory
        /// itself.
        /// </summary>
        protected virtual void DeleteDirectoryRecursive(DirectoryInfo directory)
        {
            if (directory.Exists)
            {
                FileInfo[] files = directory.GetFiles();
                foreach (FileInfo fi in files)
                {
                    try
                    {
                        fi.Attributes = FileAttributes.Normal;
                        fi.Delete();
                    }
                    catch { }
                }

                DirectoryInfo[] subDirs = directory.GetDirectories();
                foreach (DirectoryInfo subDir in subDirs)
                {
                    DeleteDirectoryRecursive(subDir);
                }

                try
                {
                    directory.Attributes = FileAttributes.Directory;
                    directory.Delete();
                }
                catch { }
            }
        }

        /// <summary>
        /// Removes the GUID entry before closing, so if closing raises OnClose, the handler's
        /// ContainsKey check fails and only the package map entry goes. A product that is not
        /// loaded is a no-op, and this method does not take the lock itself.
        /// </summary>
        public virtual void UnLoadRegisteredProduct(Guid productGuid)
        {
            if (productGuid == Guid.Empty)
                throw new ArgumentNullException("productGuid");
            Product runningRegisteredProduct;
            if (RunningRegisteredProducts.TryGetValue(productGuid, out runningRegisteredProduct))
            {
                RunningRegisteredProducts.Remove(productGuid);
                runningRegisteredProduct.Container.DeploymentPackage.Close();
            }
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void RefreshSystemState()
        {
        }
    }


}
