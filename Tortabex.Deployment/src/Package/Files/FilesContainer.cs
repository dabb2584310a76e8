/*
 * Holds the files of one package directory, keyed by name with names and keys identical. Each File
 * is built with a reference to this container. Caching is switched off in the constructor, and
 * ClearFileCache empties the base cache on demand.
 */
#region Using Directives
using System;

using Tortabex.Data;
using Tortabex.Data.Models;

using Tortabex.Deployment.Package.Directories;
using Tortabex.Deployment.OSAL.IO;
#endregion

namespace Tortabex.Deployment.Package.Files
{
    public class FilesContainer : ContainerObject<string, File>
    {
        public PackageDirectory Directory { get; private set; }

        public FilesContainer(PackageDirectory directory, IEntry key)
            : base(key)
        {
            // Required, because each File is created with this container, which exposes the
            // directory.
            if (directory == null)
                throw new ArgumentNullException("directory");

            this.Directory = directory;
            this.UsesCache = false;
        }

        protected override string MapKeyForName(string name)
        {
            return name;
        }

        protected override string MapNameForKey(string key)
        {
            return key;
        }

        /// <summary>
        /// Null or empty file names are rejected after the base validation.
        /// </summary>
        protected override void ValidateKey(string key)
        {
            base.ValidateKey(key);

            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
        }

        protected override File ObjectForKey(string key, IEntry entry)
        {
            return new File(this, entry);
        }

        public void ClearFileCache()
        {
            this.Cache.Clear();
        }
    }
}
