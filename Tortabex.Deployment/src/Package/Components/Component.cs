/*
 * Models one package component stored under its own entry. Scalar settings such as name, version,
 * disk space, installed flag and condition ids are stored values. Dependency lists, the directory
 * tree, extended properties, path logs and events are opened from fixed child paths in the
 * constructor. Its identity is the guid in the entry name, and changing it renames the entry and
 * updates the owning container's cache. The empty guid marks the root component, which can neither
 * be deleted nor renamed, and the per-instance selection flag reads as selected unless a false
 * bool is stored.
 */
using Tortabex.Deployment.Common.Data;
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.Package.Directories;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Data;
using Tortabex.Data.Models;
using System;

namespace Tortabex.Deployment.Package.Components
{
    /// <summary>
    /// Provides access to package components
    /// </summary>
    public class Component : InstancedDeletableKeyObject
    {
        private ComponentsContainer _ComponentsContainer;

        public ComponentsContainer ComponentsContainer
        {
            get { return _ComponentsContainer; }
            private set { _ComponentsContainer = value; }
        }

        private ListObject<Guid> _ComponentDependencies;

        public ListObject<Guid> ComponentDependencies
        {
            get { return _ComponentDependencies; }
            private set { _ComponentDependencies = value; }
        }

        private ListObject<Guid> _ProductDependencies;

        public ListObject<Guid> ProductDependencies
        {
            get { return _ProductDependencies; }
            private set { _ProductDependencies = value; }
        }

        private PackageDirectoriesTree _Directories;

        public PackageDirectoriesTree Directories
        {
            get { return _Directories; }
            private set { _Directories = value; }
        }

        private IEntry _ExtendedComponentProperties;

        public IEntry ExtendedComponentProperties
        {
            get { return _ExtendedComponentProperties; }
            private set { _ExtendedComponentProperties = value; }
        }

        public string InstallationConditionId { get { return Get<string>("InstallationConditionId", null); } set { Set<string>("InstallationConditionId", value); } }

        public string UnInstallationConditionId { get { return Get<string>("UnInstallationConditionId", null); } set { Set<string>("UnInstallationConditionId", value); } }

        public string UpdateConditionId { get { return Get<string>("UpdateConditionId", null); } set { Set<string>("UpdateConditionId", value); } }

        public bool InstanceSelected
        {
            // Reads true when no Selected value exists or when the stored value is not a bool. For
            // example, a stored string reads as selected, and only a stored false deselects.
            get
            {
                object val;
                if (InstanceProperties.TryGetValue("Selected", out val))
                {
                    if (val is bool)
                        return (bool)val;
                    else return true;
                }
                else return true;
            }
            set
            {
                // The setter always stores a bool, so any value written here reads back unchanged.
                InstanceProperties["Selected"] = value;
            }
        }

        private Objects.InstallableObjectEvents _Events;

        public Objects.InstallableObjectEvents Events
        {
            get { return _Events; }
            private set { _Events = value; }
        }

        private ListObject<SystemPathItem> _SystemPathsLogs;

        public ListObject<SystemPathItem> SystemPathsLogs
        {
            get { return _SystemPathsLogs; }
            private set { _SystemPathsLogs = value; }
        }

        private ListObject<Guid> _MediasDependencies;

        public ListObject<Guid> MediasDependencies
        {
            get { return _MediasDependencies; }
            private set { _MediasDependencies = value; }
        }

        public Component(ComponentsContainer componentsContainer, IEntry key) : base(key)
        {
            if (componentsContainer == null)
                throw new ArgumentNullException("componentsContainer");

            ComponentsContainer = componentsContainer;
            // Child paths are relative to this component's key. Dependencies sit under
            // dependencies/, data under content/, and events under events.
            ComponentDependencies = new ListObject<Guid>(Key.Child("dependencies/components"));
            ProductDependencies = new ListObject<Guid>(Key.Child("dependencies/products"));
            MediasDependencies = new ListObject<Guid>(Key.Child("dependencies/medias"));
            Directories = new PackageDirectoriesTree(this, Key.Child("content/directories"));
            ExtendedComponentProperties = Key.Child("content/properties");
            SystemPathsLogs = new ListObject<SystemPathItem>(Key.Child("content/paths"));
            Events = new InstallableObjectEvents(Key.Child("events"));
        }

        public Guid ComponentGuid
        {
            // Key.Name is parsed on every read; a name that is not a guid throws FormatException.
            get { return new Guid(Key.Name); }
            set
            {
                // Checks run in this order: the root component, whose guid is empty, cannot be
                // renamed; the new value cannot be empty; and a guid already present in the
                // container is rejected as a duplicate. Setting the current guid again changes
                // nothing.
                Guid oldKey = ComponentGuid;
                if (oldKey == Guid.Empty)
                    throw new InvalidOperationException("Impossible de supprimer le composant racine");
                if (value == Guid.Empty)
                    throw new ArgumentNullException("value");
                if (value != oldKey)
                {
                    if (ComponentsContainer.ItemExists(value))
                        throw new Common.Exceptions.DuplicateKeyException(string.Format("Un objet avec la clef {0} existe déjà", value));
                    // The entry is renamed first. The container's cache is then given the old and
                    // new keys so that it follows this same object.
                    Key.Name = value.ToString();
                    ComponentsContainer._CacheReplace(this, oldKey, value);
                }
            }
        }

        /// <summary>
        /// Only the root component, whose guid is empty, refuses deletion.
        /// </summary>
        public override bool CanDelete { get { return ComponentGuid != Guid.Empty; } }

        public string ComponentName { get { return Get<string>("ComponentName", null); } set { Set<string>("ComponentName", value); } }

        public string ComponentDescription { get { return Get<string>("ComponentDescription", null); } set { Set<string>("ComponentDescription", value); } }

        public Version ComponentVersion { get { return Get<Version>("ComponentVersion", null); } set { Set<Version>("ComponentVersion", value); } }

        public long ComponentRequiredDiskSpace { get { return Get<long>("ComponentRequiredDiskSpace", 0); } set { Set<long>("ComponentRequiredDiskSpace", value); } }

        public bool ComponentInstalled { get { return Get<bool>("ComponentInstalled", false); } set { Set<bool>("ComponentInstalled", value); } }

        /// <summary>
        /// Reads Replace when no value has been stored.
        /// </summary>
        public ComponentUpdateAction UpdateAction { get { return Get<ComponentUpdateAction>("UpdateAction", ComponentUpdateAction.Replace); } set { Set<ComponentUpdateAction>("UpdateAction", value); } }

        public int ComponentContentStepCount { get { return Get<int>("ComponentContentStepCount", 0); } set { Set<int>("ComponentContentStepCount", value); } }
    }
}
