using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Tortabex.Deployment.Common
{
    /// <summary>
    /// Provides access to a cache of regex
    /// </summary>
    public class RegexManager
    {
        private Dictionary<string, Regex> _RegexCache;

        /// <summary>
        /// Get the item dictionary
        /// </summary>
        private Dictionary<string, Regex> RegexCache
        {
            get { return _RegexCache; }
            set { _RegexCache = value; }
        }

        /// <summary>
        /// Create a new instance of RegexManager class
        /// </summary>
        /// <param name="comparer"></param>
        public RegexManager(IEqualityComparer<string> comparer = null)
        {
            if (comparer == null)
                comparer = StringComparer.Ordinal;
            RegexCache = new Dictionary<string, Regex>(comparer);
        }

        public Regex Get(string format, RegexOptions options = RegexOptions.IgnoreCase)
        {
            if (string.IsNullOrEmpty(format))
                throw new ArgumentNullException("format");
            Regex res = null;
            // The options are part of the key, so the same pattern asked with other options gets
            // its own Regex.
            string key = (int)options + ":" + format;
            lock (RegexCache)
            {
                if (!RegexCache.TryGetValue(key, out res))
                {
                    res = new Regex(format, options);
                    RegexCache[key] = res;
                }
                // When more than 200 patterns are cached the whole cache is emptied, capping
                // memory; the regex just built is still returned.
                if (RegexCache.Count > 200)
                    RegexCache.Clear();
            }
            return res;
        }
    }
}
