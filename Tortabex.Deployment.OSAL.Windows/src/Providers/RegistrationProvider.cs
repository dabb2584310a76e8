/*
 * Keeps a product's uninstall and modify command lines in the system's application uninstall
 * entry, which NativeUtils reads and writes as an UninstallInformations object. It also builds
 * launcher executables from embedded resources and removes a runtime instance folder with a
 * generated batch script. RegisterProductAction and UnRegisterProductAction both require the
 * product to be registered already. Each reads the existing entry, or builds a new one, then sets
 * or clears its command strings and writes it back. GetLauncherPath serves both launcher creation
 * and the .cmdline files written beside the launchers, so both use the same file names in the
 * runtime instance folder.
 */
namespace Tortabex.Deployment.OSAL.Windows.Providers
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;
    using System.Reflection;

    using Microsoft.Win32;

    using Tortabex.Deployment.Common.Exceptions;
    using Tortabex.Deployment.OSAL.Interfaces;
    using Tortabex.Deployment.OSAL.Windows.Win32;
    using Tortabex.Deployment.OSAL.CommonLogic.Providers;
    using Tortabex.Deployment.Package.Products;
    using Tortabex.Deployment.Package;
    using Tortabex.Deployment.OSAL.Windows.Uninstaller;
    using Tortabex.Deployment.RuntimeManager;
    using Tortabex.Data.Common.Streams;
    #endregion

    /// <summary>
    /// Supplies the Windows-specific overrides of BaseRegistrationProvider.
    /// </summary>
    public class RegistrationProvider : BaseRegistrationProvider
    {
        #region Methods

        /// <summary>
        /// The base refresh runs before the Explorer icon update.
        /// </summary>
        public override void RefreshSystemState()
        {
            base.RefreshSystemState();

            NativeUtils.UpdateExplorerIcons();
        }

        /// <summary>
        /// Adds the command strings for the actions flagged in action to the product's uninstall
        /// entry. action is tested flag by flag, so several actions can be set in one call. When
        /// cmdLine is non-empty it is written unchanged to a .cmdline file beside each flagged
        /// launcher, for example unist.cmdline for UnInstall.
        /// </summary>
        public override void RegisterProductAction(object obj_product, ProductUserAction action, string cmdLine = null)
        {
            Product product;
            Guid productGuid;
            bool admin;
            RegisteredProductInformations registrationInfos;
            UninstallInformations informations;
            string uninstallLauncherPath;
            string uninstallCmdLinePath;
            string modifyLauncherPath;
            string modifyCmdLinePath;


            if (obj_product == null)
                throw new ArgumentNullException("obj_product");

            // The cast throws InvalidCastException if obj_product is not a Product.
            product = (Product)obj_product;
            productGuid = product.ProductGuid;

            // An empty GUID is rejected with ArgumentNullException, the same type used for a null
            // product.
            if (productGuid == Guid.Empty)
                throw new ArgumentNullException("productGuid");

            // admin, returned here, selects which entry NativeUtils reads and writes later in
            // this method.
            if (!IsProductRegistered(productGuid, out admin))
                throw new ProductNotInstalledException(productGuid.ToString());

            registrationInfos = GetRegisteredInfos(productGuid);



            // An existing entry is reused as read, so strings set by earlier calls are kept, such
            // as the uninstall string when only Modify is added now. Only a missing entry gets the
            // defaults below.
            if (!NativeUtils.IsRegisteredApplicationUninstall(admin, productGuid, out informations))
            {
                informations = new UninstallInformations();

                informations.Comments = "";
                informations.Contact = product.ProductUrl;
                informations.DisplayName = product.ProductName;
                informations.DisplayVersion = product.ProductVersion.ToString();
                informations.EstimatedSize = 0;
                // InstallDateFmt gives eight digits: year, then month, then day.
                informations.InstallDate = DateTime.Now.ToString(UninstallInformations.InstallDateFmt);
                informations.InstallLocation = product.TargetPath;
                informations.InstallSource = "";
                informations.InstanceDirectory = registrationInfos.RuntimeInstanceFolder; //Public Ds folder instance runtime
                informations.ModifyString = "";
                informations.Publisher = product.ProductCompany;
                informations.RegistrationDirectory = registrationInfos.RegistrationFolder; //Public Ds uninstall folder
                // The command strings start empty, and only the action branches below fill them.
                informations.UninstallString = "";
                informations.URLInfoAbout = product.ProductUrl;
                informations.URLUpdateInfo = "";
                informations.Version = product.ProductVersion;
            }


            // Flags are tested with a mask, so an action that combines UnInstall and Modify sets
            // both strings in one pass.
            if ((action & ProductUserAction.UnInstall) == ProductUserAction.UnInstall)
            {
                informations.UninstallString = registrationInfos.CmdLine_Delete;


                //Create management launcher cmdline config file if necessary
                if (!String.IsNullOrEmpty(cmdLine))
                {
                    uninstallLauncherPath = GetLauncherPath(registrationInfos, ProductUserAction.UnInstall);
                    uninstallCmdLinePath = Path.ChangeExtension(uninstallLauncherPath, ".cmdline");

                    // FileMode.Create truncates a file left by an earlier call, so the file holds
                    // only this cmdLine.
                    using (FileStream fs = new FileStream(uninstallCmdLinePath, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {

                            sw.Write(cmdLine);
                            sw.Flush();
                        }

                    }

                }




            }

            if ((action & ProductUserAction.ReInstall) == ProductUserAction.ReInstall)
            {

            }

            if ((action & ProductUserAction.Modify) == ProductUserAction.Modify)
            {
                // Works like the uninstall branch, with modify.exe and modify.cmdline. When both
                // flags are set, the same cmdLine text goes into both files.
                informations.ModifyString = registrationInfos.CmdLine_Modify;


                //Create management launcher cmdline config file if necessary
                if (!String.IsNullOrEmpty(cmdLine))
                {
                    modifyLauncherPath = GetLauncherPath(registrationInfos, ProductUserAction.Modify);
                    modifyCmdLinePath = Path.ChangeExtension(modifyLauncherPath, ".cmdline");

                    using (FileStream fs = new FileStream(modifyCmdLinePath, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {

                            sw.Write(cmdLine);
                            sw.Flush();
                        }

                    }

                }



            }



            // The entry is written back whether it was read or newly built, under the same admin
            // scope.
            NativeUtils.RegisterApplicationUninstall(admin, productGuid, informations);
        }

        /// <summary>
        /// Clears the command strings of the flagged actions. The entry is deleted only once both
        /// the uninstall and modify strings are empty; otherwise it is rewritten with the string
        /// that remains. If no entry exists, nothing happens after the registration check.
        /// </summary>
        public override void UnRegisterProductAction(Guid productGuid, ProductUserAction action)
        {
            bool admin;
            UninstallInformations informations;

            if (productGuid == Guid.Empty)
                throw new ArgumentNullException("productGuid");

            if (!IsProductRegistered(productGuid, out admin))
                throw new ProductNotInstalledException(productGuid.ToString());


            if (NativeUtils.IsRegisteredApplicationUninstall(admin, productGuid, out informations))
            {
                if ((action & ProductUserAction.UnInstall) == ProductUserAction.UnInstall)
                {
                    informations.UninstallString = "";
                }
                if ((action & ProductUserAction.ReInstall) == ProductUserAction.ReInstall)
                {
                }
                if ((action & ProductUserAction.Modify) == ProductUserAction.Modify)
                {
                    informations.ModifyString = "";
                }



                // Example: an entry holds both strings and action is Modify. ModifyString is
                // cleared but UninstallString remains, so the else branch rewrites the entry.
                if (String.IsNullOrEmpty(informations.UninstallString) && String.IsNullOrEmpty(informations.ModifyString))
                {

                    //Total deletion
                    NativeUtils.UnRegisterApplicationUninstall(admin, productGuid);

                }
                else
                {
                    NativeUtils.RegisterApplicationUninstall(admin, productGuid, informations);

                }

            }



        }


        #endregion


        #region Members

        /// <summary>
        /// Writes the launcher for one action. The embedded bootstrap executable is copied byte for
        /// byte, followed by an UninstallerBinaryHeader giving the action, product GUID, admin flag
        /// and runtime version. The method then makes sure the runtime manager client DLL sits in
        /// the same folder, and returns the path from GetLauncherPath.
        /// </summary>
        protected override string CreateManagementLauncher(RegisteredProductInformations registrationInfos, Product product, ProductUserAction productUserAction)
        {
            string launcherPath = GetLauncherPath(registrationInfos, productUserAction);

            using (Stream sm_launcher = Assembly.GetExecutingAssembly().GetManifestResourceStream("Tortabex.Deployment.OSAL.Windows.Uninstaller.Uninstaller.WindowsBootstrap.exe"))
            using (FileStream fs = new FileStream(launcherPath, FileMode.Create))
            {
                // The position is reset so the whole bootstrap is copied before the header.
                sm_launcher.Position = 0;
                System.MTBufferUtils.CopyStreamsUnsized(sm_launcher, fs);

                // The header is appended after the executable bytes, because the copy leaves fs
                // positioned at its end.
                UninstallerBinaryHeader binaryHeader = new UninstallerBinaryHeader();
                binaryHeader.ProductAction = ParseUninstallerAction(productUserAction);
                binaryHeader.ProductGuid             = registrationInfos.Guid;
                binaryHeader.IsAdministrator  = product.IsAdministratorPackage;
                binaryHeader.RuntimeVersion          = DeploymentRuntimeManager.CurrentRuntimeVersion;
                //Write binary headers
                binaryHeader.Write(fs);
                fs.Flush();

            }

            //Copy RuntimeManagementClient
            string directoryPath = Path.GetDirectoryName(launcherPath);
            string versionManagementPath = Path.Combine(directoryPath, @"Tortabex.Deployment.RuntimeManager.Client.dll");

            // The DLL is copied only if it is absent, so launchers for several actions in one
            // folder share one copy and an existing copy is never overwritten.
            if (!File.Exists(versionManagementPath))
            {
                using (Stream sm_runclient = Assembly.GetExecutingAssembly().GetManifestResourceStream("Tortabex.Deployment.OSAL.Windows.Uninstaller.Tortabex.Deployment.RuntimeManager.Client.dll"))
                using (FileStream fs = new FileStream(versionManagementPath, FileMode.Create))
                {
                    System.MTBufferUtils.CopyStreamsUnsized(sm_runclient, fs);
                    fs.Flush();
                }
            }




            return launcherPath;
        }

        /// <summary>
        /// Maps an action to a fixed file name in the runtime instance folder. Only the single
        /// values UnInstall, Modify or ReInstall are accepted; any other value, including combined
        /// flags, throws NotSupportedException.
        /// </summary>
        private string GetLauncherPath(RegisteredProductInformations registrationInfos, ProductUserAction productUserAction)
        { 
            string launcherPath = "";


            switch (productUserAction)
            {
                case ProductUserAction.UnInstall:
                    launcherPath = Path.Combine(registrationInfos.RuntimeInstanceFolder, @"unist.exe");
                    break;
                case ProductUserAction.Modify:
                    launcherPath = Path.Combine(registrationInfos.RuntimeInstanceFolder, @"modify.exe");
                    break;
                case ProductUserAction.ReInstall:
                    launcherPath = Path.Combine(registrationInfos.RuntimeInstanceFolder, @"reinstall.exe");
                    break;
                default:
                    throw new NotSupportedException (productUserAction.ToString ());
            }

            return launcherPath;
        }

        /// <summary>
        /// Converts the user action to the header's action value, accepting only the same single
        /// values as GetLauncherPath.
        /// </summary>
        private UnInstallerProductAction ParseUninstallerAction(ProductUserAction productUserAction)
        {
            switch (productUserAction)
            {
                case ProductUserAction.UnInstall:
                    return UnInstallerProductAction.Delete;
                case ProductUserAction.Modify:
                    return UnInstallerProductAction.Modify;
                case ProductUserAction.ReInstall:
                    return UnInstallerProductAction.ReInstall;
                default:
                    throw new NotSupportedException(productUserAction.ToString());
            }

        }
        /// <summary>
        /// Deletes the tree under baseRegisteredDirectory by writing a batch script that removes
        /// it, then starting that script hidden. Process.Start does not wait, so the deletion runs
        /// in another process after this method returns.
        /// </summary>
        protected override void DeleteRuntimeInstanceContent(string baseRegisteredDirectory)
        {
            List<string> files_paths = new List<string>();
            List<string> directories_paths = new List<string>();

            DirectoryInfo root_dir_info = new DirectoryInfo(baseRegisteredDirectory);

            // Breadth-first walk: each directory is recorded before any of its subdirectories, and
            // every file path is collected along the way.
            Queue<DirectoryInfo> directories = new Queue<DirectoryInfo>();
            directories.Enqueue(root_dir_info);

            while (directories.Count > 0)
            {
                DirectoryInfo directory_info = directories.Dequeue();

                directories_paths.Add(directory_info.FullName); //Ordre transparent important

                foreach (FileInfo file_info in directory_info.GetFiles())
                    files_paths.Add(file_info.FullName);

                foreach (DirectoryInfo directory_info_child in directory_info.GetDirectories())
                    directories.Enqueue(directory_info_child);
            }

            // Reversing the breadth-first order puts every subdirectory ahead of its parent. For
            // example, root, root\a, root\a\b becomes root\a\b, root\a, root, so each rmdir meets
            // a directory that is already empty.
            directories_paths.Reverse(); //Ordre de suppression

            string batpath = GetTempBatName();

            using(FileStream fs = new FileStream (batpath, FileMode.Create ))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                int idx_label = 1;


                sw.WriteLine(string.Format("REM Tortabex.Deployment {0} {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString()));
                sw.WriteLine();
                foreach (string file_path in files_paths)
                {
                    // Each file gets its own numbered label. If the file still exists after erase,
                    // the script jumps back to that label and erases it again.
                    sw.WriteLine(string.Format(":{0}", idx_label));
                    sw.WriteLine("erase \"{0}\"", EscapeBatchPath(file_path)) ;
                    sw.WriteLine("if exist \"{0}\" goto {1}", EscapeBatchPath(file_path), idx_label);
                    sw.WriteLine();
                    idx_label++;
                }
                foreach (string directory_path in directories_paths)
                {
                    // rmdir without /s removes only empty directories, which is why all files are
                    // erased first.
                    sw.WriteLine(string.Format("rmdir \"{0}\"", EscapeBatchPath(directory_path)));
                    sw.WriteLine();
                }

                sw.WriteLine("REM Self Delete");
                // The script's last step erases the script file itself.
                sw.WriteLine(string.Format("erase \"{0}\"", EscapeBatchPath(batpath)));
                sw.WriteLine();
                sw.WriteLine("REM End ...");

                sw.Flush();

            }


            ProcessStartInfo psi = new ProcessStartInfo();
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.FileName = batpath;


            Process.Start(psi);
        }
        /// <summary>
        /// Doubles each percent sign so cmd does not treat it as a variable reference; for example,
        /// C:\50%\a becomes C:\50%%\a. A null path is returned unchanged.
        /// </summary>
        private static string EscapeBatchPath(string path)
        {
            if (path == null)
                return path;

            return path.Replace("%", "%%");
        }
        /// <summary>
        /// Returns the first DS_Unist&lt;n&gt;.bat name not yet present in the temporary directory,
        /// trying n = 0, 1, 2 and so on, and creates that directory if needed. The caller creates
        /// the file itself.
        /// </summary>
        private static string GetTempBatName()
        {
            string tmp_dir = TemporaryStream.TempDirectoryName;

            if (!Directory.Exists(tmp_dir))
                Directory.CreateDirectory(tmp_dir);

            int idx = 0;
            string batPath = "";
            do
            {
                batPath = string.Format("{0}\\DS_Unist{1}.bat", tmp_dir, idx.ToString());
                idx++;
            } while (File.Exists(batPath));


            return batPath;
        }

        #endregion


    }
}
