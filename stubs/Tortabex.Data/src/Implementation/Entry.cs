// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.Collections.Generic;

namespace Tortabex.Data.Implementation
{
    /// <summary>Name map kept in insertion order, matched ordinal case-insensitively, case preserved.</summary>
    internal sealed class NameMap<T> where T : class
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, T> map = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public int Count
        {
            get { return names.Count; }
        }

        public T Get(string name)
        {
            T value;
            map.TryGetValue(name, out value);
            return value;
        }

        public void Add(string name, T value)
        {
            map.Add(name, value);
            names.Add(name);
        }

        public void Remove(string name)
        {
            if (map.Remove(name))
                names.RemoveAt(IndexOf(name));
        }

        public void Rename(string oldName, string newName)
        {
            T value = map[oldName];
            int index = IndexOf(oldName);
            map.Remove(oldName);
            map.Add(newName, value);
            names[index] = newName;
        }

        public void Clear()
        {
            names.Clear();
            map.Clear();
        }

        public string[] Names()
        {
            return names.ToArray();
        }

        public List<KeyValuePair<string, T>> Items()
        {
            var items = new List<KeyValuePair<string, T>>(names.Count);
            foreach (string name in names)
                items.Add(new KeyValuePair<string, T>(name, map[name]));
            return items;
        }

        private int IndexOf(string name)
        {
            return names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The one implementation of <see cref="IEntry"/>.</summary>
    internal sealed class Entry : IEntry
    {
        private readonly NameMap<Entry> children = new NameMap<Entry>();
        private readonly NameMap<Entry> properties = new NameMap<Entry>();
        private readonly NameMap<Field> fields = new NameMap<Field>();
        private Field valueField;
        private Entry parent;
        private bool isProperty;
        private string name;

        /// <summary>Creates the root entry of a database.</summary>
        public Entry(IDatabase database)
        {
            Database = database;
            name = "";
        }

        private Entry(Entry parent, string name, bool isProperty)
        {
            Database = parent.Database;
            this.parent = parent;
            this.name = name;
            this.isProperty = isProperty;
        }

        public IDatabase Database { get; private set; }

        public static Entry Of(IEntry entry)
        {
            return (Entry)entry;
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value");
                if (parent == null)
                    throw new InvalidOperationException("The root entry cannot be renamed.");
                NameMap<Entry> siblings = isProperty ? parent.properties : parent.children;
                Entry other = siblings.Get(value);
                if (other != null && other != this)
                    throw new InvalidOperationException("An entry named '" + value + "' already exists.");
                siblings.Rename(name, value);
                name = value;
            }
        }

        // ---- children, literal names (used by the containers) ----

        public Entry FindChild(string childName)
        {
            return children.Get(childName);
        }

        public Entry GetOrCreateChild(string childName)
        {
            Entry child = children.Get(childName);
            if (child == null)
            {
                child = new Entry(this, childName, false);
                children.Add(childName, child);
            }
            return child;
        }

        public List<KeyValuePair<string, Entry>> ChildItems()
        {
            return children.Items();
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public List<KeyValuePair<string, Entry>> PropertyItems()
        {
            return properties.Items();
        }

        public List<KeyValuePair<string, Field>> FieldItems()
        {
            return fields.Items();
        }

        public Entry AddProperty(string propertyName)
        {
            var property = new Entry(this, propertyName, true);
            properties.Add(propertyName, property);
            return property;
        }

        public Field AddField(string fieldName)
        {
            var field = new Field(this);
            fields.Add(fieldName, field);
            return field;
        }

        /// <summary>Removes this entry and its whole subtree from its parent.</summary>
        public void Detach()
        {
            if (parent == null)
                return;
            (isProperty ? parent.properties : parent.children).Remove(name);
            parent = null;
        }

        // ---- IEntry ----

        public IEntry Child(string path, bool canCreate = true)
        {
            Entry current = this;
            foreach (string segment in SplitPath(path))
            {
                Entry next = current.children.Get(segment);
                if (next == null)
                {
                    if (!canCreate)
                        throw new KeyNotFoundException(path);
                    next = current.GetOrCreateChild(segment);
                }
                current = next;
            }
            return current;
        }

        public bool TryGetChild(string name, out IEntry child)
        {
            Entry current = this;
            foreach (string segment in SplitPath(name))
            {
                current = current.children.Get(segment);
                if (current == null)
                    break;
            }
            child = current;
            return current != null;
        }

        public bool ChildExists(string name)
        {
            IEntry child;
            return TryGetChild(name, out child);
        }

        public IEntry Property(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            return properties.Get(name) ?? AddProperty(name);
        }

        public IEnumerable<string> GetChildNames()
        {
            return children.Names();
        }

        public void ClearChildren()
        {
            foreach (var item in children.Items())
                item.Value.parent = null;
            children.Clear();
        }

        public string FullPath
        {
            get { return parent == null ? "/" : "/" + PathFrom(null); }
        }

        public string FullPathFrom(IEntry root, bool includeRoot)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            Entry top = Of(root);
            for (Entry e = this; e != top; e = e.parent)
            {
                if (e == null)
                    throw new ArgumentException("The entry is not below the given root.", "root");
            }
            string path = PathFrom(top);
            if (!includeRoot)
                return path;
            return path.Length == 0 ? top.Segment() : top.Segment() + "/" + path;
        }

        public IField ValueField
        {
            get { return valueField ?? (valueField = new Field(this)); }
        }

        public IField this[string fieldName, bool canCreate = true]
        {
            get
            {
                if (string.IsNullOrEmpty(fieldName))
                    throw new ArgumentNullException("fieldName");
                Field field = fields.Get(fieldName);
                if (field == null)
                {
                    if (!canCreate)
                        throw new KeyNotFoundException(fieldName);
                    field = AddField(fieldName);
                }
                return field;
            }
        }

        public bool FieldExists(string name)
        {
            return !string.IsNullOrEmpty(name) && fields.Get(name) != null;
        }

        public bool TryGetField(string name, out IField field)
        {
            field = string.IsNullOrEmpty(name) ? null : fields.Get(name);
            return field != null;
        }

        public IEnumerable<string> GetFieldNames()
        {
            return fields.Names();
        }

        public void ClearFields()
        {
            fields.Clear();
        }

        // ---- helpers ----

        /// <summary>Joined segments from below <paramref name="top"/> down to this entry; "" for top itself.</summary>
        private string PathFrom(Entry top)
        {
            var segments = new List<string>();
            for (Entry e = this; e != top && e.parent != null; e = e.parent)
                segments.Add(e.Segment());
            segments.Reverse();
            return string.Join("/", segments);
        }

        private string Segment()
        {
            return isProperty ? "@" + name : name;
        }

        private static string[] SplitPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
                throw new ArgumentNullException("path");
            return segments;
        }
    }
}
