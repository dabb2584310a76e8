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
                directory = global::System.Environment.SystemDirectory;
            }
            else
            {
                directory = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData);
            }
            directory = string.Concat(directory, global::System.IO.Path.DirectorySeparatorChar, "ElleNia", global::System.IO.Path.DirectorySeparatorChar, "Configuration", global::System.IO.Path.DirectorySeparatorChar, "Runtime", global::System.IO.Path.DirectorySeparatorChar, "v2");
            return directory;
        }
    }
}
