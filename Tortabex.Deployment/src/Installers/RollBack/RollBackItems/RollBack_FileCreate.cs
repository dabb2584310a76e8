/*
 * Rollback entry for a file path. Executing it deletes the file at the stored path through the
 * platform special IO provider, passing along the file properties captured at construction.
 * Description reports the target path, and ToString also gives the path type.
 */
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.OSAL;
using Tortabex.Data;
using System;
using System.IO;

namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    /// <summary>
    /// Represent a file to delete after roolback
    /// </summary>
    class RollBack_FileCreate : RollBack_ItemBase
    {
        private SystemPathItem _Item;

        /// <summary>
        /// The item representing file to delete
        /// </summary>
        public SystemPathItem Item
        {
            get { return _Item; }
            private set { _Item = value; }
        }

        private IEntry _FileProperties;

        public IEntry FileProperties
        {
            get { return _FileProperties; }
            private set { _FileProperties = value; }
        }

        public RollBack_FileCreate(SystemPathItem item, IEntry file_properties)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            Item = item;
            // file_properties is not checked, so it may be null; it is handed unchanged to
            // DeleteFile.
            FileProperties = file_properties;
        }

        #region RollBack_ItemBase Overrides

        public override string Description
        {
            get { return Item.TargetPath; }
        }

        public override string ToString()
        {
            return string.Format("FileCreate, Type:{0}, Path:{1}", Item.PathType, Item.TargetPath);
        }

        public override void Execute(RollBackProvider provider)
        {
            // The path type and target path both come from Item; the provider argument is not
            // used.
            OSALProvider.PlatformProvider.SpecialIOProvider.DeleteFile(Item.PathType, Item.TargetPath, FileProperties);
        }

        #endregion
    }
}
