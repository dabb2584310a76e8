/*
 * Expands path templates and checks, creates and deletes paths that are either file-system
 * directories or registry-style keys, chosen by each item's DirectoryType. FormatPath replaces
 * "{name}" placeholders, matched case-insensitively, in three passes: the caller's context
 * variables, then the environment snapshot taken at construction, then the
 * Environment.SpecialFolder names. A later pass also expands placeholders that an earlier pass
 * brought in through a value. Items that are not UnixStyle go to RegistryUtils.Provider, and
 * derived classes supply SplitPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Tortabex.Deployment.Common;
using Tortabex.Deployment.OSAL.CommonLogic.Utils;
using Tortabex.Deployment.OSAL.Interfaces;
using Tortabex.Deployment.OSAL.IO;
using Environment = System.Environment;

namespace Tortabex.Deployment.OSAL.CommonLogic.Providers
{
    public abstract class BaseIODirectoriesProvider : IIODirectoriesProvider
    {
        #region Constructors and Destructor

        /// <summary>
        /// Creates the helpers and both case-insensitive dictionaries before filling the
        /// special-folder cache, because LoadSystemConstPathsCache writes into
        /// SystemConstPathsToString. The environment is captured once here and stays fixed until
        /// RefreshEnvironmentVariablesCache runs.
        /// </summary>
        public BaseIODirectoriesProvider()
        {
            RegexManager                  = new RegexManager();
            EnvironmentVariablesCache     = Environment.GetEnvironmentVariables();
            SystemConstPathsToString      = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            RegisteredVariables           = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            LoadSystemConstPathsCache();
        }

        #endregion

        #region Properties

        #region Interface Tortabex.Deployment.OSAL.Interfaces.IIODirectoriesProvider

        public virtual string[] AvailableVariables
        {
            // Lists environment variable names first, then special-folder names; a name found in
            // both lists appears twice, and registered variables are not included.
            get
            {
                var retVal = new List<string>();

                foreach (string variable in EnvironmentVariablesCache.Keys)
                    retVal.Add(variable);

                foreach (string variable in SystemConstPathsToString.Keys)
                    retVal.Add(variable);

                return retVal.ToArray();
            }
        }

        #endregion

        #region Protected


        /// <summary>
        /// Case-insensitive name-to-value store, filled by AddRegisteredVariable and emptied by
        /// RemoveRegisteredVariable.
        /// </summary>
        protected virtual Dictionary<string, string> RegisteredVariables { get; set; }

        #endregion

        #endregion

        #region Interface Tortabex.Deployment.OSAL.Interfaces.IIODirectoriesProvider

        /// <summary>
        /// Returns an empty string for null or empty input. Context variables are applied first, so
        /// they win over an environment variable of the same name: with HOME mapped to /srv,
        /// "{HOME}/{Desktop}" becomes "/srv/" followed by the Desktop folder path. A null
        /// dictionary only skips that pass.
        /// </summary>
        public virtual string FormatPath(string PathFmt, Dictionary<string,string> ContextVariables)
        {
            if(string.IsNullOrEmpty(PathFmt)) return string.Empty;

            if (ContextVariables != null)
            {
                foreach (var ph in ContextVariables)
                    ReplaceElem( ref PathFmt, ph.Key, ph.Value );
            }

            return ParseSystemPaths( PathFmt );
        }

        /// <summary>
        /// Adding a name that already exists, in any letter case, overwrites its value; a null
        /// value is stored as given.
        /// </summary>
        public virtual void AddRegisteredVariable(string variable, string value)
        {
            if(string.IsNullOrEmpty(variable)) throw new ArgumentNullException(nameof(variable));

            RegisteredVariables[variable] = value;
        }

        public virtual void RemoveRegisteredVariable(string variable)
        {
            if(string.IsNullOrEmpty(variable)) throw new ArgumentNullException(nameof(variable));

            // Removing a name that is not present does nothing.
            RegisteredVariables.Remove(variable);
        }

        /// <summary>
        /// For UnixStyle items, deletes the directory only when it exists and holds no files or
        /// subdirectories, and reports success by checking that it is gone; any exception yields
        /// false. Other types delete a registry key, and exceptions there also become false.
        /// </summary>
        public virtual bool DeleteDirectory(SystemPathItem path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));

            if (path.PathType == DirectoryType.UnixStyle)
            {
                try
                {
                    if (IsDirectoryEmpty(path.TargetPath))
                    {
                        Directory.Delete(path.TargetPath);
                        return !Directory.Exists(path.TargetPath);
                    }

                    return false;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    return RegistryUtils.Provider.DeleteKey(path.TargetPath);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A missing directory counts as not empty, so DeleteDirectory reports false for a path
        /// that does not exist.
        /// </summary>
        protected virtual bool IsDirectoryEmpty(string path)
        {
            if(string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));

            if (Directory.Exists(path))
            {
                string[] fsi_names = Directory.GetFiles(path);
                if (fsi_names == null || fsi_names.Length == 0)
                {
                    fsi_names = Directory.GetDirectories(path);
                    if (fsi_names == null || fsi_names.Length == 0)
                        return true; 
                    else
                        return false;
                }
                else
                    return false;
            }
            
            return false;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parents and succeeds on an existing
        /// directory; unlike DeleteDirectory, exceptions are not caught here.
        /// </summary>
        public virtual bool CreateDirectory(SystemPathItem path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (path.PathType == DirectoryType.UnixStyle)
                return Directory.CreateDirectory(path.TargetPath).Exists;

            return RegistryUtils.Provider.CreateKey(path.TargetPath);
        }

        public virtual bool DirectoryExists(SystemPathItem path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (path.PathType == DirectoryType.UnixStyle)
                return Directory.Exists(path.TargetPath);

            return RegistryUtils.Provider.KeyExists(path.TargetPath);
        }

        /// <summary>
        /// Both supported types return the platform separator; any other type throws
        /// NotSupportedException.
        /// </summary>
        public virtual string GetDirectorySeparator(DirectoryType parts_type)
        {
            switch (parts_type)
            {
                case DirectoryType.UnixStyle:
                    return Path.DirectorySeparatorChar.ToString();

                case DirectoryType.UnixStyleHive:
                    return Path.DirectorySeparatorChar.ToString();
            }

            throw new NotSupportedException(parts_type.ToString());
        }

        public abstract string[] SplitPath(string path, DirectoryType directoryType);

        /// <summary>
        /// Items that are not UnixStyle are checked as registry values rather than keys.
        /// </summary>
        public virtual bool FileExists(SystemPathItem path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));

            if (path.PathType == DirectoryType.UnixStyle)
                return File.Exists(path.TargetPath);

            return RegistryUtils.Provider.ValueExists(path.TargetPath);
        }

        #endregion

        #region Private

        protected virtual RegexManager RegexManager { get; set; }
        protected virtual IDictionary EnvironmentVariablesCache { get; set; }
        protected virtual Dictionary<string,string> SystemConstPathsToString { get; set; }

        protected virtual void LoadSystemConstPathsCache()
        {
            SystemConstPathsToString.Clear();
            // Enum names are used as placeholder names, e.g. "{Desktop}"; every name of a shared
            // value is one, as "{Personal}" and "{MyDocuments}". Folders unavailable on this system
            // map to an empty string, so their placeholders are replaced with nothing.
            foreach (string name in Enum.GetNames(typeof(Environment.SpecialFolder)))
            {
                SystemConstPathsToString[name] = Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), name));
            }
        }

        protected virtual string ParseSystemConstPaths(string path)
        {
            foreach (var kvp in SystemConstPathsToString)
            {
                ReplaceElem(ref path, kvp.Key, kvp.Value);
            }

            return path;
        }

        /// <summary>
        /// Leaves null or empty paths unchanged. The plain substring test on the key, without
        /// braces, is a cheap filter, so only paths that contain the name reach the regex. The
        /// regex then replaces each "{key}" regardless of case and escapes regex characters in the
        /// key, as in "ProgramFiles(x86)".
        /// </summary>
        protected virtual void ReplaceElem(ref string path, string key, string value)
        {
            if (path != null && path != "")
            {
                if (path.IndexOf(key, StringComparison.OrdinalIgnoreCase) > - 1)
                {
                    var re = RegexManager.Get(@"\{"+Regex.Escape(key)+@"\}", RegexOptions.IgnoreCase);
                    path = re.Replace(path,value);
                }
            }
        }

        /// <summary>
        /// Reads the cached snapshot, so a variable set after construction is not seen until
        /// RefreshEnvironmentVariablesCache runs; special folders are applied after the environment
        /// variables.
        /// </summary>
        protected virtual string ParseSystemPaths(string path)
        {
            var all_variables = EnvironmentVariablesCache;

            foreach (string variable in all_variables.Keys)
                ReplaceElem(ref path, variable, (string)all_variables[variable]);

            path = ParseSystemConstPaths(path);
            return path;
        }

        protected virtual void RefreshEnvironmentVariablesCache()
        {
            EnvironmentVariablesCache = Environment.GetEnvironmentVariables();
        }

        public virtual bool SupportGetDiskFreeSpace => true;

        /// <summary>
        /// Uses the first character of the path root as the drive name, for example "C" for
        /// "C:\data". Any failure, including the empty root of a relative path, returns -1 instead
        /// of throwing.
        /// </summary>
        public virtual long GetDiskFreeSpace(string path)
        {
            if(string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));

            try
            {
                var start_path = Path.GetPathRoot(path);
                var di         = new DriveInfo(start_path[0].ToString());
                return di.AvailableFreeSpace;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Builds a fixed folder chain under the application data folder and returns it with a
        /// trailing separator; the directory itself is not created.
        /// </summary>
        public virtual string GetLogsDirectory()
        {
            var logs_root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            logs_root = logs_root + Path.DirectorySeparatorChar + "ElleNia" + Path.DirectorySeparatorChar + "Configuration" +
                        Path.DirectorySeparatorChar + "Products" + Path.DirectorySeparatorChar + "v2" + Path.DirectorySeparatorChar + 
                        "Logs" + Path.DirectorySeparatorChar;
            return logs_root;
        }

        #endregion
    }
}
