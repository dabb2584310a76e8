// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.Collections.Generic;
using Tortabex.Data.Implementation;

namespace Tortabex.Data.Models
{
    /// <summary>A tree of nodes over child entries; the tree's own entry is the root node.</summary>
    public abstract class TreeObject<T> : KeyObject where T : TreeObject<T>.TreeItemObject
    {
        protected TreeObject(IEntry key)
            : base(key)
        {
        }

        /// <summary>Wraps a node entry.</summary>
        protected abstract T LoadObject(IEntry key);

        public T Root
        {
            get { return LoadObject(Key); }
        }

        public class TreeItemObject : DeletableKeyObject
        {
            public TreeItemObject(TreeObject<T> container, IEntry key)
                : base(key)
            {
                if (container == null)
                    throw new ArgumentNullException("container");
                Container = container;
            }

            protected TreeObject<T> Container { get; private set; }

            /// <summary>A snapshot of the child nodes in insertion order (properties excluded).</summary>
            public IEnumerable<T> Children
            {
                get
                {
                    var children = new List<T>();
                    foreach (var child in Entry.Of(Key).ChildItems())
                        children.Add(Container.LoadObject(child.Value));
                    return children;
                }
            }

            /// <summary>The node at a '/'-separated path below this one.</summary>
            public T Child(string name, bool canCreate = true)
            {
                return Container.LoadObject(Key.Child(name, canCreate));
            }

            public bool TryGetChild(string name, out T child)
            {
                IEntry entry;
                child = Key.TryGetChild(name, out entry) ? Container.LoadObject(entry) : null;
                return child != null;
            }
        }
    }
}
