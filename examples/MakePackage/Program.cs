using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Directories;
using Tortabex.Deployment.Package.Installers.Medias.Providers.Embeded;
using Tortabex.Deployment.Package.Objects;

namespace MakePackage
{
    /// <summary>
    /// Writes a package of a folder: one product whose files are in an embedded media, the
    /// folder's own files in the component "Application", its sub-folders in "Extras"; a "full"
    /// feature with both, a "Custom" tree to choose them; the wizard's strings and a licence in
    /// English and French (strings.*.txt and licence.*.txt beside this program).
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Fixed, so that a package made again is the same product: the installed one is then
        /// maintained (same version) or upgraded (-version).
        /// </summary>
        static readonly Guid ProductGuid = new Guid("5d0c6f0e-5b7a-4c59-9a63-8f0d2b1e7c41");

        static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: MakePackage <folder> <product.spkg> [version]");
                return 1;
            }
            var source = new DirectoryInfo(args[0]);
            var packagePath = Path.GetFullPath(args[1]);
            if (File.Exists(packagePath))
                File.Delete(packagePath);

            var package = new DeploymentPackage(packagePath, false);
            package.MainProductGuid = ProductGuid;
            var product = package.Products[ProductGuid];
            product.ProductName = source.Name;
            product.ProductVersion = new Version(args.Length == 3 ? args[2] : "1.0");
            product.ProductCompany = "Tortabex";
            product.ProductAuthor = Environment.UserName;
            product.ProductUrl = "http://localhost/";
            product.ProductDescription = "Files of " + source.FullName;
            product.ProductKeywords = "";
            product.ProductDate = DateTime.Now;
            product.IsAdministratorPackage = false;
            product.TargetPath = "{LocalApplicationData}" + Path.DirectorySeparatorChar + source.Name;

            var media = product.Medias[Guid.NewGuid()];
            var content = new EmbeddedMedia(product.Medias.EmbeddedContentKey.Child(media.MediaId.ToString()));

            var full = product.Features.Root.Child("full");
            var custom = product.Features.Root.Child("Custom");
            custom.Title = "Custom";
            var application = AddComponent(product, "Application", full, custom.Child("application"));
            var extras = AddComponent(product, "Extras", full, custom.Child("extras"));

            foreach (var file in source.GetFiles())
                AddFile(application.Directories.Root, file, media.MediaId, content);
            foreach (var folder in source.GetDirectories())
                AddFolder(extras.Directories.Root, folder, media.MediaId, content);
            // The features page shows a feature's size: the sum of its components'.
            foreach (var feature in new[] { full, custom }.Concat(custom.Children))
                foreach (var componentGuid in feature.IncludedComponents)
                    feature.RequiredDiskSpace += product.Components[componentGuid].ComponentRequiredDiskSpace;

            var here = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (var culture in new[] { "en", "fr" })
            {
                var resources = product.Resources[new DeploymentCultureInfo(culture)];
                foreach (var line in File.ReadAllLines(Path.Combine(here, "strings." + culture + ".txt")))
                {
                    int equal = line.IndexOf('=');
                    if (equal > 0)
                        resources.SetValue(line.Substring(0, equal), line.Substring(equal + 1).Replace("\\n", Environment.NewLine));
                }
                resources.SetValue("licence", File.ReadAllText(Path.Combine(here, "licence." + culture + ".txt")));
            }

            package.Save();
            package.Close();
            Console.WriteLine("{0}: {1} {2}, product {3}", packagePath, product.ProductName, product.ProductVersion, ProductGuid);
            return 0;
        }

        /// <summary>
        /// A component installed in the product's target folder, in the "full" feature and in its
        /// own feature of the "Custom" tree.
        /// </summary>
        static Component AddComponent(Tortabex.Deployment.Package.Products.Product product, string name, Tortabex.Deployment.Package.Features.Feature full, Tortabex.Deployment.Package.Features.Feature feature)
        {
            var component = product.Components[Guid.NewGuid()];
            component.ComponentName = name;
            component.Directories.Root.TargetPath = "{TargetPath}";
            full.IncludedComponents.Add(component.ComponentGuid);
            feature.Title = name;
            feature.IncludedComponents.Add(component.ComponentGuid);
            return component;
        }

        static void AddFolder(PackageDirectory parent, DirectoryInfo folder, Guid mediaId, EmbeddedMedia content)
        {
            var directory = parent.Child(folder.Name);
            directory.TargetPath = parent.TargetPath + Path.DirectorySeparatorChar + folder.Name;
            foreach (var file in folder.GetFiles())
                AddFile(directory, file, mediaId, content);
            foreach (var child in folder.GetDirectories())
                AddFolder(directory, child, mediaId, content);
        }

        /// <summary>
        /// The file's bytes become an element of the embedded media (stored as they are).
        /// </summary>
        static void AddFile(PackageDirectory directory, FileInfo file, Guid mediaId, EmbeddedMedia content)
        {
            var packageFile = directory.Files[file.Name];
            packageFile.Data.MediaId = mediaId;
            packageFile.Data.ElementId = Guid.NewGuid().ToString();
            var component = directory.Component;
            using (var input = file.OpenRead())
                input.CopyTo(content[packageFile.Data.ElementId, true].OpenBlob(true));
            component.ComponentRequiredDiskSpace += file.Length;
            // One progress step per file, as the engine counts them.
            component.ComponentContentStepCount++;
        }
    }
}
