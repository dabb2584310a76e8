/*
 * Named container of external assembly action references. Keys are strings that map to entry names
 * unchanged, and each entry is wrapped in a new ExternalAssemblyActionReference.
 */
#region Using Directives
using System;

using Tortabex.Data;
using Tortabex.Data.Models;
#endregion

namespace Tortabex.Deployment.Package.ExternalAssemblyActions
{
    public class ExternalAssemblyActionReferenceList : DeletableContainerObject<string,ExternalAssemblyActionReference>
    {
        public ExternalAssemblyActionReferenceList(IEntry key) : base(key) { }

        public virtual string Name { get { return Key.Name; } }

        /// <summary>
        /// Draws random GUIDs until one is not already used as a key, then creates the entry
        /// through the indexer with its create flag set. The key is the GUID's default hyphenated
        /// string form.
        /// </summary>
        public ExternalAssemblyActionReference NewReference()
        {
            Guid id = Guid.Empty;

            do
            {
                id = Guid.NewGuid();
            }
            while (ItemExists(id.ToString()));

            return this[id.ToString(), true];
        }

        protected override string MapKeyForName(string name)
        {
            return name;
        }

        protected override string MapNameForKey(string key)
        {
            return key;
        }

        /// <summary>
        /// Empty keys are refused after the base checks.
        /// </summary>
        protected override void ValidateKey(string key)
        {
            base.ValidateKey(key);
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
        }

        protected override ExternalAssemblyActionReference ObjectForKey(string key, IEntry entry)
        {
            return new ExternalAssemblyActionReference(entry);
        }
    }
}
