/*
 * Runs the sample commands end to end. A folder of two files is packed by MakePackage.exe, and the
 * package is read back through DeploymentPackage. Setup.exe is then run twice in silent mode: the
 * first run puts the files under the local application data folder, and after the second the
 * folder is gone. Every program runs through mono from Root, and each run must exit with code zero
 * within two minutes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Tortabex.Deployment.Package;
using Xunit;

namespace Tortabex.Tests
{
    /// <summary>
    /// The README's commands: the sample package of a folder, installed then removed by Setup.exe
    /// as built (build/Setup.exe with build/Runtime/).
    /// </summary>
    public class ExampleTests
    {
        /// <summary>
        /// Root is two folders above the folder holding the test assembly, so relative paths such
        /// as build/Setup.exe resolve against it; InstallTests also builds the stubs/cmd path from
        /// it.
        /// </summary>
        internal static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ExampleTests).Assembly.Location), "..", ".."));

        static void Mono(string program, params string[] args)
        {
            // Each argument is wrapped in double quotes, and the arguments are joined with quote,
            // space, quote, so a path with spaces stays a single argument. UseShellExecute false
            // starts mono directly, with the output shared with the test.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, program) + "\" \"" + string.Join("\" \"", args) + "\"") { UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                // WaitForExit(120000) returns false after two minutes, which fails the test
                // instead of hanging it; the exit code is read only after the process has exited.
                Assert.True(process.WaitForExit(120000));
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void SetupExeInstallsThenRemovesTheSamplePackage()
        {
            var folder = Sandbox.NewFolder("sample");
            File.WriteAllText(Path.Combine(folder, "hello.txt"), "hello");
            Directory.CreateDirectory(Path.Combine(folder, "docs"));
            File.WriteAllText(Path.Combine(folder, "docs", "guide.txt"), "guide");
            var package = Path.Combine(Sandbox.NewFolder(), "product.spkg");
            // The assertions expect the package to install into a folder named after the sample
            // folder under local application data.
            var target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "sample");

            Mono("examples/MakePackage/bin/MakePackage.exe", folder, package);
            // The sizes the features page shows and the steps the progress bar counts: one a file.
            using (var document = new DeploymentPackage(package, true))
            {
                var product = document.Products[document.MainProductGuid];
                // 10 is the two contents summed: "hello" and "guide" are 5 bytes each.
                Assert.Equal(10, product.Features.Root.Child("full").RequiredDiskSpace);
                Assert.Equal(2, product.Components.Items.Sum(c => c.ComponentContentStepCount));
            }
            // The package path is given as a single -package= argument, and -silent true runs
            // without the wizard.
            Mono("build/Setup.exe", "-package=" + package, "-silent", "true");

            Assert.Equal("hello", File.ReadAllText(Path.Combine(target, "hello.txt")));
            Assert.Equal("guide", File.ReadAllText(Path.Combine(target, "docs", "guide.txt")));

            // The same command, run with the product already installed, must leave the target
            // folder absent.
            Mono("build/Setup.exe", "-package=" + package, "-silent", "true");

            Assert.False(Directory.Exists(target));
        }
    }
}
