/*
 * Loads assembly packs from a product's external assemblies into the current AppDomain and
 * collects the condition and custom-action providers they export. LoadPack reads each CLR-loadable
 * item of a pack from its media, together with a matching .pdb when the pack has one, and loads it
 * from bytes. It takes the item whose LocalRelativePath equals the pack's MainAssemblyName as the
 * main assembly. ProcessMainAssembly then instantiates every public concrete class in that
 * assembly marked with DeploymentClassAttribute. Results are cached per pack id, so later calls
 * append the same instances instead of loading again.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using Tortabex.Deployment.Installers.Medias;
using Tortabex.Deployment.Installers.Packages;

using Tortabex.Deployment.ExternalActions;
using Tortabex.Deployment.Package.AssemblyPacks;
#endregion

namespace Tortabex.Deployment.Installers.ExternalActions
{
    public class AssemblyPacksManager
    {
        public ExternalActionsManager ExternalActionsManager { get; private set; }
        /// <summary>
        /// Maps a pack id to the provider instances created for it. Keys compare
        /// case-insensitively, so "Pack" and "pack" share one entry.
        /// </summary>
        private Dictionary<string, RunningAssemblyEntry> RunningAssemblies { get; set; }

        public ProductInstallationPackage Product { get { return ExternalActionsManager.Product; } }

        public AssemblyPacksManager(ExternalActionsManager externalActionsManager)
        {
            if (externalActionsManager == null)
                throw new ArgumentNullException("externalActionsManager");

            ExternalActionsManager = externalActionsManager;
            RunningAssemblies = new Dictionary<string, RunningAssemblyEntry>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends the pack's providers to the caller's lists, so conditions and actions must not
        /// be null.
        /// </summary>
        public void LoadPack(string id, List<IExternalConditionsProvider> conditions, List<IExternalCustomActionsProvider> actions)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");

            RunningAssemblyEntry ent = null;

            // Only the first call for an id loads anything. A failure before the entry is stored
            // leaves no cache entry, so the next call loads again, while assemblies already loaded
            // stay in the AppDomain.
            if (!RunningAssemblies.TryGetValue(id, out ent))
            {
                AssemblyPack pack = ExternalActionsManager.Product.DefaultProduct.ExternalAssemblies[id];
                Assembly main_asm = null;

                foreach (AssemblyPackItem file in pack.Items)
                {
                    // Items without ClrLoad are not loaded as assemblies. A .pdb is read only
                    // through GetAssemblyData, for its assembly.
                    if (file.ClrLoad)
                    {
                        byte[] assembly_data, assembly_pdb;

                        GetAssemblyData(id, pack, file, out assembly_data, out assembly_pdb);

                        Assembly asm = null;

                        // Symbols are passed only when a sibling .pdb item exists in the pack.
                        if (assembly_pdb == null)
                            asm = Assembly.Load(assembly_data);
                        else
                            asm = Assembly.Load(assembly_data, assembly_pdb);

                        // check for the correct main assembly
                        if (file.LocalRelativePath.Equals(pack.MainAssemblyName, StringComparison.OrdinalIgnoreCase))
                            main_asm = asm;
                    }
                }

                // No loaded item matched MainAssemblyName, so the pack is rejected and nothing is
                // cached for it.
                if (main_asm == null)
                    throw new InvalidDataException(string.Format("MainAssemblyNotFound AssemblyPack@{0}, MainAssemblyName:{1}", id, pack.MainAssemblyName));

                ent = new RunningAssemblyEntry();

                // load exported deployment objects
                ProcessMainAssembly(ent, main_asm);

                // The entry is stored only after ProcessMainAssembly returns, so a pack whose
                // processing threw is never cached.
                RunningAssemblies[id] = ent;
            }

            // Cached instances are appended on every call. Calling twice with the same lists adds
            // the same objects twice.
            conditions.AddRange(ent.conditions);
            actions.AddRange(ent.actions);
        }

        /// <summary>
        /// Finds the pdb by swapping the item's extension. For example, an item named Actions.dll
        /// is paired with Actions.pdb if the pack contains an item of that name. pdb stays null
        /// otherwise.
        /// </summary>
        private void GetAssemblyData(string id, AssemblyPack pack, AssemblyPackItem file, out byte[] asm, out byte[] pdb)
        {
            // check to see if there is a pdb with the same name as the file
            string pdb_file_name = Path.ChangeExtension(file.Name, ".pdb");
            AssemblyPackItem pdb_file = null;

            if (pack.ItemExists(pdb_file_name))
                pdb_file = pack[pdb_file_name];

            // load assembly data
            GetFileRawData(id, file.Name, file.Data, out asm);
            pdb = null;

            if (pdb_file != null)
                GetFileRawData(id, pdb_file.Name, pdb_file.Data, out pdb);
        }

        /// <summary>
        /// Loads the media holding the referenced element, in Instance mode once the product is
        /// installed and Installation mode otherwise. It then copies the element's blob, passed
        /// through WriteStream with the media's compression type, into a new byte array.
        /// </summary>
        private void GetFileRawData(string id, string name, Tortabex.Deployment.Package.Objects.ArchiveReference file_data_reference, out byte[] data)
        {
            // Load assembly data
            MediaLoaderItem mediaObject = Product.MediasLoader.LoadMedia(file_data_reference.MediaId, (Product.InstalledProduct != null) ?  ProductSourceMode.Instance : ProductSourceMode.Installation, false);
            // The message names the media id and an AssemblyPack@id\name path to identify the
            // missing element.
            if (mediaObject == null) throw new InvalidDataException(string.Format("MediaNotFound Id:{0} FileRef:{1}\\{2}", file_data_reference.MediaId, "AssemblyPack@" + id, name));
            var fileObj = mediaObject.Instance[file_data_reference.ElementId, false];

            using (var mem_data = new MemoryStream())
            {
                using (var f = fileObj.OpenBlob(false))
                    OSAL.OSALProvider.PlatformProvider.SpecialIOProvider.WriteStream(mem_data, Tortabex.Deployment.OSAL.IO.IOObjectAttributes.Archive, null, f, null, mediaObject.Informations.CompressionType);
                // The array is sized from the stream length and the stream is rewound before
                // reading. One Read call fills it, because a MemoryStream returns every available
                // byte.
                data = new byte[mem_data.Length];
                mem_data.Position = 0;
                mem_data.Read(data, 0, data.Length);
                mem_data.SetLength(0);
            }
        }

        /// <summary>
        /// Creates one instance per exported non-abstract class that carries
        /// DeploymentClassAttribute or a subclass of it, inherited attributes included. Each such
        /// class needs a public parameterless constructor for Activator.CreateInstance. An object
        /// implementing both provider interfaces is added to both lists.
        /// </summary>
        private void ProcessMainAssembly(RunningAssemblyEntry entry, Assembly mainAssembly)
        {
            Type[] types = mainAssembly.GetExportedTypes();
            foreach (var t in types)
            {
                if (t.IsClass && !t.IsAbstract)
                {
                    Attribute[] tAtts = Attribute.GetCustomAttributes(t, true);

                    foreach (var att in tAtts)
                    {
                        if (typeof(DeploymentClassAttribute).IsAssignableFrom(att.GetType()))
                        {
                            // found a correct type
                            object asm_obj = Activator.CreateInstance(t);

                            if (asm_obj is IExternalConditionsProvider)
                                entry.conditions.Add((IExternalConditionsProvider)asm_obj);

                            if (asm_obj is IExternalCustomActionsProvider)
                                entry.actions.Add((IExternalCustomActionsProvider)asm_obj);

                            // Stops at the first matching attribute, so a class with several
                            // deployment attributes is still created only once.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provider instances for one pack, shared by every LoadPack call for that id.
        /// </summary>
        private class RunningAssemblyEntry
        {
            public List<IExternalConditionsProvider> conditions = new List<IExternalConditionsProvider>();
            public List<IExternalCustomActionsProvider> actions = new List<IExternalCustomActionsProvider>();
        }
    }
}
