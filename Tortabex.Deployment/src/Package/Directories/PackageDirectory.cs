/*
 * Represents one directory node of a component's package tree, backed by a data entry. Its name is
 * the entry name. Its files, extended properties and events come from the child entries "files",
 * "extended" and "events". Its state (target path, directory type, attributes, install and
 * uninstall actions, install count) is read and written through the base class's typed Get and
 * Set, each with a default. The owning component is reached through the containing directories
 * tree, and the package path is computed relative to that tree's root entry, optionally followed
 * by the component Guid.
 */
using System;

using Tortabex.Data;
using Tortabex.Data.Models;

using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Files;
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.Package.Objects;

namespace Tortabex.Deployment.Package.Directories
{
    public class PackageDirectory : TreeObject<PackageDirectory>.TreeItemObject
    {
        public IEntry ExtendedDirectoryProperties { get; private set; }
        public InstallableObjectEvents Events { get; private set; }
        public FilesContainer Files { get; private set; }
        public Component Component
        {
            get
            {
                // The cast relies on the container being a PackageDirectoriesTree, which the
                // constructor's parameter type ensures for nodes created here.
                return ((PackageDirectoriesTree)Container).Component;
            }
        }

        /// <summary>
        /// Crée un nouveau Directory
        /// </summary>
        /// <param name="container">Stocke les dossiers</param>
        /// <param name="key">Entrée</param>
        public PackageDirectory(PackageDirectoriesTree container, IEntry key)
            : base(container, key)
        {
            // Builds the files container and events from child entries of this node's key. The
            // base constructor has already set Key.
            Files = new FilesContainer(this, Key.Property("files"));
            ExtendedDirectoryProperties = Key.Property("extended");
            Events = new InstallableObjectEvents(Key.Property("events"));
        }

        /// <summary>
        /// Nom du dossier
        /// </summary>
        public String Name
        {
            get
            {
                return Key.Name;
            }
        }

        /// <summary>
        /// Chemin courant de package
        /// </summary>
        public String FullPackagePath
        {
            get
            {
                // The path is taken relative to the tree's internal key, so it starts below the
                // tree root instead of at the database root.
                return Key.FullPathFrom(((PackageDirectoriesTree)Container).InternalKey, false);
            }
        }

        /// <summary>
        /// Chemin courant de package, au format [ItemPath]@Guid
        /// </summary>
        public String ComponentQualifiedFullPackagePath
        {
            get
            {
                // Appends the component Guid after an at sign, so identical paths in different
                // components stay distinct.
                return String.Format("{0}@{1}", FullPackagePath, Component.ComponentGuid);
            }
        }

        #region StateInformations

        /// <summary>
        /// Chemin cible
        /// </summary>
        public string TargetPath
        {
            get
            {
                // Null when no target path has been stored yet.
                return Get<String>("TargetPath", null);
            }
            set
            {
                Set<String>("TargetPath", value);
            }
        }

        /// <summary>
        /// Type de dossier
        /// </summary>
        public DirectoryType DirectoryType
        {
            get
            {
                return Get<DirectoryType>("DirectoryType", default(DirectoryType));
            }
            set
            {
                Set<DirectoryType>("DirectoryType", value);
            }
        }

        /// <summary>
        /// Nombres de fichiers
        /// </summary>
        public Int32 ItemsCount
        {
            // Counts only this node's files container, not subdirectories or their files.
            get
            {
                return Files.Count;
            }
        }

        /// <summary>
        /// Attributs du dossier
        /// </summary>
        public IOObjectAttributes Attributes
        {
            get
            {
                // Falls back to Normal when nothing is stored. The action and type properties fall
                // back to their enum's default value instead.
                return Get<IOObjectAttributes>("Attributes", IOObjectAttributes.Normal);
            }
            set
            {
                Set<IOObjectAttributes>("Attributes", value);
            }
        }

        /// <summary>
        /// Action d'installation
        /// </summary>
        public ObjectAction InstallAction
        {
            get
            {
                return Get<ObjectAction>("InstallAction", default(ObjectAction));
            }
            set
            {
                Set<ObjectAction>("InstallAction", value);
            }
        }

        public Package.Objects.ObjectAction UnInstallAction
        {
            get
            {
                return Get<ObjectAction>("UnInstallAction", default(ObjectAction));
            }
            set
            {
                Set<ObjectAction>("UnInstallAction", value);
            }
        }

        public Int32 InstallCount
        {
            get
            {
                // Stored counter that reads 0 when no value has been written.
                return Get<Int32>("InstallCount", 0);
            }
            set
            {
                Set<Int32>("InstallCount", value);
            }
        }
        #endregion
    }
}
