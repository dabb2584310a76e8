using System;
using System.IO;
using System.Linq;

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif

namespace Tortabex.Deployment.RuntimeManager.Helpers
{
    internal static class RuntimeBaseDirectoryGenerator
    {
        public static string GetBaseDirectory(bool isAdministrator)
        {
            string directory = "";
            if (isAdministrator)
            {
                directory = Environment.SystemDirectory;
            }
            else
            {
                directory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            directory = string.Concat(directory, Path.DirectorySeparatorChar, "ElleNia", Path.DirectorySeparatorChar, "Configuration", Path.DirectorySeparatorChar, "Runtime", Path.DirectorySeparatorChar, "v2");
            return directory;
        }
    }
}
