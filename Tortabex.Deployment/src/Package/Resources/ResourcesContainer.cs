/*
 * Holds localized resources as one ResourceDictionary per culture, each stored as a child entry
 * named after the culture, with the invariant culture under a fixed name. Value, string and blob
 * lookups try CurrentCulture first and then fall back to the invariant dictionary, but only when
 * CurrentCulture is not itself invariant. Parse replaces {res:key} tokens by calling GetString,
 * which reads through GetValue. MapKeyForName and MapNameForKey translate between culture objects
 * and child entry names for the base container.
 */
using Tortabex.Data;
using Tortabex.Data.Models;
using Tortabex.Data.Models.Merging;
using Tortabex.Deployment.Common;
using Tortabex.Deployment.Package.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tortabex.Deployment.Package.Resources
{
    public class ResourcesContainer : ContainerObject<DeploymentCultureInfo, ResourceDictionary>
    {
        private const string InvariantCultureKeyName = "-default-";


        // THIS MUST NOT BE USED IN AN INSTALLATION, ONLY FOR DOCUMENTATION PURPOSE!
        private static TemporaryDatabase AsCachedDatabase { get; set; }

        private static readonly object asCachedSync = new object();

        /// <summary>
        /// The static database is created once under the lock and then shared by every call; each
        /// call merges this container's entry into a fresh instance key and returns a new container
        /// over that key.
        /// </summary>
        public ResourcesContainer AsCached()
        {
            lock (asCachedSync)
            {
                if (AsCachedDatabase == null)
                    AsCachedDatabase = new TemporaryDatabase();
            }
            IEntry target = AsCachedDatabase.GenerateInstanceKey();

            MergingManager mm = new MergingManager();
            mm.Merge(Key, target);

            return new ResourcesContainer(target);
        }


        public DeploymentCultureInfo CurrentCulture { get; set; }

        public DeploymentCultureInfo[] AvailableCultures { get; private set; }

        public ResourcesContainer(IEntry key)
            : base(key)
        {
            CurrentCulture = DeploymentCultureInfo.InvariantCulture;
            RegexManager = new RegexManager(null);
            // AvailableCultures is filled here once; children added later appear only after
            // another RefreshAvailableCultures call.
            RefreshAvailableCultures();
        }

        public void RefreshAvailableCultures()
        {
            List<DeploymentCultureInfo> cultures = new List<DeploymentCultureInfo>();
            foreach (string childName in Key.GetChildNames())
            {
                try
                {
                    // A child name for which building a DeploymentCultureInfo throws is skipped by
                    // the empty catch; the invariant entry is left out by a case-insensitive
                    // match.
                    if (!InvariantCultureKeyName.Equals(childName, StringComparison.OrdinalIgnoreCase))
                        cultures.Add(new DeploymentCultureInfo(childName));
                }
                catch { }
            }
            AvailableCultures = cultures.ToArray();
        }


        private RegexManager RegexManager { get; set; }

        public string Parse(string content)
        {
            string resourceKey;

            if (!string.IsNullOrEmpty(content))
            {
                // Matches "{res:" followed by any characters other than a closing brace and then
                // "}", ignoring case.
                System.Text.RegularExpressions.Regex regex = RegexManager.Get(@"{res:([^\}])*}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                System.Text.RegularExpressions.MatchCollection mc = regex.Matches(content);

                foreach (System.Text.RegularExpressions.Match m in mc)
                {
                    // Strips the prefix and the closing brace: "{res:Title}" has length 11, so
                    // Substring(5, 11 - 1 - 5) yields "Title".
                    resourceKey = m.Value.Substring("{res:".Length, m.Value.Length - 1 - "{res:".Length);
                    // Replace swaps every occurrence of the token at once; a key with no value
                    // yields an empty string, so its token is removed from the text.
                    content = content.Replace(m.Value, GetString(resourceKey));
                }
            }
            return content;
        }

        public string GetString(string key, params object[] args)
        {
            // A null or empty key is returned as given, with no lookup and no trace output.
            if (string.IsNullOrEmpty(key))
                return key;

            string res = GetValue<string>(key, "");

            if (!string.IsNullOrEmpty(res))
            {
                // Placeholders are replaced by position: the value "Copy {0} to {1}" with args
                // "a.txt" and "b" becomes "Copy a.txt to b", and a null argument becomes empty
                // text.
                for (int c = 0; c < args.Length; c++)
                {
                    res = res.Replace("{" + c.ToString() + "}", (args[c] != null) ? args[c].ToString() : "");
                }
            }

            Trace.WriteLine(string.Format("String: {0} | {1}", key, res));
            return res;
        }

        public T GetValue<T>(string key, T defaultValue = default(T))
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            // try using CurrentCulture
            ResourceDictionary dictionary;
            T value;
            if (TryGetItem(CurrentCulture, out dictionary))
            {
                if (dictionary.TryGetValue<T>(key, out value))
                {
                    return value;
                }
            }

            // Only a named culture falls back; when CurrentCulture is invariant, its dictionary
            // was already tried above and defaultValue is returned.
            if (!string.IsNullOrEmpty(CurrentCulture.Name))
            {
                // fallback to Invariant
                if (TryGetItem(DeploymentCultureInfo.InvariantCulture, out dictionary))
                {
                    if (dictionary.TryGetValue<T>(key, out value))
                    {
                        return value;
                    }
                    else
                        return defaultValue;
                }
                else
                    return defaultValue;
            }
            else
                return defaultValue;


        }

        public Stream GetBlob(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            ResourceDictionary dictionary;

            if (TryGetItem(CurrentCulture, out dictionary))
            {
                // A blob missing from the current culture's dictionary falls through to the
                // invariant dictionary, in the same order as GetValue.
                Stream blob = dictionary.GetBlob(key);
                if (blob != null)
                    return blob;
            }

            // fallback to Invariant
            if (!string.IsNullOrEmpty(CurrentCulture.Name))
            {
                if (TryGetItem(DeploymentCultureInfo.InvariantCulture, out dictionary))
                {
                    return dictionary.GetBlob(key);
                }
                else
                    return null;
            }
            else
                return null;

        }

        protected override DeploymentCultureInfo MapKeyForName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            // The two mappings are inverses: "-default-" in any letter case gives the invariant
            // culture, and a culture with an empty name is stored under "-default-".
            if (InvariantCultureKeyName.Equals(name, StringComparison.OrdinalIgnoreCase))
                return DeploymentCultureInfo.InvariantCulture;
            else
                return new DeploymentCultureInfo(name);
        }

        protected override void ValidateKey(DeploymentCultureInfo key)
        {
            base.ValidateKey(key);
            if (key == null)
                throw new ArgumentNullException("key");
        }

        protected override string MapNameForKey(DeploymentCultureInfo key)
        {
            return string.IsNullOrEmpty(key.Name) ? InvariantCultureKeyName : key.Name;
        }

        protected override ResourceDictionary ObjectForKey(DeploymentCultureInfo key, IEntry entry)
        {
            return new ResourceDictionary(entry);
        }
    }
}
