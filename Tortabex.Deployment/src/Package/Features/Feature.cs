/*
 * A node in the features tree, holding its title, description, selection defaults, required disk
 * space and the GUIDs of the components it includes. Whether the feature is selected for this
 * instance is stored in the product's InstanceProperties, under "FeatureSelection." followed by
 * the key's full path. When nothing is stored there, SelectedByDefault is used. Deleting the
 * feature also clears that stored selection.
 */
#region Using Directives
using System;
using System.Collections.Generic;

using Tortabex.Data;
using Tortabex.Data.Models;

using Tortabex.Deployment.OSAL.IO;
#endregion

namespace Tortabex.Deployment.Package.Features
{
    public class Feature : TreeObject<Feature>.TreeItemObject
    {
        #region Properties
        public ListObject<Guid> IncludedComponents { get; private set; }

        public IEntry PropertiesKey { get; private set; }
        #endregion

        public Feature(FeaturesContainerTree container, IEntry key)
            : base(container, key)
        {
            // Component GUIDs live in the key's content property, and extra settings in its
            // properties property.
            this.IncludedComponents = new ListObject<Guid>(base.Key.Property("content"));
            this.PropertiesKey = base.Key.Property("properties");
        }

        public string Id
        {
            get { return base.Key.Name; }
        }

        public string Title
        {
            get { return base.Get("Title", ""); }
            set { base.Set("Title", value); }
        }

        public string Description
        {
            get { return base.Get("Description", ""); }
            set { base.Set("Description", value); }
        }

        public bool Selectable
        {
            get { return Get("Selectable", true); }
            set { Set("Selectable", value); }
        }

        public bool SelectedByDefault
        {
            get { return Get("SelectedByDefault", true); }
            set { Set("SelectedByDefault", value); }
        }

        public long RequiredDiskSpace
        {
            get { return Get<long>("RequiredDiskSpace", 0); }
            set { Set("RequiredDiskSpace", value); }
        }

        public bool InstanceSelected
        {
            get
            {
                object ret;

                // A stored value must be a bool, because it is unboxed with a cast. Any other type
                // throws InvalidCastException.
                if (((FeaturesContainerTree)Container).Product.InstanceProperties.TryGetValue("FeatureSelection." + base.Key.FullPath, out ret))
                    return (bool)ret;

                return SelectedByDefault;
            }
            // An override is stored even when it equals SelectedByDefault, so later changes to the
            // default no longer affect this feature.
            set { ((FeaturesContainerTree)Container).Product.InstanceProperties["FeatureSelection." + base.Key.FullPath] = value; }
        }

        /// <summary>
        /// Removes the instance selection before deleting, so no entry stays behind for this path.
        /// </summary>
        public override void Delete()
        {
            ((FeaturesContainerTree)Container).Product.InstanceProperties.Remove("FeatureSelection." + base.Key.FullPath);
            base.Delete();
        }
    }
}
