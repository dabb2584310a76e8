/*
 * Rollback entry for a directory path. Executing it asks the platform directories provider to
 * create the directory named by the stored path item. Description and ToString both report the
 * target path, and ToString adds the path type.
 */
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.OSAL;
using Tortabex.Data;
using System;
using System.IO;

namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    /// <summary>
    /// Represent a directory to delete after rollBack
    /// </summary>
    class RollBack_DirectoryDelete : RollBack_ItemBase
    {
        private SystemPathItem _Item;

        /// <summary>
        /// The item representing directory to delete
        /// </summary>
        public SystemPathItem Item
        {
            get { return _Item; }
            private set { _Item = value; }
        }

        public RollBack_DirectoryDelete(SystemPathItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            Item = item;
        }

        #region RollBack_ItemBase Overrides

        public override string Description
        {
            get { return Item.TargetPath; }
        }

        public override string ToString()
        {
            return string.Format("DirectoryDelete, Type:{0}, Path:{1}", Item.PathType, Item.TargetPath);
        }

        /// <summary>
        /// The directory is created from Item alone; the provider argument is not used.
        /// </summary>
        public override void Execute(RollBackProvider provider)
        {
            OSALProvider.PlatformProvider.DirectoriesProvider.CreateDirectory(Item);
        }

        #endregion
    }
}
