/*
 * Builds packages with TestPackage, saves them and reads them back through SetupManager,
 * DeploymentPackage or the sequencer. The checks cover product fields, feature data, default
 * selection, disk space sums, component order, dependency errors and the merge done by
 * TransformPackageManager. Load opens a saved package for install without UI. Every manager opened
 * is UnInitialized in a finally block, except the one handed to InstallTests.Run, which does it
 * itself. RegexManager is tested apart, for how it keeps cached patterns separate.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Tortabex.Data.Common.Exceptions;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Common;
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Installers.Sequencing;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.UI;
using Xunit;

namespace Tortabex.Tests
{
    /// <summary>
    /// Packages authored through the model, read back by the engine: features, sequencing,
    /// transforms.
    /// </summary>
    public class PackageTests
    {
        static SetupManager Load(string packagePath)
        {
            return new SetupManager(packagePath, Path.GetDirectoryName(packagePath), new NullUIProvider());
        }

        [Fact]
        public void ASavedPackageIsReopenedReadOnlyWithItsDefaultFeatureSelected()
        {
            var package = new TestPackage(Sandbox.NewFolder(), Guid.NewGuid(), new Version(1, 2, 3));
            var custom = package.Product.Features.Root.Child("Custom");
            custom.Title = "Custom setup";
            // 3L << 30 is 3221225472 bytes; the long shift keeps the value from overflowing int.
            custom.RequiredDiskSpace = 3L << 30;
            // The extras feature under Custom gets a new component, while Custom itself includes
            // the base component.
            var extra = package.AddComponent(custom.Child("extras"));
            custom.IncludedComponents.Add(package.Component.ComponentGuid);
            package.AddFile(package.Component.Directories.Root, "readme.txt", "content");

            var setup = Load(package.Save());
            try
            {
                var source = setup.MainProduct.SourceProduct;
                Assert.Equal(WizardMode.Install, setup.Mode);
                Assert.Equal("Test product", setup.MainProductName);
                Assert.Equal(new Version(1, 2, 3), source.ProductVersion);
                // A package opened by SetupManager for install is read-only.
                Assert.True(source.Container.DeploymentPackage.ReadOnly);
                // readme.txt's content is read back through the media loader, from the data
                // reference of that file in the source product.
                Assert.Equal("content", new StreamReader(setup.MainProduct.MediasLoader
                    .LoadMediaContent(source.Components[package.Component.ComponentGuid].Directories.Root.Files["readme.txt"].Data, ProductSourceMode.Source).OpenBlob(false)).ReadToEnd());
                // Only the base component is selected by default; the component of extras is not.
                Assert.True(source.Components[package.Component.ComponentGuid].InstanceSelected);
                Assert.False(source.Components[extra.ComponentGuid].InstanceSelected);
                Assert.Equal("Custom setup", setup.MainProduct.FeaturesManager.FindRootFeature(ProductSourceMode.Source, "Custom").Title);
                Assert.Equal(3L << 30, setup.MainProduct.FeaturesManager.FindRootFeature(ProductSourceMode.Source, "Custom").RequiredDiskSpace);
            }
            finally { setup.UnInitialize(); }
        }

        [Fact]
        public void TheRegexCacheKeepsPatternsApartByCaseAndOptions()
        {
            var regexes = new RegexManager();
            // Patterns that differ only in case, \d and \D, must give separate regexes. The
            // one-argument Get must match ^a$ against "A", ignoring case, while RegexOptions.None
            // must give a separate, case-sensitive regex.
            Assert.True(regexes.Get(@"^\d$").IsMatch("1"));
            Assert.True(regexes.Get(@"^\D$").IsMatch("a"));
            Assert.True(regexes.Get("^a$").IsMatch("A"));
            Assert.False(regexes.Get("^a$", RegexOptions.None).IsMatch("A"));
        }

        [Fact]
        public void ComponentsComeAfterTheirDependenciesAndWithoutAnUnselectedDependency()
        {
            var package = InstallTests.NewPackage(new Version(1, 0));
            var full = package.Product.Features.Root.Child("full");
            var second = package.AddComponent(full);
            var first = package.AddComponent(full);
            var orphan = package.AddComponent(full);
            var unselected = package.Product.Components[Guid.NewGuid()];
            second.ComponentDependencies.Add(first.ComponentGuid);
            orphan.ComponentDependencies.Add(unselected.ComponentGuid);
            package.AddFile(orphan.Directories.Root, "orphan.txt", "not installed");
            // The sizes 1, 10, 100 and 1000 keep each component's share readable in the sum. 11 is
            // first plus second, so orphan, whose dependency is not in any feature, and unselected
            // itself are both left out, and the base component adds nothing.
            first.ComponentRequiredDiskSpace = 1;
            second.ComponentRequiredDiskSpace = 10;
            orphan.ComponentRequiredDiskSpace = 100;
            unselected.ComponentRequiredDiskSpace = 1000;

            var setup = Load(package.Save());
            Assert.Equal(11, setup.DeploymentManager.Sequencer.CalculateInstallationRequiredDiskSpace(package.ProductGuid, ProductSourceMode.Source));
            Assert.True(InstallTests.Run(setup));
            Assert.False(File.Exists(Path.Combine(package.TargetPath, "orphan.txt")));

            // The installed product is reopened by GUID and sequenced for removal.
            setup = new SetupManager(package.ProductGuid, new NullUIProvider());
            try
            {
                Component[] ordered;
                Guid[] products;
                setup.DeploymentManager.Sequencer.GenerateComponentSequencing(setup.MainProduct, ObjectAction.Delete, out ordered, out products);
                var order = ordered.Select(c => c.ComponentGuid).ToList();
                Assert.DoesNotContain(orphan.ComponentGuid, order);
                // first must come before second, which depends on it, even though second was added
                // first.
                Assert.True(order.IndexOf(first.ComponentGuid) < order.IndexOf(second.ComponentGuid));
            }
            finally { setup.UnInitialize(); }
        }

        [Fact]
        public void UnknownAndCircularComponentDependenciesAreRefused()
        {
            var package = InstallTests.NewPackage(new Version(1, 0));
            package.Component.ComponentDependencies.Add(Guid.NewGuid());
            var setup = Load(package.Save());
            try
            {
                Assert.Throws<InvalidComponentDependenciesException>(() => setup.DeploymentManager.Sequencer.CalculateInstallationRequiredDiskSpace(package.ProductGuid, ProductSourceMode.Source));
            }
            finally { setup.UnInitialize(); }

            package = InstallTests.NewPackage(new Version(1, 0));
            var other = package.AddComponent(package.Product.Features.Root.Child("full"));
            package.Component.ComponentDependencies.Add(other.ComponentGuid);
            // The two components depend on each other, a cycle that the dependency tree refuses
            // with its own exception type.
            other.ComponentDependencies.Add(package.Component.ComponentGuid);
            setup = Load(package.Save());
            try
            {
                Assert.Throws<DependencyTree<SequenceItem<Component>>.InvalidDependencyTreeException>(() => setup.DeploymentManager.Sequencer.CalculateInstallationRequiredDiskSpace(package.ProductGuid, ProductSourceMode.Source));
            }
            finally { setup.UnInitialize(); }
        }

        [Fact]
        public void ATransformAddsTheSourcePackageOntoTheTargetAndAReadOnlyTargetIsRefused()
        {
            var productGuid = Guid.NewGuid();
            var target = new TestPackage(Sandbox.NewFolder(), productGuid, new Version(1, 0));
            var patch = new TestPackage(Sandbox.NewFolder(), productGuid, new Version(1, 1));
            var added = patch.AddComponent(patch.Product.Features.Root.Child("full"));
            added.ComponentName = "added";
            patch.Product.Features.Root.Child("Custom").Child("extras").Title = "Extras";
            patch.Save();

            // A target opened with true, read-only as the test name says, is refused by the
            // TransformPackageManager constructor itself, before any transform runs.
            Assert.Throws<ReadOnlyException>(() => new TransformPackageManager(new DeploymentPackage(target.Save(), true)));

            // The target is opened writable and the patch read-only; the transform writes into
            // document, which is saved before both are disposed.
            using (var document = new DeploymentPackage(target.Path, false))
            using (var source = new DeploymentPackage(patch.Path, true))
            {
                new TransformPackageManager(document).ApplyTransform(source);
                document.Save();
            }
            using (var document = new DeploymentPackage(target.Path, true))
            {
                var product = document.Products[productGuid];
                Assert.Equal(new Version(1, 1), product.ProductVersion);
                Assert.Equal("added", product.Components[added.ComponentGuid].ComponentName);
                // The target's own component must survive the merge alongside the patch's.
                Assert.True(product.Components.ItemExists(target.Component.ComponentGuid));
                // full must list the target's component first, then the patch's base component,
                // then added.
                Assert.Equal(new[] { target.Component.ComponentGuid, patch.Component.ComponentGuid, added.ComponentGuid },
                    product.Features.Root.Child("full").IncludedComponents.ToArray());
                // The extras title, set only in the patch, must be carried into the target.
                Assert.Equal("Extras", product.Features.Root.Child("Custom").Child("extras").Title);
            }
        }
    }
}
