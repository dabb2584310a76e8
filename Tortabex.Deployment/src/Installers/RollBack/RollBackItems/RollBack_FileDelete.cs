/*
 * Rollback step that restores a deleted file from a backup element stored in a media archive.
 * Execute loads the backup media and writes the element's blob back to the target path with the
 * saved attributes and properties. When DeleteBackupOnFinalize is set, the backup element is
 * removed after a successful restore in Execute, and also by Finalize.
 */
using System;
using System.IO;

using Tortabex.Data;
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Installers.Medias;
using Tortabex.Deployment.Package.Objects;

namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    internal class RollBack_FileDelete : RollBack_ItemBase
    {
        /// <summary>
        /// Target of the restore; its PathType and TargetPath decide where WriteFile writes.
        /// </summary>
        public SystemPathItem Item { get; private set; }
        public IOObjectAttributes FileAttributes { get; private set; }
        public IEntry FileProperties { get; private set; }

        public InstanceArchiveReference Backup { get; private set; }
        public bool DeleteBackupOnFinalize { get; private set; }

        public MediasLoader MediasLoader { get; private set; }

        /// <summary>
        /// item, backup and the media loader are required. file_attributes and file_properties are
        /// stored without checks and passed to WriteFile as given.
        /// </summary>
        public RollBack_FileDelete(SystemPathItem item, IOObjectAttributes file_attributes, IEntry file_properties, MediasLoader backupMediasLoader, InstanceArchiveReference backup, bool deleteBackupOnFinalize)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (backup == null)
                throw new ArgumentNullException("backup");

            if (backupMediasLoader == null)
                throw new ArgumentNullException("backupMediasLoader");

            this.Item = item;
            this.FileAttributes = file_attributes;
            this.FileProperties = file_properties;
            this.Backup = backup;
            this.MediasLoader = backupMediasLoader;
            this.DeleteBackupOnFinalize = deleteBackupOnFinalize;
        }

        #region Methods
        #region Implementation of RollBack_ItemBase
        public override string Description
        {
            get { return Item.TargetPath; }
        }

        public override string ToString()
        {
            return string.Format("FileDelete, Type:{0}, Path:{1}", Item.PathType, Item.TargetPath);
        }

        public override void Execute(RollBackProvider provider)
        {
            // Get the Media information
            ProductSourceMode sourceMode = MediasLoader.IsMediaEmbedded(Backup.mediaId) ? ProductSourceMode.Instance : ProductSourceMode.Installation;
            MediaLoaderItem mediaObject = MediasLoader.LoadMedia(Backup.mediaId, sourceMode, false);

            // Without the media the file cannot be restored, so the rollback fails with an error
            // naming the path and the backup reference.
            if (mediaObject == null)
                throw new InvalidOperationException(string.Format("RollBackError : MediaRef Not Found. FileType:{0} Path:{1} MediaId:{2} MediaElement:{3}", Item.PathType, Item.TargetPath, Backup.mediaId, Backup.elementId));

            // Get the content of the archive element
            var backup_element = mediaObject.Instance[Backup.elementId, false];
            // The stream is disposed in the finally block, so it is closed even when WriteFile
            // throws.
            Stream backup_stream = backup_element.OpenBlob(false);
            try
            {
                // Passes the element's PropertiesKey and the media's compression type along with
                // the saved attributes and properties.
                OSALProvider.PlatformProvider.SpecialIOProvider.WriteFile(Item.PathType, Item.TargetPath, FileAttributes, FileProperties, backup_stream, backup_element.PropertiesKey, mediaObject.Informations.CompressionType);
            }
            finally
            {
                if(backup_stream != null)
                    backup_stream.Dispose();
            }

            // Reached only after WriteFile returns, so a failed write keeps the backup.
            if (DeleteBackupOnFinalize)
            {
                // delete backup
                backup_element.Delete();
            }
        }

        /// <summary>
        /// Deletes the backup element when DeleteBackupOnFinalize is set, using the same media
        /// lookup as Execute. A missing media simply returns here instead of throwing.
        /// </summary>
        public override void Finalize(RollBackProvider provider)
        {
            if (DeleteBackupOnFinalize)
            {
                // Get the Media information
                ProductSourceMode sourceMode = MediasLoader.IsMediaEmbedded(Backup.mediaId) ? ProductSourceMode.Instance : ProductSourceMode.Installation;
                MediaLoaderItem mediaObject = MediasLoader.LoadMedia(Backup.mediaId, sourceMode, false);

                if (mediaObject == null)
                    return;

                // Get the content of the archive element
                var backup_element = mediaObject.Instance[Backup.elementId, false];

                // delete backup
                backup_element.Delete();
            }
        }
        #endregion
        #endregion
    }
}
