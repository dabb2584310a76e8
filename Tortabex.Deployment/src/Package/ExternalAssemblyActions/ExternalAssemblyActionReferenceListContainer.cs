/*
 * Container of external assembly action reference lists. Each is keyed by a non-empty string used
 * unchanged as its entry name, and each list is built from its child entry alone.
 */
using Tortabex.Data;
using Tortabex.Data.Models;
using System;

namespace Tortabex.Deployment.Package.ExternalAssemblyActions
{
    /// <summary>
    /// Provides access to external assembly action list
    /// </summary>
    public class ExternalAssemblyActionReferenceListContainer : ContainerObject<string, ExternalAssemblyActionReferenceList>
    {
        public ExternalAssemblyActionReferenceListContainer(IEntry key) : base(key) { }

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
            // Runs after the base check, so null and empty keys are both rejected with
            // ArgumentNullException.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
        }

        protected override ExternalAssemblyActionReferenceList ObjectForKey(string key, IEntry entry)
        {
            // The key is not passed to the list; it is reached only through its entry.
            return new ExternalAssemblyActionReferenceList(entry);
        }
    }
}
