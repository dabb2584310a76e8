/*
 * Named-value store over one data entry, used as the per-culture resource table: typed values and
 * blob streams are both fields of that entry.
 */
using Tortabex.Data;
using Tortabex.Data.Models;
using System;
using System.Collections.Generic;
using System.IO;


namespace Tortabex.Deployment.Package.Resources
{
    public class ResourceDictionary : DeletableKeyObject
    {
        public ResourceDictionary(IEntry key)
            : base(key)
        {
        }

        public Stream GetBlob(string key, bool canCreate = false)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            // With canCreate, the entry indexer is called with true so the field is obtained even
            // when it was absent; otherwise a missing field yields null rather than an exception.
            if (canCreate)
                return Key[key, true].BlobStream;
            
            IField f;
            if (Key.TryGetField(key, out f))
                return f.BlobStream;
            
            return null;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            return TryGet<T>(key, out value);
        }


        public T GetValue<T>(string key, T defaultValue = default(T))
        {
            return Get<T>(key, defaultValue);
        }


        public void SetValue<T>(string key, T value)
        {
            Set(key, value);
        }


        public IEnumerable<string> Keys
        {
            // Keys and Clear both work on the fields of this one entry, so they cover typed values
            // and blobs alike.
            get { return Key.GetFieldNames(); }
        }


        public void Clear()
        {
            Key.ClearFields();
        }
    }
}
