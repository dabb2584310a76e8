/*
 * Reads, writes and deletes Windows registry keys and values addressed by one path string whose
 * first segment names the hive. ParseRegistryKey splits a path into a hive and a subkey path, and
 * ParseValueName splits off the last segment as a value name. The public methods combine these
 * with OpenSubKey, CreateSubKey or DeleteSubKey and close each key they open before returning.
 * WriteValue and ReadValue convert between the package's RegistryValueKind and the native kinds,
 * using the same pairing in both directions. One shared instance is exposed through Provider.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics;
using Tortabex.Deployment.Package.Objects;
using RegistryValueKind = Tortabex.Deployment.Package.Objects.RegistryValueKind;

namespace Tortabex.Deployment.OSAL.CommonLogic.Utils
{
    public class RegistryUtils
    {
        /// <summary>
        /// Set once by the static constructor; because the constructor is private, this is the only
        /// instance.
        /// </summary>
        public static RegistryUtils Provider { get; private set; }

        static RegistryUtils()
        {
            Provider = new RegistryUtils();
        }

        /// <summary>
        /// Maps both short and long hive names, case-insensitively, to the predefined root keys, so
        /// "hklm" and "HKEY_LOCAL_MACHINE" resolve to the same hive.
        /// </summary>
        private Dictionary<string, RegistryKey> RegistryRoots { get; set; }

        /// <summary>
        /// Index i here and in ShortRootNames names the same hive; for example, index 0 is the
        /// local machine hive in both arrays.
        /// </summary>
        public readonly string[] LongRootNames = {
                                                     "HKEY_LOCAL_MACHINE",
                                                     "HKEY_CURRENT_USER",
                                                     "HKEY_CLASSES_ROOT",
                                                     "HKEY_CURRENT_CONFIG",
                                                     "HKEY_USERS"
                                                 };

        public readonly string[] ShortRootNames = {
                                                      "HKLM",
                                                      "HKCU",
                                                      "HKCR",
                                                      "HKCC",
                                                      "HKU"
                                                  };
        private RegistryUtils()
        {
            RegistryRoots = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase);
            RegistryRoots["HKLM"] = Registry.LocalMachine;
            RegistryRoots["HKEY_LOCAL_MACHINE"] = Registry.LocalMachine;
            RegistryRoots["HKCU"] = Registry.CurrentUser;
            RegistryRoots["HKEY_CURRENT_USER"] = Registry.CurrentUser;
            RegistryRoots["HKCR"] = Registry.ClassesRoot;
            RegistryRoots["HKEY_CLASSES_ROOT"] = Registry.ClassesRoot;
            RegistryRoots["HKCC"] = Registry.CurrentConfig;
            RegistryRoots["HKEY_CURRENT_CONFIG"] = Registry.CurrentConfig;
            RegistryRoots["HKU"] = Registry.Users;
            RegistryRoots["HKEY_USERS"] = Registry.Users;
        }

        /// <summary>
        /// Splits at the first directory separator, which is a backslash on Windows:
        /// "HKLM\Software\App" gives hive LocalMachine and localPath "Software\App". With no
        /// separator, or nothing after it, as in "HKCU" or "HKCU\", localPath is empty. An unknown
        /// hive name throws KeyNotFoundException.
        /// </summary>
        private void ParseRegistryKey(string originalPath, out RegistryKey hive, out string localPath)
        {
            if (string.IsNullOrEmpty(originalPath))
                throw new ArgumentNullException("originalPath");
            int offsetSlash = originalPath.IndexOf(System.IO.Path.DirectorySeparatorChar);
            // A separator at index 0 is not taken as a split point, so the whole string is then
            // treated as the hive name.
            string _root = originalPath.Substring(0, offsetSlash > 0 ? offsetSlash : originalPath.Length);
            if (string.IsNullOrEmpty(_root))
                throw new ArgumentNullException(string.Format("path:hive @ {0}", originalPath));
            if (!RegistryRoots.TryGetValue(_root, out hive))
                throw new KeyNotFoundException(string.Format("hive:{0} @ {1}", _root, originalPath));
            // The +1 skips the separator itself; the bound check stops Substring from running past
            // the end when the path stops at, or right after, the hive name.
            localPath = _root.Length + 1 < originalPath.Length ? originalPath.Substring(_root.Length + 1) : string.Empty;
            Trace.WriteLine(string.Format("ParseRegistryKey: {0} --> {1} | {2}", originalPath, hive.Name, localPath));
        }

        /// <summary>
        /// Returns the hive key itself when the path names only a hive; otherwise returns null when
        /// the subkey does not exist.
        /// </summary>
        private RegistryKey OpenSubKey(string path, bool writable)
        {
            RegistryKey _hive;
            string _path;
            ParseRegistryKey(path, out _hive, out _path);
            if (string.IsNullOrEmpty(_path))
                return _hive;
            return _hive.OpenSubKey(_path, writable);
        }

        /// <summary>
        /// Opens the subkey if it exists, or creates it along with any missing parents; a hive-only
        /// path yields the hive.
        /// </summary>
        private RegistryKey CreateSubKey(string path)
        {
            RegistryKey _hive;
            string _path;
            ParseRegistryKey(path, out _hive, out _path);
            if (string.IsNullOrEmpty(_path))
                return _hive;
            return _hive.CreateSubKey(_path);
        }

        /// <summary>
        /// A hive-only path deletes nothing, and a missing subkey is ignored because
        /// throwOnMissingSubKey is false; a key that still has subkeys makes the registry API
        /// throw.
        /// </summary>
        private void DeleteSubKey(string path)
        {
            RegistryKey _hive;
            string _path;
            ParseRegistryKey(path, out _hive, out _path);
            if (!string.IsNullOrEmpty(_path))
            {
                _hive.DeleteSubKey(_path, false);
            }
        }

        public bool KeyExists(string path)
        {
            RegistryKey _key = OpenSubKey(path, false);
            if (_key == null)
                return false;
            _key.Close();
            return true;
        }

        /// <summary>
        /// A missing key counts as empty; an existing key is empty only when it has no subkeys and
        /// no values.
        /// </summary>
        public bool IsEmptyKey(string path)
        {
            if (!KeyExists(path))
                return true;
            RegistryKey _key = OpenSubKey(path, false);
            if (_key == null)
                return true;
            using (_key)
            {
                if (_key.SubKeyCount > 0 || _key.ValueCount > 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Splits at the last separator: "HKCU\Software\App\Version" gives key "HKCU\Software\App"
        /// and value "Version". A path ending in a separator yields an empty value name, which the
        /// registry API takes as the key's default value.
        /// </summary>
        private void ParseValueName(string path, out string key, out string value)
        {
            int lastSlash = path.LastIndexOf(Path.DirectorySeparatorChar);
            if (lastSlash == (path.Length - 1))
            {
                //special case : path is terminated by \
                value = string.Empty;
                key = path;
            }
            else
            {
                value = path.Substring(lastSlash + 1);
                key = path.Substring(0, lastSlash);
            }
            Trace.WriteLine(string.Format("ParseValueName: {0} --> {1} | {2}", path, key, value));
        }

        /// <summary>
        /// Value names are compared case-insensitively; an empty path or a missing key gives false
        /// rather than an exception.
        /// </summary>
        public bool ValueExists(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            string _keyname, _valuename;
            ParseValueName(path, out _keyname, out _valuename);
            RegistryKey _key = OpenSubKey(_keyname, false);
            if (_key == null) return false;
            try
            {
                foreach (var sn in _key.GetValueNames())
                {
                    if (string.Equals(sn, _valuename, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
            finally
            {
                _key.Close();
            }
        }
        /// <summary>
        /// Returns true when the key is absent or was deleted, and false when it still has subkeys
        /// or values or the deletion throws, so only empty keys are removed.
        /// </summary>
        public bool DeleteKey(string path)
        {
            if (KeyExists(path))
            {
                if (!IsEmptyKey(path))
                    return false;
                try
                {
                    this.DeleteSubKey(path);
                    return true;
                }
                catch (Exception e)
                {
                    Trace.Write(e);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any failure to open or create, such as an unknown hive name or denied access, is traced
        /// and reported as false; the returned key is closed at once.
        /// </summary>
        public bool CreateKey(string path)
        {
            try
            {
                using (RegistryKey _reg = this.CreateSubKey(path))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// The key must already exist, since it is opened rather than created. reg_obj is cast to
        /// the type that matches kind; for example, Int32 expects an int stored as a DWORD, so a
        /// mismatched object throws InvalidCastException before anything is written. The key is
        /// closed in finally even when writing throws.
        /// </summary>
        public void WriteValue(string target_file_name, object reg_obj, RegistryValueKind kind)
        {
            if (string.IsNullOrEmpty(target_file_name))
                throw new ArgumentNullException("target_file_name");
            string _keyname, _valuename;
            ParseValueName(target_file_name, out _keyname, out _valuename);
            RegistryKey _key = OpenSubKey(_keyname, true);
            if (_key == null)
                throw new KeyNotFoundException(_keyname);
            try
            {
                switch (kind)
                {
                    case RegistryValueKind.String:
                        _key.SetValue(_valuename, (string)reg_obj, Microsoft.Win32.RegistryValueKind.String);
                        break;
                    case RegistryValueKind.ExpandString:
                        _key.SetValue(_valuename, (string)reg_obj, Microsoft.Win32.RegistryValueKind.ExpandString);
                        break;
                    case RegistryValueKind.Bin:
                        _key.SetValue(_valuename, (byte[])reg_obj, Microsoft.Win32.RegistryValueKind.Binary);
                        break;
                    case RegistryValueKind.Int32:
                        _key.SetValue(_valuename, (int)reg_obj, Microsoft.Win32.RegistryValueKind.DWord);
                        break;
                    case RegistryValueKind.Strings:
                        _key.SetValue(_valuename, (string[])reg_obj, Microsoft.Win32.RegistryValueKind.MultiString);
                        break;
                    case RegistryValueKind.Int64:
                        _key.SetValue(_valuename, (long)reg_obj, Microsoft.Win32.RegistryValueKind.QWord);
                        break;
                    case RegistryValueKind.None:
                    default:
                        throw new NotSupportedException(kind.ToString());
                }
            }
            finally
            {
                _key.Close();
            }
        }

        /// <summary>
        /// Deletes the value named by the last path segment; the key must already exist, and the
        /// registry API throws if the value does not.
        /// </summary>
        public void DeleteValue(string target_file_name)
        {
            if (string.IsNullOrEmpty(target_file_name))
                throw new ArgumentNullException("target_file_name");
            string _keyname, _valuename;
            ParseValueName(target_file_name, out _keyname, out _valuename);
            RegistryKey _key = OpenSubKey(_keyname, true);
            if (_key == null)
                throw new KeyNotFoundException(_keyname);
            try
            {
                _key.DeleteValue(_valuename);
            }
            finally
            {
                _key.Close();
            }
        }

        /// <summary>
        /// Maps each native kind back to the package kind that WriteValue pairs with it and returns
        /// the value as the matching CLR type, so a value that was read can be written back
        /// unchanged with the kind reported. A missing value throws KeyNotFoundException.
        /// </summary>
        public object ReadValue(string target_file_name, out RegistryValueKind kind)
        {
            if (!ValueExists(target_file_name))
                throw new KeyNotFoundException(target_file_name);
            if (string.IsNullOrEmpty(target_file_name))
                throw new ArgumentNullException("target_file_name");
            string _keyname, _valuename;
            ParseValueName(target_file_name, out _keyname, out _valuename);
            RegistryKey _key = OpenSubKey(_keyname, false);
            if (_key == null)
                throw new KeyNotFoundException(_keyname);
            try
            {
                Microsoft.Win32.RegistryValueKind nativeKind = _key.GetValueKind(_valuename);
                switch (nativeKind)
                {
                    case Microsoft.Win32.RegistryValueKind.Binary:
                        kind = RegistryValueKind.Bin;
                        return (byte[])_key.GetValue(_valuename);
                    case Microsoft.Win32.RegistryValueKind.DWord:
                        kind = RegistryValueKind.Int32;
                        return (int)_key.GetValue(_valuename);
                    case Microsoft.Win32.RegistryValueKind.ExpandString:
                        kind = RegistryValueKind.ExpandString;
                        // Kept unexpanded, so writing it back with its kind gives the same value.
                        return (string)_key.GetValue(_valuename, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    case Microsoft.Win32.RegistryValueKind.MultiString:
                        kind = RegistryValueKind.Strings;
                        return (string[])_key.GetValue(_valuename);
                    case Microsoft.Win32.RegistryValueKind.QWord:
                        kind = RegistryValueKind.Int64;
                        return (long)_key.GetValue(_valuename);
                    case Microsoft.Win32.RegistryValueKind.String:
                        kind = RegistryValueKind.String;
                        return (string)_key.GetValue(_valuename);
                    // Native kinds with no package counterpart, including Unknown, throw
                    // NotSupportedException.
                    case Microsoft.Win32.RegistryValueKind.Unknown:
                    default:
                        throw new NotSupportedException(nativeKind.ToString());
                }
            }
            finally
            {
                _key.Close();
            }
        }


    }
}
