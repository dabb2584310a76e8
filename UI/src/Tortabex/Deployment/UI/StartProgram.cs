/*
 * Starts the setup program by reading the command-line switches. It then runs one of two paths:
 * the install wizard for a package file, or, in uninstall mode, a runtime load followed by the
 * uninstall wizard for a product GUID. Unless the run is silent, both paths show a loading screen
 * on its own STA thread and close it once the setup manager is ready. Both paths call UnInitialize
 * whatever the outcome, and relaunch the program elevated when administrator rights are required.
 * Other errors travel back to SetupMain, which shows them in a message box.
 */
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.RuntimeManager.Client;
using Tortabex.Deployment.WizardWorkflows.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Tortabex.Deployment.UI
{
    using global::UI.WinForms;
    using global::UI.WinForms.Dialogs;

    public static class StartProgram
    {
        #region Public

        /// <summary>
        /// The package parameter, "product.spkg" unless the caller passes another, is handed to the
        /// package switch lookup as its second argument; both install and uninstall start here.
        /// </summary>
        public static void SetupMain(string[] args, string package = "product.spkg")
        {
            try
            {
                // Parse CommandLine
                var cmd = new CommandLineParser(args);

                // Read Arguments
                string pkgarg = cmd["package", package];
                // Only the text "true", in any letter case, turns silent on; "1", "yes" or a
                // missing switch (string.Equals with null gives false) leave it off, and the same
                // holds for unist and unist_admin.
                bool silent = string.Equals(cmd["silent"], "true", StringComparison.OrdinalIgnoreCase);
                // The second lookup argument is the folder of the entry executable. In install
                // mode a relative package name is combined with this folder, so "product.spkg"
                // becomes baseDirectory\product.spkg. In uninstall mode the package value is not
                // used.
                string baseDirectory = cmd["basedir", Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)];

                // UnInstall Mode
                bool unist = string.Equals(cmd["unist"], "true", StringComparison.OrdinalIgnoreCase);
                // unist_guid and unist_runtime are not checked here; they are only converted
                // later, to a Guid and a Version, on the uninstall path.
                string unistGuid = cmd["unist_guid"];
                bool uninstallAdmin = string.Equals(cmd["unist_admin"], "true", StringComparison.OrdinalIgnoreCase);
                string uninstallRuntimeVersion = cmd["unist_runtime"];

                // Init
                if (!unist && !Path.IsPathRooted(pkgarg))
                    pkgarg = Path.Combine(baseDirectory, pkgarg); // Path Normalize

                // Go
                Application.EnableVisualStyles();
                // Must run before any window is created, including the loading screen shown by the
                // launch methods, or WinForms throws InvalidOperationException.
                Application.SetCompatibleTextRenderingDefault(false);

                if (unist)
                {
                    // Uninstall mode ignores the package argument and works from the product GUID
                    // alone.
                    WrapUninstallerLauncher(args, baseDirectory, unistGuid, uninstallAdmin, uninstallRuntimeVersion, silent);
                }
                else
                    Launch_Installer(args, pkgarg, baseDirectory, silent);
            }
            catch (Exception er)
            {
                // Every exception that escapes either launch path ends here, including bad GUID or
                // version text and rethrown setup failures; the full exception text, stack
                // included, is shown and the program then returns normally.
                MessageBox.Show(string.Format("Runtime Error\n{0}", er));
            }
        }

        #endregion

        #region SetupMain Method

        private static void WrapUninstallerLauncher(string[] args, string baseDirectory, string unistGuid, bool uninstallAdmin, string uninstallRuntimeVersion, bool silent)
        {
            // new Version throws when unist_runtime is missing or malformed, so a bad version
            // stops the run before the runtime is loaded and before any window opens.
            RuntimeClient.LoadRuntime(uninstallAdmin, new Version(uninstallRuntimeVersion));
            Launch_UnInstaller(args, unistGuid, baseDirectory, silent);
        }

        /// <summary>
        /// Silent runs show no window: no loading screen, and NullUIProvider instead of the wizard.
        /// </summary>
        private static void Launch_UnInstaller(string[] args, string unistGuid, string baseDirectory, bool silent)
        {
            // An empty or absent GUID stops here, and text that is not a GUID makes the Guid
            // constructor throw FormatException; both happen before the loading screen exists, so
            // there is nothing to close.
            if (string.IsNullOrEmpty(unistGuid))
                throw new ArgumentNullException("Uninstaller:ProductGuid");

            var productGuid = new Guid(unistGuid);

            // Load Start Form
            var frmLoading = silent ? null : StartLoadingForm();

            try
            {
                IWizardUIProvider ui = silent ? (IWizardUIProvider)new NullUIProvider() : new WinFormsSetupUI();
                var setup = new SetupManager(productGuid, ui, false);
                try
                {
                    // The loading screen is closed before UIRun starts, so it is not left open
                    // above the wizard.
                    CloseLoadingForm(frmLoading);

                    setup.UIRun();
                }
                finally
                {
                    // Runs whether UIRun returns or throws and before the outer catch blocks
                    // react, so an elevated restart is only started after this instance is
                    // un-initialized; if the SetupManager constructor throws, there is nothing to
                    // un-initialize.
                    setup.UnInitialize();
                }
            }
            catch (Common.Exceptions.AdministratorRightsRequiredForPackageException)
            {
                // The form may already have been closed before UIRun; if closing it again throws
                // inside Invoke, CloseLoadingForm catches and traces that.
                CloseLoadingForm(frmLoading);

                // The elevated copy gets the same args, so it parses the same switches and repeats
                // the same mode.
                AdminRestart(args);
            }
            catch (Exception)
            {
                // Any other failure, such as a product that cannot be loaded, is shown by SetupMain:
                // the loading screen is closed first so it does not stay over the message.
                CloseLoadingForm(frmLoading);
                throw;
            }
        }

        private static void Launch_Installer(string[] args, string packageName, string baseDirectory, bool silent)
        {
            // A missing package is reported here and the method returns without throwing, so
            // SetupMain shows no second message.
            if (!File.Exists(packageName))
            {
                MessageBox.Show(string.Format("Runtime Error : Package Not Found {0}", packageName));
                return;
            }

            // Load Start Form
            var frmLoading = silent ? null : StartLoadingForm();

            try
            {
                IWizardUIProvider ui = silent ? (IWizardUIProvider)new NullUIProvider() : new WinFormsSetupUI();
                var setup = new SetupManager(packageName, baseDirectory, ui, true);
                try
                {
                    try
                    {
                        // Initialize runs while the loading screen is still up; the screen is
                        // closed only after it returns, and if it throws, the catch blocks below
                        // close it.
                        setup.Initialize();
                        CloseLoadingForm(frmLoading);

                        // The language choice is offered only for a new install or an upgrade,
                        // where the installed version is lower than the source. If the choice is
                        // cancelled, the wizard does not run. A silent run keeps the invariant culture.
                        if (!silent && (setup.MainProduct.InstalledProduct == null ||
                            setup.MainProduct.InstalledProduct.ProductVersion < setup.MainProduct.SourceProduct.ProductVersion))
                        {
                            // The cast holds because this branch runs only when the run is not
                            // silent, where ui was created as a WinFormsSetupUI.
                            if (SelectLangForm.SelectLang((WinFormsSetupUI)ui))
                                setup.UIRun();
                        }
                        else
                        {
                            setup.UIRun();
                        }
                    }
                    catch (Common.Exceptions.SuperiorVersionOfInstalledProductException)
                    {
                        // Caught inside the try of the finally block, so UnInitialize still runs
                        // after the message and this exception never reaches SetupMain.
                        CloseLoadingForm(frmLoading);
                        MessageBox.Show(setup.GetString("SuperiorVersionAlreadyInstalled", setup.MainProductName), setup.GetString("Common_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    setup.UnInitialize();
                }
            }
            catch (Common.Exceptions.AdministratorRightsRequiredForPackageException)
            {
                CloseLoadingForm(frmLoading);

                AdminRestart(args);
            }
            catch (Exception)
            {
                // A corrupt package or any other failure is shown by SetupMain, once the loading
                // screen is closed.
                CloseLoadingForm(frmLoading);
                throw;
            }
        }

        private static void CloseLoadingForm(LoadingForm frmLoading)
        {
            // A null form means a silent run, with no screen to close.
            if (frmLoading != null)
                try
                {
                    // The form belongs to the loading thread, so Close is marshalled there through
                    // Invoke; closing ends its ShowDialog call and lets that thread finish.
                    frmLoading.Invoke(new MethodInvoker(delegate { frmLoading.Close(); }));
                }
                catch (Exception er)
                {
                    // A failure while closing the screen is only traced, so it never replaces the
                    // setup error being handled.
                    Trace.WriteLine(er);
                }
        }

        private static void AdminRestart(string[] args)
        {
            // Elevation is tried only on Vista or later; when it is not tried or the start call
            // returns false, the message below is shown instead.
            if (WindowsTools.IsRunningVistaOrLater)
            {
                if (WindowsTools.StartVistaElevatedProgram(Assembly.GetEntryAssembly().Location, args, Environment.CurrentDirectory, true))
                {
                    // The elevated copy carries on with the setup, so this instance just returns
                    // and the program ends.
                    return;
                }
            }

            // Administrator Right are Required for InstallPackage
            MessageBox.Show("L'installation nécessite de disposer des droits d'administrateur.", "Accès non autorisé", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region GDI

        private static LoadingForm StartLoadingForm()
        {
            // shown and frmLoading are captured by the thread delegate and shared by both threads.
            var shown = false;
            LoadingForm frmLoading = null;
            // The form gets its own thread and its own modal message loop, so it keeps painting
            // while the main thread is blocked in setup calls.
            var thread = new System.Threading.Thread(delegate()
            {
                frmLoading = new LoadingForm();

                shown = true;
                frmLoading.ShowDialog();
            });
            thread.Name = "Loading Thread";
            // A background thread cannot keep the process alive if the form is never closed.
            thread.IsBackground = true;
            // WinForms windows need a single-threaded apartment, and it must be set before Start.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();

            // shown becomes true just before ShowDialog; the wait goes on until ShowDialog has
            // created the window handle, which Invoke needs.
            while (!shown || !frmLoading.IsHandleCreated)
            {
                // The caller is held here, checking every 10 ms, so the form returned always has a
                // handle.
                System.Threading.Thread.Sleep(10);
            }
            return frmLoading;
        }
        #endregion
    }
}
