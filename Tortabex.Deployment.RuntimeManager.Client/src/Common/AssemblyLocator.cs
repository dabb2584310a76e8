using System;
using System.Collections.Generic;
using System.Reflection;

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif

namespace Tortabex.Deployment.Common
{
    internal static class AssemblyLocator
    {
        private static Dictionary<string, Assembly> assemblies;
        private static Dictionary<string, Assembly> softassemblies;

        public static void Init()
        {
            lock (sync)
            {
                if (!(assemblies != null && softassemblies != null))
                {
                    assemblies = new Dictionary<string, Assembly>();
                    softassemblies = new Dictionary<string, Assembly>();
                    AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                }
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly ass = null;
            // Loads on other threads write the maps, so each access holds the lock.
            lock (sync) assemblies.TryGetValue(args.Name, out ass);
            if (ass == null)
            {
                try
                {
                    AssemblyName assName = new AssemblyName(args.Name);
                    lock (sync) softassemblies.TryGetValue(assName.Name.ToLower(), out ass);
                }
                catch
                {
                }
            }
            return ass;
        }

        private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            Assembly ass = args.LoadedAssembly;
            lock (sync)
            {
                assemblies[ass.FullName] = ass;
                softassemblies[ass.GetName().Name.ToLower()] = ass;
            }
        }
        private static object sync = new object();
    }
}
