using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Tortabex.Deployment.RuntimeManager.Helpers;
using Tortabex.Deployment.Common;
using System.Collections.Generic;
using System.Diagnostics;

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif

namespace Tortabex.Deployment.RuntimeManager.Client
{
    public static class RuntimeClient
    {
        static RuntimeClient()
        {
            AssemblyLocator.Init();
        }

        private static void LoadRuntimeCore(bool asAdmin, Version version, bool exige)
        {
            string baseDirectory = RuntimeBaseDirectoryGenerator.GetBaseDirectory(asAdmin);
            if (!Directory.Exists(baseDirectory))
            {
                throw new DirectoryNotFoundException(baseDirectory);
            }
            List<Version> loaderVersions = new List<Version>();
            foreach (string loaderFile in Directory.GetFiles(baseDirectory, "*.loader.dll"))
            {
                try
                {
                    string loaderName = Path.GetFileNameWithoutExtension(loaderFile);
                    string versionText = loaderName.Substring(0, loaderName.Length - ".loader".Length);
                    loaderVersions.Add(new Version(versionText));
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
            loaderVersions.Sort();
            if (loaderVersions.Count < 1)
                throw new InvalidOperationException("Aucun runtime trouvé");
            Assembly.LoadFile(Path.Combine(baseDirectory, loaderVersions[loaderVersions.Count - 1].ToString() + ".loader.dll"));
            LoadThroughManager(asAdmin, version, exige);
        }

        private static void LoadThroughManager(bool asAdmin, Version version, bool exige)
        {
            DeploymentRuntimeManager manager = DeploymentRuntimeManager.GetManager(asAdmin);
            if (exige)
                manager.LoadExact(version);
            else
                manager.Load(version);
        }

        public static void LoadRuntime(bool asAdmin, Version preferedVersion = null)
        {
            LoadRuntimeCore(asAdmin, preferedVersion, false);
        }

        public static void LoadExactRuntime(bool asAdmin, Version version)
        {
            LoadRuntimeCore(asAdmin, version, true);
        }

        /// <summary>
        /// Charge automatiquement un runtime en choississant les droits d'admin automatiquement. Pratique pour une architecture d'addin
        /// </summary>
        public static bool LoadRuntimeDefault(out bool loadedAsAdmin)
        {
            try
            {
                LoadRuntime(false);
                loadedAsAdmin = false;
                return true;
            }
            catch
            {
                try
                {
                    LoadRuntime(true);
                    loadedAsAdmin = true;
                    return true;
                }
                catch
                {
                    loadedAsAdmin = false;
                    return false;
                }
            }
        }
    }
}
