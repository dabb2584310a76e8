// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using Tortabex.Data.Implementation;

namespace Tortabex.Data.Models
{
    /// <summary>Base of the typed wrappers around one entry.</summary>
    public class KeyObject
    {
        public KeyObject(IEntry key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            Key = key;
        }

        protected IEntry Key { get; set; }

        internal IEntry WrappedKey
        {
            get { return Key; }
        }

        /// <summary>The field's value, or <paramref name="defaultValue"/> when it is missing or empty.</summary>
        protected T Get<T>(string name, T defaultValue)
        {
            return GetField(Key, name, defaultValue);
        }

        protected void Set<T>(string name, T value)
        {
            Key[name, true].setValue(value);
        }

        /// <summary>True when the field exists, is not empty and decodes.</summary>
        protected bool TryGet<T>(string name, out T value)
        {
            value = default(T);
            IField field;
            if (!Key.TryGetField(name, out field) || ((Field)field).Length == 0)
                return false;
            try
            {
                value = field.getValue(default(T));
                return true;
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>Copies every named field of this entry onto the target entry, overwriting.</summary>
        public void ExportDefinedProperties(KeyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            foreach (var field in Entry.Of(Key).FieldItems())
                ((Field)target.Key[field.Key, true]).SetBytes(field.Value.ToArray());
        }

        internal static T GetField<T>(IEntry key, string name, T defaultValue)
        {
            IField field;
            return key.TryGetField(name, out field) ? field.getValue(defaultValue) : defaultValue;
        }
    }

    /// <summary>A wrapper whose entry can be removed from its parent.</summary>
    public class DeletableKeyObject : KeyObject
    {
        public DeletableKeyObject(IEntry key)
            : base(key)
        {
        }

        public virtual bool CanDelete
        {
            get { return true; }
        }

        /// <summary>Detaches the entry and its subtree from its parent, then raises <see cref="OnAfterDelete"/>.</summary>
        public virtual void Delete()
        {
            if (!CanDelete)
                throw new InvalidOperationException("This object cannot be deleted.");
            Entry.Of(Key).Detach();
            if (OnAfterDelete != null)
                OnAfterDelete(this, EventArgs.Empty);
        }

        public event EventHandler OnAfterDelete;
    }
}
