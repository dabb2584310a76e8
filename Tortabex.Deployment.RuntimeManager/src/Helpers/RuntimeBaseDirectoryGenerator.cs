/*
 * Builds the base directory for installed runtimes: the system directory for administrators,
 * otherwise the current user's application data folder, followed by a fixed subpath ending in v2.
 */
using System;
using System.IO;

namespace Tortabex.Deployment.RuntimeManager.Helpers
{
    static class RuntimeBaseDirectoryGenerator
    {

        public static string GetBaseDirectory(bool isAdministrator)
        {
            string rootDir = "";
            if (isAdministrator) rootDir = Environment.SystemDirectory;
            else rootDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // The parts are joined with the platform separator; no directory is created here.
            rootDir = rootDir + Path.DirectorySeparatorChar + "ElleNia" + Path.DirectorySeparatorChar + "Configuration" + Path.DirectorySeparatorChar + "Runtime" + Path.DirectorySeparatorChar + "v2";

            return rootDir;
        }
    }
}
