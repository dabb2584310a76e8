namespace Tortabex.Deployment.OSAL.Windows.Providers
{
    #region Usings
    using System.Collections.Generic;
    using System.IO;
    using Tortabex.Deployment.OSAL.CommonLogic.Providers;
    using Tortabex.Deployment.OSAL.IO;
    #endregion

    /// <summary>
    /// Directories of the file system and of the registry, both separated by the platform's
    /// directory separator.
    /// </summary>
    public class DirectoriesProvider : BaseIODirectoriesProvider
    {
        /// <summary>
        /// Splits a path into its directories; parts[0] is the root (a drive such as "C:", a hive,
        /// or "" for a path starting with the separator) and is kept even when empty. Joined with
        /// GetDirectorySeparator the parts give the path back.
        /// </summary>
        public override string[] SplitPath(string path, DirectoryType directoryType)
        {
            if (string.IsNullOrEmpty(path))
                return new string[0];

            string[] parts = path.Split(Path.DirectorySeparatorChar);
            List<string> result = new List<string>();
            result.Add(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                    result.Add(parts[i]);
            }
            return result.ToArray();
        }
    }
}
