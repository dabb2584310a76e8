/*
 * Reference to an external assembly action held in a data entry. The name is the entry's own name.
 * Sequence, assembly pack id and custom value are typed values read with defaults (0 or null) and
 * written back through the base class's Set.
 */
using System;
using Tortabex.Data;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.Package.ExternalAssemblyActions
{
    public class ExternalAssemblyActionReference : DeletableKeyObject
    {

        public ExternalAssemblyActionReference(IEntry key) : base(key) { }

        /// <summary>
        /// Virtual, so derived types can return another name. By default it returns the entry's
        /// name.
        /// </summary>
        public virtual String Name
        {
            get
            {
                return Key.Name;
            }
        }

        /// <summary>
        /// Séquence
        /// </summary>
        public Int32 Sequence
        {
            get
            {
                // Reads 0 when no sequence is stored.
                return Get<Int32>("Sequence", 0);
            }
            set
            {
                Set<Int32>("Sequence", value);
            }
        }

        /// <summary>
        /// AssemblyPackId
        /// </summary>
        public String AssemblyPackId
        {
            get
            {
                return Get<String>("AssemblyPackId", null);
            }
            set
            {
                Set<String>("AssemblyPackId", value);
            }
        }

        /// <summary>
        /// CustomValue
        /// </summary>
        public String CustomValue
        {
            get
            {
                return Get<String>("CustomValue", null);
            }
            set
            {
                Set<String>("CustomValue", value);
            }
        }
    }
}
