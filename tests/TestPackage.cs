using System;
using System.IO;
using System.Text;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Directories;
using Tortabex.Deployment.Package.Installers.Medias.Providers.Embeded;
using Tortabex.Deployment.Package.Medias;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Products;
using File = Tortabex.Deployment.Package.Files.File;

namespace Tortabex.Tests
{
    /// <summary>
    /// The scratch HOME of the test run (test.runsettings), emptied once when the tests start.
    /// </summary>
    static class Sandbox
    {
        public const string Home = "/tmp/tortabex-tests-home";

        static Sandbox()
        {
            if (Environment.GetEnvironmentVariable("HOME") != Home)
                throw new InvalidOperationException("Run the tests with tests/test.runsettings: HOME must be " + Home);
            if (Directory.Exists(Home))
                Directory.Delete(Home, true);
            Directory.CreateDirectory(Home);
        }

        public static string NewFolder(string name = null)
        {
            return Directory.CreateDirectory(Path.Combine(Home, "work", name ?? Guid.NewGuid().ToString("N"))).FullName;
        }
    }

    /// <summary>
    /// A package authored through the package model, as a package author would: one product, a
    /// component in the "full" feature whose root directory is the product's target path, and an
    /// embedded media for its files.
    /// </summary>
    class TestPackage
    {
        public readonly string Path;
        public readonly DeploymentPackage Package;
        public readonly Product Product;
        public readonly Component Component;
        public readonly Media Media;

        public TestPackage(string folder, Guid productGuid, Version version)
        {
            Path = System.IO.Path.Combine(folder, "product.spkg");
            Package = new DeploymentPackage(Path, false);
            Package.MainProductGuid = productGuid;
            Product = Package.Products[productGuid];
            Product.ProductName = "Test product";
            Product.ProductCompany = "Tortabex";
            Product.ProductVersion = version;
            Product.IsAdministratorPackage = false;
            Product.TargetPath = System.IO.Path.Combine(Sandbox.Home, "target", productGuid.ToString("N"));
            Media = Product.Medias[Guid.NewGuid()];
            Component = AddComponent(Product.Features.Root.Child("full"));
        }

        public Guid ProductGuid { get { return Product.ProductGuid; } }

        public string TargetPath { get { return Product.TargetPath; } }

        public Component AddComponent(Tortabex.Deployment.Package.Features.Feature feature)
        {
            var component = Product.Components[Guid.NewGuid()];
            component.Directories.Root.TargetPath = "{TargetPath}";
            feature.IncludedComponents.Add(component.ComponentGuid);
            return component;
        }

        /// <summary>
        /// A file of the directory whose content is an element of the embedded media.
        /// </summary>
        public File AddFile(PackageDirectory directory, string name, string content)
        {
            var file = directory.Files[name];
            AddElement(file.Data, Encoding.UTF8.GetBytes(content));
            return file;
        }

        /// <summary>
        /// Stores the bytes as a new element of the embedded media, which the reference then names.
        /// </summary>
        public void AddElement(ArchiveReference reference, byte[] bytes)
        {
            reference.MediaId = Media.MediaId;
            reference.ElementId = Guid.NewGuid().ToString();
            var element = new EmbeddedMedia(Product.Medias.EmbeddedContentKey.Child(Media.MediaId.ToString()))[reference.ElementId, true];
            element.OpenBlob(true).Write(bytes, 0, bytes.Length);
        }

        public string Save()
        {
            Package.Save();
            Package.Close();
            return Path;
        }
    }
}
