/*
 * Container of assembly packs keyed by string. Names and keys map to each other unchanged, and
 * each entry is wrapped in a new AssemblyPack.
 */
#region Using Directives
using System;

using Tortabex.Data;
using Tortabex.Data.Models;
#endregion

namespace Tortabex.Deployment.Package.AssemblyPacks
{
    public class AssemblyPacksContainer : ContainerObject<string, AssemblyPack>
    {
        public AssemblyPacksContainer(IEntry key) : base(key) { }
        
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

            // Null or empty pack names are rejected once the base validation has passed.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
        }

        protected override AssemblyPack ObjectForKey(string key, IEntry entry)
        {
            return new AssemblyPack(entry);
        }
    }
}
