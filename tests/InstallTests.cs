/*
 * Drives real installs and removals through SetupManager with a NullUIProvider. It then checks the
 * files under the target path, the product registration, the runtime instance folder and the
 * current user's Windows Uninstall key. Install builds a manager from a saved package path, while
 * removal and repair build one from the product GUID, and Run always calls UnInitialize after
 * UIRun. Further tests cover upgrades, external medias, rollback, runtime version choice,
 * conditions and actions loaded from an assembly pack (PackageAuthorActions is that pack's code),
 * and the installed launcher driven through xdotool. Parallel runs are turned off, so the shared
 * registration store, runtime folder and desktop are never used by two tests at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.ExternalActions;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Installers.Medias.Providers.ExternalArchive;
using Tortabex.Deployment.Installers.Medias.Providers.ExternalRaw;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package.Installers.Medias.Providers;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Medias;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.RuntimeManager;
using Tortabex.Deployment.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tortabex.Tests
{
    /// <summary>
    /// Install and uninstall through SetupManager without a wizard, on this machine.
    /// </summary>
    public class InstallTests
    {
        internal static bool Install(string packagePath)
        {
            // The second argument is the folder holding the package; the external media test
            // writes its archive and raw folder there.
            return Run(new SetupManager(packagePath, Path.GetDirectoryName(packagePath), new NullUIProvider()));
        }

        internal static bool Run(SetupManager setup)
        {
            // Returns UIRun's result, which is false for an install that fails, as in the rollback
            // test. Exceptions such as the superior-version one pass through to the caller, but
            // only after the finally block has run UnInitialize.
            try { return setup.UIRun(); }
            finally { setup.UnInitialize(); }
        }

        internal static RegistryKey UninstallEntry(Guid productGuid)
        {
            // The subkey name is the product GUID in braces (format "B"). OpenSubKey gives null
            // when the key is absent, which the tests assert after removal, and callers dispose
            // the key they get.
            return Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productGuid.ToString("B"));
        }

        internal static TestPackage NewPackage(Version version, Guid? productGuid = null)
        {
            // Each package gets a fresh sandbox folder and, unless a GUID is passed, a new product
            // GUID, so tests never share a product. readme.txt holds "version " plus the version,
            // e.g. "version 1.0" for new Version(1, 0), which later checks read back to tell which
            // version is installed.
            var package = new TestPackage(Sandbox.NewFolder(), productGuid ?? Guid.NewGuid(), version);
            package.AddFile(package.Component.Directories.Root, "readme.txt", "version " + version);
            return package;
        }

        [Fact]
        public void InstallWritesTheFilesAndRegistersTheProductThenUninstallRemovesThem()
        {
            var package = NewPackage(new Version(1, 0));
            package.AddFile(package.Component.Directories.Root.Child("bin"), "app.txt", "app");
            package.Component.Directories.Root.Child("bin").TargetPath = "{TargetPath}/bin";
            // The {TargetPath} template set on bin just above makes that directory resolve under
            // the product's target path, which the app.txt check relies on.
            Assert.True(Install(package.Save()));

            Assert.Equal("version 1.0", File.ReadAllText(Path.Combine(package.TargetPath, "readme.txt")));
            Assert.Equal("app", File.ReadAllText(Path.Combine(package.TargetPath, "bin", "app.txt")));
            var registration = OSALProvider.PlatformProvider.RegistrationProvider;
            Assert.True(registration.IsProductRegistered(package.ProductGuid));
            var infos = registration.GetRegisteredInfos(package.ProductGuid);
            // The registered product keeps a copy of the package as Product.spkg in its runtime
            // instance folder, and CmdLine_Delete names an existing file, the launcher that later
            // tests start with mono.
            Assert.True(File.Exists(Path.Combine(infos.RuntimeInstanceFolder, "Product.spkg")));
            Assert.True(File.Exists(infos.CmdLine_Delete));
            // An install also leaves the current runtime version installed in the runtime manager.
            Assert.True(DeploymentRuntimeManager.GetManager(false).IsInstalled(DeploymentRuntimeManager.CurrentRuntimeVersion));
            // The Uninstall entry's UninstallString must equal the registered delete command line.
            using (var entry = UninstallEntry(package.ProductGuid))
                Assert.Equal(infos.CmdLine_Delete, entry.GetValue("UninstallString"));

            // A manager built from the product GUID removes the installed product. infos was read
            // before removal, so its instance folder can still be checked to be gone, along with
            // the target folder, the registration and the Uninstall key.
            Assert.True(Run(new SetupManager(package.ProductGuid, new NullUIProvider())));

            Assert.False(Directory.Exists(package.TargetPath));
            Assert.False(registration.IsProductRegistered(package.ProductGuid));
            Assert.False(Directory.Exists(infos.RuntimeInstanceFolder));
            Assert.Null(UninstallEntry(package.ProductGuid));
        }

        [Fact]
        public void AnOlderInstalledVersionIsReplacedAndANewerOneIsKept()
        {
            var productGuid = Guid.NewGuid();
            var first = NewPackage(new Version(1, 0), productGuid);
            first.AddFile(first.Component.Directories.Root, "old.txt", "only in 1.0");
            Assert.True(Install(first.Save()));

            var second = NewPackage(new Version(2, 0), productGuid);
            // Version 2.0 under the same GUID replaces 1.0, and old.txt, which only 1.0 had, must
            // no longer be in the target folder.
            Assert.True(Install(second.Save()));

            Assert.Equal("version 2.0", File.ReadAllText(Path.Combine(second.TargetPath, "readme.txt")));
            Assert.False(File.Exists(Path.Combine(second.TargetPath, "old.txt")));
            Assert.Equal(new Version(2, 0), OSALProvider.PlatformProvider.RegistrationProvider.GetRegisteredInfos(productGuid).Version);

            // first was already saved, so its Path is reused as is. Installing 1.0 over 2.0 throws
            // out of Install, and 2.0's readme must stay untouched.
            Assert.Throws<SuperiorVersionOfInstalledProductException>(() => Install(first.Path));
            Assert.Equal("version 2.0", File.ReadAllText(Path.Combine(second.TargetPath, "readme.txt")));
        }

        static void Write(IMedia media, string elementId, string content)
        {
            // The true argument of the indexer creates the element. The blob is closed by the
            // using block before Flush, and UnLoad follows, so the media's files on disk are
            // complete before the package is installed.
            using (var blob = media[elementId, true].OpenBlob(true))
            {
                var bytes = Encoding.UTF8.GetBytes(content);
                blob.Write(bytes, 0, bytes.Length);
            }
            media.Flush();
            media.UnLoad();
        }

        [Fact]
        public void FilesOfExternalMediasBesideThePackageAreInstalled()
        {
            var package = NewPackage(new Version(1, 0));
            var folder = Path.GetDirectoryName(package.Path);
            // Indexing Medias with a new GUID creates a media entry in the product. The archive
            // property names media.arc, and the archive file itself is written in the package's
            // folder under the same MediaId.
            var archive = package.Product.Medias[Guid.NewGuid()];
            archive.MediaType = MediaType.ExternalArchive;
            archive.PropertiesKey["archive"].setValue("media.arc");
            Write(new ExternalArchiveMedia(Path.Combine(folder, "media.arc"), false, archive.MediaId), "a", "from the archive");
            var raw = package.Product.Medias[Guid.NewGuid()];
            raw.MediaType = MediaType.ExternalRaw;
            // The raw media names the folder raw beside the package in the same way.
            raw.PropertiesKey["archive_dir"].setValue("raw");
            Write(new ExternalRawMedia(Path.Combine(folder, "raw"), false, raw.MediaId), "b", "from the raw folder");
            foreach (var media in new[] { archive, raw })
            {
                // Each pass adds a file named after the media type, e.g. ExternalArchive.txt,
                // whose data points at element a of the archive or element b of the raw folder.
                var file = package.Component.Directories.Root.Files[media.MediaType + ".txt"];
                file.Data.MediaId = media.MediaId;
                file.Data.ElementId = media == archive ? "a" : "b";
            }
            // Writing through ExternalRawMedia must have left Index.dat in the raw folder before
            // the install reads it.
            Assert.True(File.Exists(Path.Combine(folder, "raw", "Index.dat")));

            Assert.True(Install(package.Save()));

            Assert.Equal("from the archive", File.ReadAllText(Path.Combine(package.TargetPath, "ExternalArchive.txt")));
            Assert.Equal("from the raw folder", File.ReadAllText(Path.Combine(package.TargetPath, "ExternalRaw.txt")));
        }

        [Fact]
        public void AnInstallThatFailsPartWayIsRolledBack()
        {
            var package = NewPackage(new Version(1, 0));
            var broken = package.Component.Directories.Root.Child("data").Files["broken.txt"];
            package.Component.Directories.Root.Child("data").TargetPath = "{TargetPath}/data";
            // broken.txt points at the package's own media, but at an element id that was never
            // written.
            broken.Data.MediaId = package.Media.MediaId;
            broken.Data.ElementId = "not in the media";

            // Install returns false rather than throwing. Afterwards the target folder, the
            // registration and the Uninstall key must all be absent, even though readme.txt was in
            // the package.
            Assert.False(Install(package.Save()));

            Assert.False(Directory.Exists(package.TargetPath));
            Assert.False(OSALProvider.PlatformProvider.RegistrationProvider.IsProductRegistered(package.ProductGuid));
            Assert.Null(UninstallEntry(package.ProductGuid));
        }

        /// <summary>
        /// An assembly pack of the package whose main assembly is the given one.
        /// </summary>
        static void AddPack(TestPackage package, string id, System.Reflection.Assembly assembly)
        {
            // The pack holds one item, the assembly file under its own file name, flagged ClrLoad
            // and set as the pack's main assembly. Its bytes are added as a package element, so
            // the pack travels inside the saved package.
            var name = Path.GetFileName(assembly.Location);
            var pack = package.Product.ExternalAssemblies[id];
            pack.MainAssemblyName = name;
            var item = pack[name];
            item.LocalRelativePath = name;
            item.ClrLoad = true;
            package.AddElement(item.Data, File.ReadAllBytes(assembly.Location));
        }

        [Fact]
        public void WithoutAPreferredVersionTheHighestInstalledRuntimeIsLoaded()
        {
            var folder = Sandbox.NewFolder();
            File.WriteAllText(Path.Combine(folder, "runtime.dll"), "not an assembly");
            var manager = DeploymentRuntimeManager.GetManager(false);
            var versions = Enumerable.Range(1, 5).Select(i => new Version(9, 0, 0, i)).ToList();
            try
            {
                // Each version's library fails to load and names the folder of the version picked.
                foreach (var version in versions)
                {
                    manager.InstallAsVersion(new DirectoryInfo(folder).GetFiles(), version);
                    Assert.Contains(version + "_", Assert.Throws<BadImageFormatException>(() => manager.Load()).FileName);
                }
            }
            finally
            {
                // Only the versions actually installed are deleted, so a failure partway through
                // still cleans up without touching absent versions.
                versions.Where(manager.IsInstalled).ToList().ForEach(manager.Delete);
            }
        }

        [Fact]
        public void TheConditionsAndCustomActionsOfAnAssemblyPackInThePackageRun()
        {
            var package = NewPackage(new Version(1, 0));
            // The test assembly itself becomes the pack "actions", so PackageAuthorActions
            // supplies both the condition and the custom action; each reference's AssemblyPackId
            // ties it to that pack.
            AddPack(package, "actions", typeof(InstallTests).Assembly);
            package.Product.Conditions["condition"].NewReference().AssemblyPackId = "actions";
            package.Product.CustomActions["action"].NewReference().AssemblyPackId = "actions";
            package.Component.Directories.Root.Files["readme.txt"].Events.CustomActionId_AfterInstall = "action";
            var skipped = package.AddComponent(package.Product.Features.Root.Child("full"));
            // The name "skipped" is the one PackageAuthorActions.ResolveCondition refuses, so
            // skipped.txt must not reach the target.
            skipped.ComponentName = "skipped";
            skipped.InstallationConditionId = "condition";
            package.AddFile(skipped.Directories.Root, "skipped.txt", "not installed");
            // a custom action under the condition's id, whose pack has no actions: nothing runs for other.txt
            AddPack(package, "none", typeof(Tortabex.Workflows.WorkflowStepFinal<>).Assembly);
            package.Product.CustomActions["condition"].NewReference().AssemblyPackId = "none";
            package.Component.InstallationConditionId = "condition";
            package.AddFile(package.Component.Directories.Root, "other.txt", "other").Events.CustomActionId_AfterInstall = "condition";

            Assert.True(Install(package.Save()));

            // WriteAllText replaces action.log on every call, so the exact text shows that the
            // action ran for readme.txt and for no later file.
            Assert.Equal("installed readme.txt", File.ReadAllText(Path.Combine(package.TargetPath, "action.log")));
            Assert.False(File.Exists(Path.Combine(package.TargetPath, "skipped.txt")));
        }

        [Fact]
        public void ARepairWhoseComponentIsRefusedAnInstallAgainReportsTheFailure()
        {
            var package = NewPackage(new Version(1, 0));
            AddPack(package, "actions", typeof(InstallTests).Assembly);
            package.Product.Conditions["condition"].NewReference().AssemblyPackId = "actions";
            package.Component.InstallationConditionId = "condition";
            Assert.True(Install(package.Save()));
            // An empty file named refused in the target makes ResolveCondition false for the
            // Install action only.
            File.WriteAllText(Path.Combine(package.TargetPath, "refused"), "");

            var setup = new SetupManager(package.ProductGuid, new NullUIProvider());
            bool? success = null;
            // ReInstallExecute runs a repair, and the callback records its completion result. If
            // the callback never fired, success stays null, which also fails Assert.False.
            try { setup.ReInstallExecute(false, (s, e) => success = e.Success); }
            finally { setup.UnInitialize(); }

            Assert.False(success);
            // After the refused reinstall, readme.txt must be absent from the target folder.
            Assert.False(File.Exists(Path.Combine(package.TargetPath, "readme.txt")));
        }

        static string Xdotool(string arguments)
        {
            // Every call first searches for windows titled exactly "Test product" (the pattern is
            // anchored), and %1 in the arguments refers to the first window found.
            var start = new ProcessStartInfo("xdotool", "search --name \"^Test product$\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var xdotool = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // stall the child.
                var output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Clicks at a point of the wizard window of another process, given in the 616x365 layout
        /// of WizardForm, which Mono scales to its font.
        /// </summary>
        static void Click(int x, int y)
        {
            // getwindowgeometry --shell prints KEY=VALUE lines; lines without "=" are dropped, and
            // each remaining line is split at "=" into a name and a value.
            var geometry = Xdotool("getwindowgeometry --shell %1").Split('\n').Where(l => l.Contains("=")).ToDictionary(l => l.Split('=')[0], l => l.Split('=')[1]);
            // When no window is found there is no WIDTH and the click is skipped. Coordinates
            // scale with integer arithmetic, multiplying before dividing: in a window 1232 pixels
            // wide, x 479 becomes 479 * 1232 / 616 = 958.
            if (geometry.ContainsKey("WIDTH"))
                Xdotool("mousemove --window %1 " + x * int.Parse(geometry["WIDTH"]) / 616 + " " + y * int.Parse(geometry["HEIGHT"]) / 365 + " click 1");
        }

        [Fact]
        public void TheInstalledLauncherLoadsTheRuntimeAndRemovesTheProduct()
        {
            var package = NewPackage(new Version(1, 0));
            Assert.True(Install(package.Save()));
            var registration = OSALProvider.PlatformProvider.RegistrationProvider;
            var launcher = registration.GetRegisteredInfos(package.ProductGuid).CmdLine_Delete;

            // The launcher is the registered delete command line, started with mono from its own
            // folder.
            var start = new ProcessStartInfo("mono", "\"" + launcher + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(launcher) };
            using (var process = Process.Start(start))
            {
                // The uninstall wizard: Next (welcome), Remove (mode), Next (ready), then Finish once
                // the product is gone. A click that lands on another page does nothing.
                for (var i = 0; i < 240 && !process.WaitForExit(500); i++)
                {
                    // The loop polls up to 240 times, half a second apart, about two minutes in
                    // all. Each pass clicks 479,343, and while the product is still registered it
                    // also clicks 309,225 and then 479,343 again.
                    Click(479, 343);
                    if (registration.IsProductRegistered(package.ProductGuid))
                    {
                        Click(309, 225);
                        Click(479, 343);
                    }
                }
                // A process still running here means the polls ran out.
                Assert.True(process.HasExited);
            }

            Assert.False(File.Exists(Path.Combine(package.TargetPath, "readme.txt")));
            Assert.False(registration.IsProductRegistered(package.ProductGuid));
        }

        [Fact]
        public void TheInstalledLauncherRunsItsCommandLineFileInsteadOfRemovingTheProduct()
        {
            var package = NewPackage(new Version(1, 0));
            Assert.True(Install(package.Save()));
            var registration = OSALProvider.PlatformProvider.RegistrationProvider;
            var trace = Path.Combine(Sandbox.NewFolder(), "trace.txt");
            // The product's Uninstall action is registered as a shell command line that writes to
            // trace.txt; UnLoadRegisteredProduct then releases the product opened in the same
            // call.
            registration.RegisterProductAction(registration.OpenRegisteredProduct(package.ProductGuid), ProductUserAction.Uninstall, "echo ran > " + trace);
            registration.UnLoadRegisteredProduct(package.ProductGuid);

            // The Windows command interpreter is the stand-in of stubs/cmd, found on PATH.
            var start = new ProcessStartInfo("mono", "\"" + registration.GetRegisteredInfos(package.ProductGuid).CmdLine_Delete + "\"") { UseShellExecute = false };
            // Putting stubs/cmd first on the child's PATH makes that folder the first one searched
            // for the command interpreter.
            start.EnvironmentVariables["PATH"] = Path.Combine(ExampleTests.Root, "stubs", "cmd") + Path.PathSeparator + start.EnvironmentVariables["PATH"];
            using (var process = Process.Start(start))
                Assert.True(process.WaitForExit(60000));

            // Trim removes the space before ">" and the line end that echo leaves in the file. The
            // product must stay registered, with its files in place.
            Assert.Equal("ran", File.ReadAllText(trace).Trim());
            Assert.True(registration.IsProductRegistered(package.ProductGuid));
            Assert.True(File.Exists(Path.Combine(package.TargetPath, "readme.txt")));
        }
    }

    /// <summary>
    /// A package author's actions, shipped in the package as an assembly pack: the condition
    /// refuses the component named "skipped", and every install once a file "refused" lies in the
    /// target folder; the action logs the file it follows.
    /// </summary>
    [DeploymentClass]
    public class PackageAuthorActions : IExternalConditionsProvider, IExternalCustomActionsProvider
    {
        public void ResolveCondition(string customValue, ProductInstallationPackage product, ObjectAction action, object conditionObject, ref bool result)
        {
            // result is false for the component named skipped, and for any Install while a file
            // named refused lies in the default product's target path. Other actions, such as
            // removal, still pass. The cast assumes every conditioned object is a Component.
            result = ((Component)conditionObject).ComponentName != "skipped"
                && !(action == ObjectAction.Install && File.Exists(Path.Combine(product.DefaultProduct.TargetPath, "refused")));
        }

        public void ExecuteCustomAction(string customValue, ProductInstallationPackage product, ref ObjectAction action, object actionObject)
        {
            // The log goes in the installed product's target path, and the cast assumes the action
            // follows a file, as every action the tests attach does.
            File.WriteAllText(Path.Combine(product.InstalledProduct.TargetPath, "action.log"), "installed " + ((Tortabex.Deployment.Package.Files.File)actionObject).Name);
        }
    }
}
