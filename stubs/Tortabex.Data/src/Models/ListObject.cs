// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tortabex.Data.Models
{
    /// <summary>An ordered list stored as fields "0", "1", … of its entry; no de-duplication.</summary>
    public class ListObject<T> : IEnumerable<T> where T : IEquatable<T>
    {
        private readonly IEntry key;

        public ListObject(IEntry key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            this.key = key;
        }

        public void Add(T value)
        {
            int index = key.GetFieldNames().Count();
            while (key.FieldExists(index.ToString()))
                index++;
            key[index.ToString(), true].setValue(value);
        }

        public bool Contains(T value)
        {
            foreach (T item in this)
            {
                if (EqualityComparer<T>.Default.Equals(item, value))
                    return true;
            }
            return false;
        }

        public void Clear()
        {
            key.ClearFields();
        }

        /// <summary>Enumerates a snapshot of the items in insertion order.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            var items = new List<T>();
            foreach (string name in key.GetFieldNames())
                items.Add(key[name].getValue(default(T)));
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
