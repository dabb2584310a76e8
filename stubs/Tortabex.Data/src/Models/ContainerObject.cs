// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using Tortabex.Data.Implementation;

namespace Tortabex.Data.Models
{
    /// <summary>
    /// Keyed collection over the children of <see cref="KeyObject.Key"/>, looked up by literal name.
    /// With <see cref="UsesCache"/>, the same key gives the same wrapper as long as it wraps the same entry.
    /// </summary>
    public abstract class ContainerObject<TKey, TObj> : KeyObject where TObj : KeyObject
    {
        protected ContainerObject(IEntry key)
            : base(key)
        {
            Cache = new Dictionary<TKey, TObj>(new NameComparer(this));
            UsesCache = true;
        }

        protected abstract TKey MapKeyForName(string name);

        protected abstract string MapNameForKey(TKey key);

        protected virtual void ValidateKey(TKey key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
        }

        protected abstract TObj ObjectForKey(TKey key, IEntry entry);

        public TObj this[TKey key, bool canCreate = true]
        {
            get
            {
                ValidateKey(key);
                string name = MapNameForKey(key);
                Entry entry = Entry.Of(Key).FindChild(name);
                if (entry == null)
                {
                    if (!canCreate)
                        throw new KeyNotFoundException(name);
                    entry = Entry.Of(Key).GetOrCreateChild(name);
                }
                return Wrap(key, entry);
            }
        }

        public IEnumerable<TObj> Items
        {
            get { return Entries.Select(e => e.Value).ToList(); }
        }

        public IEnumerable<TKey> Keys
        {
            get { return Entry.Of(Key).ChildItems().Select(c => MapKeyForName(c.Key)).ToList(); }
        }

        public IEnumerable<KeyValuePair<TKey, TObj>> Entries
        {
            get
            {
                var entries = new List<KeyValuePair<TKey, TObj>>();
                foreach (var child in Entry.Of(Key).ChildItems())
                {
                    TKey key = MapKeyForName(child.Key);
                    entries.Add(new KeyValuePair<TKey, TObj>(key, Wrap(key, child.Value)));
                }
                return entries;
            }
        }

        public int Count
        {
            get { return Entry.Of(Key).ChildCount; }
        }

        public bool ItemExists(TKey key)
        {
            ValidateKey(key);
            return Entry.Of(Key).FindChild(MapNameForKey(key)) != null;
        }

        public bool TryGetItem(TKey key, out TObj item)
        {
            ValidateKey(key);
            Entry entry = Entry.Of(Key).FindChild(MapNameForKey(key));
            item = entry == null ? null : Wrap(key, entry);
            return entry != null;
        }

        /// <summary>Removes every child entry and empties the cache.</summary>
        public void Clear()
        {
            Key.ClearChildren();
            Cache.Clear();
        }

        protected bool UsesCache { get; set; }

        protected Dictionary<TKey, TObj> Cache { get; private set; }

        private TObj Wrap(TKey key, Entry entry)
        {
            TObj item;
            if (UsesCache && Cache.TryGetValue(key, out item) && item.WrappedKey == entry)
                return item;
            item = ObjectForKey(key, entry);
            if (UsesCache)
                Cache[key] = item;
            return item;
        }

        /// <summary>Compares keys through their entry names, since key types may lack a usable GetHashCode.</summary>
        private sealed class NameComparer : IEqualityComparer<TKey>
        {
            private readonly ContainerObject<TKey, TObj> owner;

            public NameComparer(ContainerObject<TKey, TObj> owner)
            {
                this.owner = owner;
            }

            public bool Equals(TKey x, TKey y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(owner.MapNameForKey(x), owner.MapNameForKey(y));
            }

            public int GetHashCode(TKey key)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(owner.MapNameForKey(key));
            }
        }
    }

    public abstract class DeletableContainerObject<TKey, TObj> : ContainerObject<TKey, TObj> where TObj : KeyObject
    {
        protected DeletableContainerObject(IEntry key)
            : base(key)
        {
        }
    }
}
