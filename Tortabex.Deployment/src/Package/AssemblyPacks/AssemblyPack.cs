/*
 * Container of assembly pack items keyed by strings that serve unchanged as entry names. The pack
 * also stores its main assembly name as a value, and its Name is the name of its own entry.
 */
using Tortabex.Data;
using Tortabex.Data.Models;
using System;

namespace Tortabex.Deployment.Package.AssemblyPacks
{
    /// <summary>
    /// Provides access to assembly packs
    /// </summary>
    public class AssemblyPack : DeletableContainerObject<string, AssemblyPackItem>
    {
        public AssemblyPack(IEntry key) : base(key) { }

        public string MainAssemblyName { get { return Get<string>("MainAssemblyName", null); } set { Set<string>("MainAssemblyName", value); } }

        public virtual string Name { get { return Key.Name; } }

        protected override string MapKeyForName(string name)
        {
            return name;
        }

        protected override string MapNameForKey(string key)
        {
            return key;
        }

        protected override void ValidateKey(string key)
        {
            base.ValidateKey(key);
            // Runs after the base check. For example, an empty string key throws
            // ArgumentNullException.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
        }

        protected override AssemblyPackItem ObjectForKey(string key, IEntry entry)
        {
            // Each item wraps only its child entry; the key is not passed to it.
            return new AssemblyPackItem(entry);
        }
    }
}
