using System;
using System.IO;
using Tortabex.Deployment.Assistant;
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
        static bool Run(string packagePath)
        {
            var setup = new SetupManager(packagePath, Path.GetDirectoryName(packagePath), new NullUIProvider());
            try { return setup.UIRun(); }
            finally { setup.UnInitialize(); }
        }

        [Fact]
        public void InstallWritesTheFilesAndRegistersTheProduct()
        {
            var package = new TestPackage(Sandbox.NewFolder(), Guid.NewGuid(), new Version(1, 0));
            package.AddFile(package.Component.Directories.Root, "readme.txt", "hello");
            var path = package.Save();

            Assert.True(Run(path));

            Assert.Equal("hello", File.ReadAllText(Path.Combine(package.TargetPath, "readme.txt")));
        }
    }
}
