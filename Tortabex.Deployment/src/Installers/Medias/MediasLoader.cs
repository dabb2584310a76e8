/*
 * Opens a product's media as content providers, choosing the implementation from the media type,
 * and caches opened media separately for the source and installed views of the product.
 * LoadMediaContent resolves one element of an archive reference through LoadMedia. LoadMedia
 * checks the product state for the requested mode and reuses a cached item only while its instance
 * still reports Loaded. Otherwise it builds embedded, external-archive or external-raw media and
 * stores the result. File and folder names of external media are resolved against BaseDirectory
 * and must stay inside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tortabex.Deployment.Package.Medias;
using Tortabex.Deployment.Package.Installers.Medias.Providers;
using Tortabex.Deployment.Package.Installers.Medias.Providers.Embeded;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Installers.Packages;

namespace Tortabex.Deployment.Installers.Medias
{
    public class MediasLoader
    {
        #region PROPERTIES

        public string BaseDirectory { get; set; }

        public ProductInstallationPackage Product { get; set; }

        Dictionary<Guid, MediaLoaderItem> SourceLoadedMediasCache { get; set; }
        /// <summary>
        /// Separate caches let one media id map to different loaded items in the source and
        /// installed views.
        /// </summary>
        Dictionary<Guid, MediaLoaderItem> InstalledLoadedMediasCache { get; set; }

        #endregion

        #region CONSTRUCTOR

        public MediasLoader(ProductInstallationPackage product, string baseDirectory)
        {
            if (product == null) throw new ArgumentNullException("product");
            if (String.IsNullOrEmpty(baseDirectory)) throw new ArgumentNullException("baseDirectory");

            // The directory must exist when the loader is built; storing its full path keeps later
            // combines independent of the working directory.
            DirectoryInfo baseDir = new DirectoryInfo(baseDirectory);
            if (!baseDir.Exists)
                throw new DirectoryNotFoundException(baseDir.FullName);

            BaseDirectory = baseDir.FullName;
            Product = product;

            SourceLoadedMediasCache = new Dictionary<Guid, MediaLoaderItem>();
            InstalledLoadedMediasCache = new Dictionary<Guid, MediaLoaderItem>();
        }
        #endregion

        #region LOADERS

        public IMediaContentItem LoadMediaContent(ArchiveReference reference, ProductSourceMode mode, bool canCreateData = false)
        {
            if (reference == null) throw new ArgumentNullException("reference");
            MediaLoaderItem m = LoadMedia(reference.MediaId, mode, canCreateData);
            if (m == null) return null;
            return m.Instance[reference.ElementId, false];
        }

        public bool IsMediaEmbedded(Guid id)
        {
            // The installed view wins whenever InstalledProduct is set, so an id missing there
            // returns false even if the source view has it as embedded.
            if (Product.InstalledProduct != null)
            {
                if (Product.InstalledProduct.Medias.ItemExists(id))
                    return Product.InstalledProduct.Medias[id].MediaType == MediaType.Embedded;
                else
                    return false;
            }
            if (Product.SourceProduct.Medias.ItemExists(id))
                return Product.SourceProduct.Medias[id].MediaType == MediaType.Embedded;
            else
                return false;
        }
        
        public MediaLoaderItem LoadMedia(Guid id, ProductSourceMode mode, bool canCreateData = false)
        {
            MediaLoaderItem res = null;
            // assert
            switch (mode)
            {
                case ProductSourceMode.Source:
                    {
                        Product.ValidateStateDependency(true,false);

                        // A null entry or an instance that no longer reports Loaded falls through;
                        // the rebuilt item then replaces the entry at the end.
                        if (SourceLoadedMediasCache.TryGetValue(id, out res))
                            if (res != null && res.Instance.Loaded)
                                return res;
                    }
                    break;

                // Installed mode runs the state check with the other flag order and reads the
                // installed cache.
                case ProductSourceMode.Insalled:
                    {
                        Product.ValidateStateDependency(false,true);

                        if (InstalledLoadedMediasCache.TryGetValue(id, out res))
                            if (res != null && res.Instance.Loaded)
                                return res;
                    }
                    break;
                default:
                    throw new NotSupportedException(mode.ToString());
            }

            // The media definition comes from the same view as the mode, so the source and
            // installed views may describe one id differently.
            Media media = mode == ProductSourceMode.Source ? Product.SourceProduct.Medias[id,false] : Product.InstalledProduct.Medias[id, false];
            switch (media.MediaType)
            {
                case MediaType.Embedded:
                    {
                        // Embedded content sits under a child entry of EmbeddedContentKey named by
                        // the media guid's string form; canCreateData is passed on to that lookup.
                        EmbeddedMedia embededContent = new EmbeddedMedia(mode == ProductSourceMode.Source ? Product.SourceProduct.Medias.EmbeddedContentKey.Child(id.ToString(), canCreateData): Product.InstalledProduct.Medias.EmbeddedContentKey.Child(id.ToString(), canCreateData));
                        res = new MediaLoaderItem(embededContent, media);
                    }
                    break;

                case MediaType.ExternalArchive:
                    {
                        string filename = "";
                        // The property must both exist and be non-empty; the assignment inside the
                        // condition captures the file name used below.
                        if (!media.PropertiesKey.FieldExists("archive") ||
                            String.IsNullOrEmpty(filename = media.PropertiesKey["archive"].getValue<string>(null)))
                        {
                            throw new InvalidDataException(string.Format("L'archive externe {0} n'a pas de nom de fichier", media.MediaId));
                        }
                        // The archive is opened read-only unless the caller allowed data creation.
                        Providers.ExternalArchive.ExternalArchiveMedia externalArchive = new Providers.ExternalArchive.ExternalArchiveMedia(CombineWithBaseDirectory(filename), !canCreateData, media.MediaId);
                        res = new MediaLoaderItem(externalArchive, media);
                    }
                    break;

                case MediaType.ExternalRaw:
                    {
                        string dir = "";
                        // Same rule as the archive case, for the archive_dir property naming a
                        // folder instead of a file.
                        if (!media.PropertiesKey.FieldExists("archive_dir") ||
                            String.IsNullOrEmpty(dir = media.PropertiesKey["archive_dir"].getValue<string>(null)))
                        {
                            throw new InvalidDataException(string.Format("L'archive externe {0} n'a pas de nom de dossier", media.MediaId));
                        }
                        Providers.ExternalRaw.ExternalRawMedia externalRaw = new Providers.ExternalRaw.ExternalRawMedia(CombineWithBaseDirectory(dir), !canCreateData, media.MediaId);
                        res = new MediaLoaderItem(externalRaw, media);
                    }
                    break;
                // ExternalPlugin and any other type throw, and nothing is cached for them.
                case MediaType.ExternalPlugin:
                default:
                    throw new NotSupportedException(media.MediaType.ToString());
            }

            if (mode == ProductSourceMode.Source)
                SourceLoadedMediasCache[id] = res;
            else
                InstalledLoadedMediasCache[id] = res;
            
            return res;
        }

        /// <summary>
        /// With BaseDirectory C:\pkg, "data\a.zip" gives C:\pkg\data\a.zip, while "..\b.zip"
        /// resolves to C:\b.zip and throws. Adding the separator stops C:\pkg2 from passing the
        /// prefix test for C:\pkg. The comparison ignores case, and a rooted name replaces the base
        /// in Path.Combine but still has to land inside it.
        /// </summary>
        private string CombineWithBaseDirectory(string relative)
        {
            string baseDir = Path.GetFullPath(BaseDirectory);
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, relative));
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException(relative);
            return fullPath;
        }
        #endregion

    }

}
