/*
 * Collects the files that make up the deployment runtime and installs them. EnumRuntimeFiles walks
 * assembly references breadth-first from two seed assemblies: the one holding DeploymentPackage
 * and the one holding the current platform provider. It gathers each assembly reached that is not
 * in the global assembly cache. InstallRuntime wraps that file list in FileInfo objects and passes
 * them to the runtime manager chosen by asAdmin.
 */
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
        public virtual string[] EnumRuntimeFiles(bool includeDebugInformations = true)
        {
            List<Assembly> assemblies = new List<Assembly>();
            Queue<Assembly> pending = new Queue<Assembly>();
            pending.Enqueue(typeof(DeploymentPackage).Assembly);
            pending.Enqueue(OSALProvider.CurrentProvider.CurrentPlatformProvider.GetType().Assembly);
            Assembly _currentAssembly, _referencedAssembly;
            while (pending.Count > 0)
            {
                _currentAssembly = pending.Dequeue();
                // Skipping assemblies already gathered stops reference cycles and shared
                // dependencies from being queued forever or listed twice.
                if (assemblies.Contains(_currentAssembly)) continue;
                assemblies.Add(_currentAssembly);
                foreach (var reference in _currentAssembly.GetReferencedAssemblies())
                {
                    _referencedAssembly = Assembly.Load(reference);
                    if (_referencedAssembly == null)
                    {
                        throw new MissingRuntimeReferenceException(reference.FullName);
                    }
                    else if (_referencedAssembly.GlobalAssemblyCache) continue;
                    pending.Enqueue(_referencedAssembly);
                }
            }
            List<string> files = new List<string>();
            string symbolsFile;
            foreach (var asm in assemblies)
            {
                files.Add(asm.Location);
                if (includeDebugInformations)
                {
                    // Symbols are looked for beside the assembly under the same base name and
                    // added only if that file exists; for example, C:\app\Core.dll gives
                    // C:\app\Core.pdb.
                    symbolsFile = Path.ChangeExtension(asm.Location, "pdb");
                    if (File.Exists(symbolsFile))
                        files.Add(symbolsFile);
                }
            }
            return files.ToArray();
        }

        public virtual void InstallRuntime(bool asAdmin, bool includeDebugInfo = true)
        {
            List<FileInfo> fileInfos = new List<FileInfo>();
            foreach (var f in EnumRuntimeFiles(includeDebugInfo))
            {
                fileInfos.Add(new FileInfo(f));
            }
            DeploymentRuntimeManager mgr = DeploymentRuntimeManager.GetManager(asAdmin);
            mgr.Install(fileInfos.ToArray());
        }
    }
}
