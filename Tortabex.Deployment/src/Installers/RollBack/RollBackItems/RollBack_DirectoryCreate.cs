/*
 * Rollback entry that undoes a directory creation: it holds the created path item and, when
 * executed, deletes that directory through the platform directories provider.
 */
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.OSAL.IO;
using System;

namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    class RollBack_DirectoryCreate : RollBack_ItemBase
    {
        public RollBack_DirectoryCreate(SystemPathItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            Item = item;
        }

        public SystemPathItem Item { get; private set; }

        public override string Description
        {
            get
            {
                return Item.TargetPath;
            }
        }

        /// <summary>
        /// For logs, both the path type and the target path are shown, while Description returns
        /// only the path.
        /// </summary>
        public override string ToString()
        {
            return string.Format("DirectoryCreate, Type:{0}, Path:{1}", Item.PathType, Item.TargetPath);
        }

        public override void Execute(RollBackProvider provider)
        {
            OSALProvider.PlatformProvider.DirectoriesProvider.DeleteDirectory(Item);
        }
    }
}
