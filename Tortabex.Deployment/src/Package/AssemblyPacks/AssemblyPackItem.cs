/*
 * Wraps one stored file of an assembly pack. Its name is the key name, Data points to the archived
 * content under the data child entry, and LocalRelativePath and ClrLoad are read from the entry's
 * values.
 */
#region Using Directives

using Tortabex.Data;
using Tortabex.Data.Models;

using Tortabex.Deployment.Package.Objects;
#endregion

namespace Tortabex.Deployment.Package.AssemblyPacks
{
    public class AssemblyPackItem : DeletableKeyObject
    {
        public ArchiveReference Data { get; private set; }

        public AssemblyPackItem(IEntry key)
            : base(key)
        {
            Data = new ArchiveReference(key.Child("data"));
        }

        public virtual string Name { get { return Key.Name; } }

        public string LocalRelativePath
        {
            get { return Get<string>("LocalRelativePath", null); }
            set { Set("LocalRelativePath", value); }
        }

        /// <summary>
        /// Defaults to false, so an item is loaded as an assembly only when the flag is set
        /// explicitly.
        /// </summary>
        public bool ClrLoad
        {
            get { return Get<bool>("ClrLoad", false); }
            set { Set("ClrLoad", value); }
        }
    }
}
