using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.OSAL.Interfaces;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.RuntimeManager;

namespace Tortabex.Deployment.OSAL.CommonLogic.Providers
{
    public class BaseRuntimeComponentsManager : IRuntimeComponentsManager
    {
        /// <summary>
        /// Walks references breadth-first from the package assembly and the current platform
        /// provider's assembly; GAC assemblies are skipped along with everything they reference.
        /// </summary>
        public virtual string[] EnumRuntimeFiles(bool includeDebugInformations = true)
        {
            List<Assembly> asses = new List<Assembly>();
            Queue<Assembly> nxt = new Queue<Assembly>();
            nxt.Enqueue(typeof(DeploymentPackage).Assembly);
            nxt.Enqueue(OSALProvider.CurrentProvider.CurrentPlatformProvider.GetType().Assembly);
            Assembly _currentAssembly, _referencedAssembly;
            while (nxt.Count > 0)
            {
                _currentAssembly = nxt.Dequeue();
                // Shared references reach the queue more than once; this check keeps each assembly
                // listed once and ends the walk on reference cycles.
                if (asses.Contains(_currentAssembly)) continue;
                asses.Add(_currentAssembly);
                foreach (var ass in _currentAssembly.GetReferencedAssemblies())
                {
                    // Assembly.Load throws when a reference cannot be resolved, so the
                    // missing-reference exception here is only a fallback.
                    _referencedAssembly = Assembly.Load(ass);
                    if (_referencedAssembly == null)
                    {
                        throw new MissingRuntimeReferenceException(ass.FullName);
                    }
                    else if (_referencedAssembly.GlobalAssemblyCache) continue;
                    nxt.Enqueue(_referencedAssembly);
                }
            }
            List<string> rest = new List<string>();
            string _psFile;
            foreach (var asm in asses)
            {
                rest.Add(asm.Location);
                if (includeDebugInformations)
                {
                    // A symbols file sits next to its assembly with the same base name, e.g.
                    // Foo.dll gives Foo.pdb; absent ones are simply left out.
                    _psFile = Path.ChangeExtension(asm.Location, "pdb");
                    if (File.Exists(_psFile))
                        rest.Add(_psFile);
                }
            }
            return rest.ToArray();
        }

        /// <summary>
        /// asAdmin picks which runtime manager installs the files; the file list comes from
        /// EnumRuntimeFiles.
        /// </summary>
        public virtual void InstallRuntime(bool asAdmin, bool includeDebugInfo = true)
        {
            List<FileInfo> nfi = new List<FileInfo>();
            foreach (var f in EnumRuntimeFiles(includeDebugInfo))
            {
                nfi.Add(new FileInfo(f));
            }
            DeploymentRuntimeManager mgr = DeploymentRuntimeManager.GetManager(asAdmin);
            mgr.Install(nfi.ToArray());
        }
    }
}
