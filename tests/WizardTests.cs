/*
 * Tests that drive setup end to end. WizardRun starts the setup entry point with command-line
 * arguments on a background STA thread. It then polls the open forms and the wizard's current
 * page, and acts on named controls through Invoke on the thread that owns them. WizardTests builds
 * and saves a package with two features, then walks the install, modify, repair, remove, language
 * and silent paths. Afterwards it checks the target folder's files and the product's registration.
 * Each action first waits for the page it expects, so a test's calls must follow the order in
 * which the wizard shows its pages.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.UI;
using Tortabex.Deployment.WizardWorkflows.Utils;
using UI.WinForms.Dialogs;
using UI.WinForms.Pages;
using Xunit;

namespace Tortabex.Tests
{
    /// <summary>
    /// Setup's entry point (StartProgram.SetupMain) on its own thread, driven through the real
    /// wizard window and pages as a user would click them.
    /// </summary>
    class WizardRun
    {
        /// <summary>
        /// RunToEnd and Ended join this thread, and treat a join within 60 seconds as proof that
        /// SetupMain returned.
        /// </summary>
        readonly Thread thread;
        /// <summary>
        /// This field initializer runs before the constructor starts the thread, so the snapshot
        /// holds only windows that were already open. Form&lt;TForm&gt; skips them, so a window
        /// left over from an earlier run is never taken for one of this run's.
        /// </summary>
        readonly Form[] before = OpenForms();

        public WizardRun(params string[] args)
        {
            // As a background thread it cannot keep the test process alive if the wizard never
            // returns.
            thread = new Thread(() => StartProgram.SetupMain(args)) { IsBackground = true };
            // Windows Forms expects its UI threads to be single-threaded apartments, and the
            // apartment can only be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// The open forms; the UI threads change the list while it is read, which is then read again.
        /// </summary>
        static Form[] OpenForms()
        {
            // There is no retry limit: the first enumeration that completes without the collection
            // changing is returned.
            while (true)
                try { return Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { }
        }

        static T WaitFor<T>(Func<T> found) where T : class
        {
            // Polls every 50 ms for up to 1200 tries, about 60 seconds, and returns the first
            // non-null result.
            for (var i = 0; i < 1200; i++, Thread.Sleep(50))
            {
                var result = found();
                if (result != null)
                    return result;
            }
            // The message names the awaited type, then every open form's type, title and control
            // texts, so a failure shows where the wizard stopped.
            throw new TimeoutException(typeof(T).Name + string.Join(", ", OpenForms().Select(f => f.GetType().Name + ": " + f.Text + " " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)))));
        }

        static T OnUIThread<T>(Form form, Func<T> action)
        {
            // Invoke runs the delegate on the thread that owns the form's handle and blocks until
            // it returns; its object result is cast back.
            return (T)form.Invoke(action);
        }

        public TForm Form<TForm>() where TForm : Form
        {
            // A handle is required because OnUIThread invokes through it; the first visible form
            // of the type that was not open before is taken.
            return WaitFor(() => OpenForms().OfType<TForm>().FirstOrDefault(f => f.IsHandleCreated && f.Visible && !before.Contains(f)));
        }

        /// <summary>
        /// Waits until the wizard shows a page of this type.
        /// </summary>
        public TPage Page<TPage>() where TPage : Page_Base
        {
            var wizard = Form<WizardForm>();
            // CurrentPage is read on the wizard's thread; "as" yields null while another page is
            // shown, so polling continues until the wanted page appears.
            return WaitFor(() => OnUIThread(wizard, () => wizard.CurrentPage as TPage));
        }

        public void Do(Control control, string name, Action<Control> action)
        {
            var form = control.FindForm();
            // The search covers all descendants. Single throws if the name is missing or appears
            // twice. The dummy 0 is needed because OnUIThread takes a Func.
            OnUIThread(form, () => { action(control.Controls.Find(name, true).Single()); return 0; });
        }

        public void Click(Control control, string name)
        {
            // PerformClick raises the button's Click as a user's click would; the cast fails for
            // any control that is not a Button.
            Do(control, name, c => ((Button)c).PerformClick());
        }

        /// <summary>
        /// Next on the page shown once it is of this type.
        /// </summary>
        public void Next<TPage>() where TPage : Page_Base
        {
            // btnNext belongs to the form that holds the page, the wizard window, so it is looked
            // up there rather than on the page.
            Click(Page<TPage>().FindForm(), "btnNext");
        }

        /// <summary>
        /// The Ready page's Next, the progress, then Finish on the end page, which must be the
        /// success page; the program then ends.
        /// </summary>
        public void RunToEnd()
        {
            Next<Page_Ready>();
            var wizard = Form<WizardForm>();
            // The progress page is passed once the current page's step target is the workflow's
            // final step.
            var end = WaitFor(() => OnUIThread(wizard, () => wizard.CurrentPage.Item.StepTarget is Tortabex.Workflows.WorkflowStepFinal<Tortabex.Deployment.WizardWorkflows.Wizard.WizardWorkflowItem> ? wizard.CurrentPage : null));
            // Cancelled or failed runs also end on a final step, so the page id is checked to tell
            // success apart.
            Assert.EndsWith("_Success", end.Item.PageId);
            // On the end page btnNext acts as Finish, and clicking it should let SetupMain return.
            Click(wizard, "btnNext");
            Assert.True(thread.Join(60000));
        }

        /// <summary>
        /// Used for silent runs, where there is no window to drive; it is true only if the program
        /// returned within 60 seconds.
        /// </summary>
        public bool Ended { get { return thread.Join(60000); } }
    }

    public class WizardTests
    {
        /// <summary>
        /// A package with a licence and a "Custom" tree of two features, one component each.
        /// </summary>
        static TestPackage NewPackage(out Guid first, out Guid second)
        {
            // The base package is at version 1.0; the install test later reads "version 1.0" from
            // its readme.txt.
            var package = InstallTests.NewPackage(new Version(1, 0));
            package.Product.Resources[DeploymentCultureInfo.InvariantCulture].SetValue("licence", "The licence text");
            var custom = package.Product.Features.Root.Child("Custom");
            var full = package.Product.Features.Root.Child("full");
            var one = package.AddComponent(custom.Child("one"));
            var two = package.AddComponent(custom.Child("two"));
            // "full" lists both new components, while "Custom" lists the base package's own
            // component.
            full.IncludedComponents.Add(one.ComponentGuid);
            full.IncludedComponents.Add(two.ComponentGuid);
            custom.IncludedComponents.Add(package.Component.ComponentGuid);
            package.AddFile(one.Directories.Root, "one.txt", "one");
            package.AddFile(two.Directories.Root, "two.txt", "two");
            first = one.ComponentGuid;
            second = two.ComponentGuid;
            return package;
        }

        static string[] Args(TestPackage package, params string[] more)
        {
            // For example, Args(p, "-silent", "true") gives four arguments: the package path, its
            // folder as base directory, "-silent" and "true".
            return new[] { "-package=" + package.Path, "-basedir=" + Path.GetDirectoryName(package.Path) }.Concat(more).ToArray();
        }

        [Fact]
        public void ACommandLineValueAfterItsNameKeepsItsDriveColon()
        {
            // The name and its value arrive as separate arguments, so the drive colon stays inside
            // the value. A switch with no value that follows reads "true".
            var cmd = new CommandLineParser(new[] { "-basedir", @"C:\Program Files\Setup", "-silent" });
            Assert.Equal(@"C:\Program Files\Setup", cmd["basedir"]);
            Assert.Equal("true", cmd["silent"]);
        }

        [Fact]
        public void TheInstallWizardInstallsTheFeaturesChosenInTheTargetFolderChosen()
        {
            Guid one, two;
            var package = NewPackage(out one, out two);
            package.Save();
            var target = Path.Combine(Sandbox.NewFolder(), "chosen");

            var run = new WizardRun(Args(package));
            run.Next<Page_Welcome>();
            var licence = run.Page<Page_Licence>();
            run.Next<Page_Licence>();
            // Next without accepting the licence is refused: the same page instance stays shown.
            Assert.Same(licence, run.Page<Page_Licence>());
            run.Do(licence, "acceptLicenceBox", c => ((CheckBox)c).Checked = true);
            run.Next<Page_Licence>();
            // The Custom mode leads to the feature selection page, where "two" is cleared.
            run.Click(run.Page<Page_SelectWizardMode>(), "modeCustom");
            // Only the tree's top-level nodes are searched, so "one" and "two" must appear at the
            // root of the tree.
            run.Do(run.Page<Page_SelectFeatures>(), "featuresTree", c => ((TreeView)c).Nodes.Cast<TreeNode>().Single(n => n.Text == "two").Checked = false);
            run.Next<Page_SelectFeatures>();
            run.Do(run.Page<Page_SelectTargetPath>(), "targetPathBox", c => c.Text = target);
            run.Next<Page_SelectTargetPath>();
            run.RunToEnd();

            // readme.txt comes from the base component, which is installed together with the
            // features chosen.
            Assert.Equal("version 1.0", File.ReadAllText(Path.Combine(target, "readme.txt")));
            Assert.True(File.Exists(Path.Combine(target, "one.txt")));
            // Only "one" was left checked, so "two.txt" must be absent.
            Assert.False(File.Exists(Path.Combine(target, "two.txt")));
        }

        static TreeNode Feature(Page_SelectFeatures page, string id)
        {
            // Only top-level nodes are searched, and Single throws if the id is missing. Callers
            // invoke this inside Do, so it runs on the UI thread.
            return ((TreeView)page.Controls.Find("featuresTree", true).Single()).Nodes.Cast<TreeNode>().Single(n => n.Text == id);
        }

        /// <summary>
        /// The maintenance wizard of the installed product (same version as the package).
        /// </summary>
        static WizardRun Maintenance(TestPackage package, string mode)
        {
            // The product is already installed at this version, so after Welcome the maintenance
            // mode page shows. mode is the name of the button to click there.
            var run = new WizardRun(Args(package));
            run.Next<Page_Welcome>();
            run.Click(run.Page<Page_UnInstallMode>(), mode);
            return run;
        }

        [Fact]
        public void ModifyRemovesAndAddsFeaturesAndShowsWhatIsInstalled()
        {
            Guid one, two;
            var package = NewPackage(out one, out two);
            Assert.True(InstallTests.Install(package.Save()));

            var run = Maintenance(package, "modeModify");
            var features = run.Page<Page_SelectFeatures>();
            // The action ignores its control and finds the node itself; it still runs on the UI
            // thread because Do invokes it.
            run.Do(features, "featuresTree", c => Feature(features, "two").Checked = false);
            run.Next<Page_SelectFeatures>();
            run.RunToEnd();
            Assert.False(File.Exists(Path.Combine(package.TargetPath, "two.txt")));
            Assert.True(File.Exists(Path.Combine(package.TargetPath, "one.txt")));

            // A second maintenance run checks that the tree starts from what is installed: "one"
            // checked and "two" cleared by the first modify.
            run = Maintenance(package, "modeModify");
            features = run.Page<Page_SelectFeatures>();
            run.Do(features, "featuresTree", c =>
            {
                Assert.True(Feature(features, "one").Checked);
                Assert.False(Feature(features, "two").Checked);
                Feature(features, "two").Checked = true;
            });
            run.Next<Page_SelectFeatures>();
            run.RunToEnd();
            Assert.Equal("two", File.ReadAllText(Path.Combine(package.TargetPath, "two.txt")));
        }

        [Fact]
        public void RepairRestoresAMissingFile()
        {
            Guid one, two;
            var package = NewPackage(out one, out two);
            Assert.True(InstallTests.Install(package.Save()));
            // The file is removed behind setup's back, and repair must bring it back with its
            // content.
            File.Delete(Path.Combine(package.TargetPath, "one.txt"));

            Maintenance(package, "modeReInstall").RunToEnd();

            Assert.Equal("one", File.ReadAllText(Path.Combine(package.TargetPath, "one.txt")));
        }

        [Fact]
        public void RemoveUninstallsTheProduct()
        {
            Guid one, two;
            var package = NewPackage(out one, out two);
            Assert.True(InstallTests.Install(package.Save()));

            Maintenance(package, "modeUninstall").RunToEnd();

            Assert.False(Directory.Exists(package.TargetPath));
            // Besides the folder, the product's registration must be gone.
            Assert.False(OSALProvider.PlatformProvider.RegistrationProvider.IsProductRegistered(package.ProductGuid));
        }

        [Fact]
        public void TheLanguageChosenInTheDialogIsTheWizardsAndTheInstalledOne()
        {
            Guid one, two;
            var package = NewPackage(out one, out two);
            // Each culture's texts end in its own code, so any shown string reveals which culture
            // the wizard uses.
            foreach (var culture in new[] { "en", "fr" })
            {
                package.Product.Resources[new DeploymentCultureInfo(culture)].SetValue("Welcome_Install", "Welcome " + culture);
                package.Product.Resources[new DeploymentCultureInfo(culture)].SetValue("Wizard_Next", "Next " + culture);
            }
            package.Save();

            var run = new WizardRun(Args(package));
            // The language dialog shows before the wizard window, so it is awaited first.
            var dialog = run.Form<SelectLangForm>();
            // The machine's language (tests/test.runsettings) is neither of the package's: the
            // first culture is selected, and the buttons read in it.
            run.Do(dialog, "nextButton", c => Assert.Equal("Next en", c.Text));
            // The combo box lists native language names, so French is found by its NativeName.
            run.Do(dialog, "langSelector", c => ((ComboBox)c).SelectedIndex = ((ComboBox)c).Items.IndexOf(new System.Globalization.CultureInfo("fr").NativeName));
            run.Click(dialog, "nextButton");
            // The French title proves the choice reached the wizard.
            run.Do(run.Page<Page_Welcome>(), "lbTitle", c => Assert.Equal("Welcome fr", c.Text));
            run.Next<Page_Welcome>();
            run.Do(run.Page<Page_Licence>(), "acceptLicenceBox", c => ((CheckBox)c).Checked = true);
            run.Next<Page_Licence>();
            // Typical skips the feature and target pages; two.txt being installed shows Typical
            // installs both features.
            run.Click(run.Page<Page_SelectWizardMode>(), "modeTypical");
            run.RunToEnd();

            Assert.True(File.Exists(Path.Combine(package.TargetPath, "two.txt")));
            Assert.Equal("fr", OSALProvider.PlatformProvider.RegistrationProvider.GetRegisteredInfos(package.ProductGuid).InstalledCulture);
        }

        [Fact]
        public void SilentInstallsThenUninstallsWithoutAWindow()
        {
            Guid one, two;
            var package = NewPackage(out one, out two);
            package.Save();

            // The same arguments are passed twice. The first silent run installs the package, and
            // the second, run against the installed product, removes it.
            Assert.True(new WizardRun(Args(package, "-silent", "true")).Ended);
            Assert.True(File.Exists(Path.Combine(package.TargetPath, "one.txt")));

            Assert.True(new WizardRun(Args(package, "-silent", "true")).Ended);
            Assert.False(Directory.Exists(package.TargetPath));
        }
    }
}
