/*
 * Applies one deployment package onto another, writable package as an additive overlay. For each
 * source product, the target product with the same GUID is looked up, and every part of the
 * product is then walked the same way. Each source item is matched in the target by its GUID, name
 * or id. It then gives its defined properties through ExportDefinedProperties, has its key-value
 * entries merged by the shared MergingManager and has its data streams copied. The walk only adds
 * or overwrites and removes nothing from the target. The target is fixed at construction and
 * reused by every ApplyTransform call.
 */
using Tortabex.Data.Common.Exceptions;
using Tortabex.Data.Models;
using Tortabex.Data.Models.Merging;
using Tortabex.Deployment.Package.CDs;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Directories;
using Tortabex.Deployment.Package.ExternalAssemblyActions;
using Tortabex.Deployment.Package.Features;
using Tortabex.Deployment.Package.Files;
using Tortabex.Deployment.Package.Medias;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Products;
using Tortabex.Deployment.Package.AssemblyPacks;
using System;
using System.Collections.Generic;

namespace Tortabex.Deployment.Package
{
    public class TransformPackageManager
    {
        public TransformPackageManager(DeploymentPackage target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            // A read-only target is refused up front because every transform step writes into it.
            if (target.ReadOnly)
                throw new ReadOnlyException("target");
            Target = target;
            DataMerger = new MergingManager();
        }

        private MergingManager DataMerger { get; set; }

        public DeploymentPackage Target { get; private set; }

        public void ApplyTransform(DeploymentPackage source)
        {
            // Applying a package onto itself is refused; the identity check runs before the null
            // check, which still catches a null source because Target is never null.
            if (source == Target)
                throw new InvalidOperationException("source == Target");
            if (source == null)
                throw new ArgumentNullException("source");

            Product target_Product;
            foreach (Product source_Product in source.Products.Items)
            {
                target_Product = Target.Products[source_Product.ProductGuid, true];

                 // Apply transform to Manifest's container
                DataMerger.Merge(source_Product.ExtendedContent, target_Product.ExtendedContent);

                // merge simple properties
                source_Product.ExportDefinedProperties(target_Product);

                // Components come first and the other parts follow; Conditions and CustomActions
                // both go through ApplyTransform_Actions because they share one container type.
                ApplyTransform_Components(source_Product.Components, target_Product.Components);
                // Features
                ApplyTransform_Features(source_Product.Features, target_Product.Features);
                // required product action assemblies
                ApplyTransform_Actions(source_Product.Conditions, target_Product.Conditions);
                // optional actions
                ApplyTransform_Actions(source_Product.CustomActions, target_Product.CustomActions);
                // Process Disks
                ApplyTransform_Disks(source_Product.Disks, target_Product.Disks);
                // Events
                ApplyTransform_Events(source_Product.Events, target_Product.Events);
                // AssemblyPacks
                ApplyTransform_AssemblyPacks(source_Product.ExternalAssemblies, target_Product.ExternalAssemblies);
                // Media
                ApplyTransform_Medias(source_Product.Medias, target_Product.Medias);
            }
        }

        private void ApplyTransform_Features(FeaturesContainerTree src, FeaturesContainerTree dst)
        {
            // The tree's own defined properties are exported before the nodes, which are then
            // walked from the two roots.
            src.ExportDefinedProperties(dst);
            ApplyTransform_Feature(src.Root, dst.Root);
        }

        private void ApplyTransform_Feature(Feature src, Feature dst)
        {
            // merge simple properties
            src.ExportDefinedProperties(dst);
            // merge container
            ApplyTransform_List<Guid>(src.IncludedComponents, dst.IncludedComponents);

            Feature child_dst;
            foreach (Feature child_src in src.Children)
            {
                // Children are matched by Id, and each pair is walked depth-first after the
                // parent's properties and included component GUIDs have been applied.
                child_dst = dst.Child(child_src.Id);
                ApplyTransform_Feature(child_src, child_dst);
            }
        }

        private void ApplyTransform_Medias(MediasContainer src, MediasContainer dst)
        {
            Media media_dst;
            foreach (Media media_src in src.Items)
            {
                // Media are matched by MediaId; defined properties are exported first, then the
                // properties entry is merged into the target's.
                media_dst = dst[media_src.MediaId, true];
                media_src.ExportDefinedProperties(media_dst);
                DataMerger.Merge(media_src.PropertiesKey, media_dst.PropertiesKey);
            }
        }

        private void ApplyTransform_AssemblyPacks(AssemblyPacksContainer src, AssemblyPacksContainer dst)
        {
            AssemblyPack ap_dst;
            AssemblyPackItem api_dst;

            foreach (AssemblyPack ap_src in src.Items)
            {
                ap_dst = dst[ap_src.Name, true];
                foreach (AssemblyPackItem api_src in ap_src.Items)
                {
                    // Items inside a pack are matched by name; their defined properties are
                    // exported and their data stream contents copied into the target item.
                    api_dst = ap_dst[api_src.Name];
                    api_src.ExportDefinedProperties(api_dst);
                    api_src.Data.CopyTo(api_dst.Data);
                }
            }
        }

        private void ApplyTransform_Events(InstallableObjectEvents src, InstallableObjectEvents dst)
        {
            // Events have no child items, so exporting their defined properties is the whole
            // transform.
            src.ExportDefinedProperties(dst);
        }

        private void ApplyTransform_Disks(CDsContainer src, CDsContainer dst)
        {
            CD cd_dst;
            foreach (CD cd_src in src.Items)
            {
                cd_dst = dst[cd_src.CDGuid, true];
                cd_src.ExportDefinedProperties(cd_dst);
            }
        }

        private void ApplyTransform_Actions(ExternalAssemblyActionReferenceListContainer src, ExternalAssemblyActionReferenceListContainer dst)
        {
            ExternalAssemblyActionReferenceList dst_reflist;

            ExternalAssemblyActionReference dst_ActionRef;

            foreach (ExternalAssemblyActionReferenceList src_Reflist in src.Items)
            {
                // Each reference list is matched by name, then each action reference within it by
                // name, and only the reference's defined properties are copied.
                dst_reflist = dst[src_Reflist.Name, true];
                foreach (ExternalAssemblyActionReference src_ActionRef in src_Reflist.Items)
                {
                    dst_ActionRef = dst_reflist[src_ActionRef.Name, true];

                    src_ActionRef.ExportDefinedProperties(dst_ActionRef);
                }
            }
        }

        private void ApplyTransform_Components(ComponentsContainer src, ComponentsContainer dst)
        {
            Component c_dst;
            foreach (Component c_src in src.Items)
            {
                // Components are matched by GUID; directories, events, extended properties and the
                // three dependency or log lists are then applied in turn.
                c_dst = dst[c_src.ComponentGuid, true];

                // Simple properties
                c_src.ExportDefinedProperties(c_dst);
                // paths
                ApplyTransform_Directories(c_src.Directories, c_dst.Directories);
                // Events
                ApplyTransform_Events(c_src.Events, c_dst.Events);
                // Container
                DataMerger.Merge(c_src.ExtendedComponentProperties, c_dst.ExtendedComponentProperties);
                // Lists
                ApplyTransform_List(c_src.ComponentDependencies, c_dst.ComponentDependencies);
                ApplyTransform_List(c_src.ProductDependencies, c_dst.ProductDependencies);
                ApplyTransform_List(c_src.SystemPathsLogs, c_dst.SystemPathsLogs);
            }
        }

        /// <summary>
        /// Every source value is passed to Add on the target list; target values that are absent
        /// from the source stay in place.
        /// </summary>
        private void ApplyTransform_List<T>(ListObject<T> src, ListObject<T> dst) where T : IEquatable<T>
        {
            foreach (T value in src)
                dst.Add(value);
        }

        private void ApplyTransform_Directories(PackageDirectoriesTree src, PackageDirectoriesTree dst)
        {
            ApplyTransform_Directory(src.Root, dst.Root);
        }

        private void ApplyTransform_Directory(PackageDirectory src, PackageDirectory dst)
        {
            // merge simple properties
            src.ExportDefinedProperties(dst);
            // child directories
            foreach (PackageDirectory pdir in src.Children)
            {
                // Child directories are matched by name and processed depth-first, before this
                // directory's events, extended properties and files.
                ApplyTransform_Directory(pdir, dst.Child(pdir.Name, true));
            }
            // Events
            ApplyTransform_Events(src.Events, dst.Events);
            // container
            DataMerger.Merge(src.ExtendedDirectoryProperties, dst.ExtendedDirectoryProperties);
            ApplyTransform_Files(src.Files, dst.Files);
        }

        private void ApplyTransform_Files(FilesContainer src, FilesContainer dst)
        {
            File file_dst;
            foreach (File file_src in src.Items)
            {
                // Files are matched by name within their directory, so a same-named source file
                // passes its properties, data stream, events and properties entry into the
                // existing target file.
                file_dst = dst[file_src.Name, true];
                // simple properties
                file_src.ExportDefinedProperties(file_dst);
                // Streams
                file_src.Data.CopyTo(file_dst.Data);
                // Events
                ApplyTransform_Events(file_src.Events, file_dst.Events);
                // Container
                DataMerger.Merge(file_src.PropertiesKey, file_dst.PropertiesKey);
            }
        }
    }
}
