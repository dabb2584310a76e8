// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using Tortabex.Data.Implementation;

namespace Tortabex.Data
{
    /// <summary>An in-memory database that is never saved.</summary>
    public class TemporaryDatabase : IDatabase
    {
        private readonly Entry root;

        public TemporaryDatabase()
        {
            root = new Entry(this);
        }

        /// <summary>Returns a new, empty, uniquely named top-level entry.</summary>
        public IEntry GenerateInstanceKey()
        {
            lock (root)
                return root.GetOrCreateChild(Guid.NewGuid().ToString());
        }

        public bool EnsureSafeState { get; set; }

        public long SourceSize
        {
            get { return 0; }
        }
    }
}
