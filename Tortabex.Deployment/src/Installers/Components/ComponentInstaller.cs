/*
 * Installs or removes one component of a product by running its directory tree through three
 * passes. The public entry points resolve the product and the component. They return true when the
 * component is already in the requested state, and they gate the work on the component's install
 * or uninstall condition. GenericComponentAction lists the directories breadth-first and lets
 * directory custom actions choose each directory's action. It then processes the directories, runs
 * the after steps, flips ComponentInstalled and records the new state with the rollback provider.
 * Cancellation is checked before each directory in every pass, and progress advances once per
 * directory per pass.
 */
using System;
using System.Collections.Generic;
using Tortabex.Deployment.Package.Directories;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Medias;
using Tortabex.Deployment.Installers.Content;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Installers.RollBack;
using Tortabex.Deployment.Installers.Sequencing;
using Tortabex.Deployment.Installers.RollBack.RollBackItems;
using Tortabex.Deployment.Package.Objects;

namespace Tortabex.Deployment.Installers.Components
{
    public class ComponentInstaller
    {

        #region PROPERTES

        public DeploymentInstallationPackage Package { get; private set; }

        public SequencingProvider Sequencer { get; private set; }

        public DirectoriesInstaller DirectoriesInstaller { get; private set; }

        #endregion

        #region CONSTRUCTOR

        public ComponentInstaller(SequencingProvider sequencer)
        {
            // Checked before Sequencer.Package is read below, which would otherwise fail with a
            // NullReferenceException instead of naming the argument.
            if (sequencer == null) throw new ArgumentNullException("sequencer");
            
            Sequencer = sequencer;
            // Cached from the sequencer; GenericComponentAction reads the manager's cancel and
            // progress state through this property.
            Package = Sequencer.Package;

            // Built once from the same sequencer; GenericComponentAction hands all per-directory
            // before, process, after and cleanup work to it.
            DirectoriesInstaller = new DirectoriesInstaller(Sequencer);
        }
        #endregion

        #region MAIN COMPONENT INSTALL/UNINSTALL ACTION HANDLER

                /// <summary>
        /// Installe un composant donné
        /// </summary>
        /// <param name="productGuid"></param>
        /// <param name="componentGuid"></param>
        /// <exception cref="Tortabex.Deployment.Installers.Packages.ProductInstallationStateException">Lorsque le produit n'a pas encore été installé</exception>
        /// <returns></returns>
        public bool InstallComponent(Guid productGuid, Guid componentGuid)
        {
            var product = Package[productGuid, true];
            // Runs the product state check before InstalledProduct is read; the overload called
            // below checks again with its own flags.
            product.ValidateStateDependency(true, true);
            // The component is looked up among the installed product's components, so it must
            // already belong to that product.
            Component comp = product.InstalledProduct.Components[componentGuid, false];

            return InstallComponent(product,comp);
        }

        public bool InstallComponent(ProductInstallationPackage product, Component component_target)
        {
            // Repeated here so callers that pass an already resolved product get the same state
            // check as the Guid overload.
            product.ValidateStateDependency(false, true);

            // Install does nothing on an installed component: it returns true without evaluating
            // the condition or running any custom action.
            if (!component_target.ComponentInstalled)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InstallComponent, Component:{0} ({1})", component_target.ComponentName, component_target.ComponentGuid));

                bool ret = false;
                // A false condition returns false, so the caller gets the same result for a
                // skipped component as for a failed or cancelled one.
                if (product.EvaluateCondition(component_target.InstallationConditionId, ObjectAction.Install, component_target))
                {
                    ret = GenericComponentAction(product, component_target, ObjectAction.Install);

                    System.Diagnostics.Trace.WriteLine(string.Format("InstallComponent, Component:{0} ({1}), Success:{2}", component_target.ComponentName, component_target.ComponentGuid, ret));
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Ignored, Condition=False");
                    ret = false;
                }

                return ret;
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InstallComponent, Component:{0} ({1}), AlreadyInstalled", component_target.ComponentName, component_target.ComponentGuid));
                // déjà installé
                return true;
            }
        }


        public bool UnInstallComponent(Guid productGuid, Guid componentGuid)
        {
            var product = Package[productGuid, true];
            product.ValidateStateDependency(false, true);
            Component comp = product.InstalledProduct.Components[componentGuid, false];

            return UnInstallComponent(product,comp);
        }

        public bool UnInstallComponent(ProductInstallationPackage product, Component component_target)
        {
            product.ValidateStateDependency(false, true);
            // Mirror of install: a component that is not installed returns true at once, with no
            // condition or custom action run.
            if (component_target.ComponentInstalled)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UnInstallComponent, Component:{0} ({1})", component_target.ComponentName, component_target.ComponentGuid));

                bool ret = false;
                // Uses the separate uninstall condition id and passes ObjectAction.Delete, so
                // condition providers can tell removal from installation.
                if (product.EvaluateCondition(component_target.UnInstallationConditionId, ObjectAction.Delete, component_target))
                {
                    ret = GenericComponentAction(product, component_target, ObjectAction.Delete);

                    System.Diagnostics.Trace.WriteLine(string.Format("UnInstallComponent, Component:{0} ({1}), Success:{2}", component_target.ComponentName, component_target.ComponentGuid, ret));
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Ignored, Condition=False");
                    ret = false;
                }

                return ret;
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UnInstallComponent, Component:{0} ({1}), Not Installed", component_target.ComponentName, component_target.ComponentGuid));
                // déjà uninstallé !
                return true;
            }
        }

        #endregion

        #region ANY COMPONENT ACTION


        /// <summary>
        /// Pass one computes each directory's action and calls Directory_BeforeAction. Pass two
        /// processes every directory not set to Ignore. Pass three runs Directory_AfterAction and
        /// the directory after-hooks. It returns false on cancellation or on the first directory
        /// step that fails. In that case ComponentInstalled is left unchanged, the component
        /// after-hook is not run and no rollback record is written, although earlier directories
        /// have already been handled.
        /// </summary>
        private bool GenericComponentAction(ProductInstallationPackage product, Component component_target, ObjectAction defaultAction )
        {
            PackageDirectory[] comp_dirs = GetComponentDirectories(component_target);

            // Everything below treats any action that is not Install as Delete when it picks hooks
            // and sets the final flag, so Update and Ignore are refused here.
            if (defaultAction == ObjectAction.Update || defaultAction == ObjectAction.Ignore)
                throw new ArgumentException("defaultAction ne peut être que Install ou Delete"); 
            
            // compute
            System.Diagnostics.Trace.WriteLine(string.Format("Action : {0}", defaultAction));

            // The action is passed without ref, so this component hook cannot change
            // defaultAction; only the directory hooks below may alter an action.
            if( defaultAction == ObjectAction.Install)
                product.ExecuteCustomAction(component_target.Events.CustomActionId_BeforeInstall,defaultAction, component_target, component_target);
            else
                product.ExecuteCustomAction(component_target.Events.CustomActionId_BeforeDelete, defaultAction, component_target, component_target);
            // Holds the action computed for each directory; passes two and three read it, not
            // defaultAction.
            Dictionary<PackageDirectory, ObjectAction> dirActions = new Dictionary<PackageDirectory, ObjectAction>();
            foreach (PackageDirectory child in comp_dirs)
            {
                // A cancel in this pass leaves the before-steps of earlier directories already
                // run, with nothing recorded for rollback at component level.
                if (this.Package.Manager.CancelProvider.CancelPending )
                    return false;

                // ca starts as defaultAction and goes by ref to the directory hook, which may
                // change it. If a hook sets Update during an install, Install is stored. Ignore or
                // Delete is kept as returned, and Ignore skips that directory in the next two
                // passes.
                ObjectAction ca = defaultAction;
                System.Diagnostics.Trace.WriteLine(string.Format("Generating, Directory:{0}, Target:{1}, Original Action:{2}", child.Name, child.TargetPath, ca));


                if (defaultAction == ObjectAction.Install)
                    product.ExecuteCustomAction(child.Events.CustomActionId_BeforeInstall, ref ca, component_target, child);
                else
                    product.ExecuteCustomAction(child.Events.CustomActionId_BeforeDelete, ref ca, component_target, child);

                System.Diagnostics.Trace.WriteLine(string.Format("Computed Action : {0}", ca));

                // ignorer les rapports d'action d'un délégué qui a mal géré l'opération
                dirActions[child] = ca == ObjectAction.Update ? defaultAction : ca;

                // allocation de travail ...
                if (!DirectoriesInstaller.Directory_BeforeAction(product, component_target, child, dirActions[child]))
                    return false;
                // Progress rises once per directory in each pass, so a component with 4
                // directories adds 12 when it completes; an early return stops counting.
                this.Package.Manager.ProgressState.IncProgress(1);
            }

            foreach (var dirAction in dirActions)
            {
                if (this.Package.Manager.CancelProvider.CancelPending)
                    return false;

                // Ignored directories are not processed but still advance progress, so the total
                // stays the same.
                if (dirAction.Value != ObjectAction.Ignore)
                {
                    // Traitement de l'action
                    if (!DirectoriesInstaller.Directory_ProcessAction(product, component_target, dirAction.Key, dirAction.Value))
                        return false;
                    
                }
                this.Package.Manager.ProgressState.IncProgress(1);
            }

            foreach (var dirAction in dirActions)
            {
                if (this.Package.Manager.CancelProvider.CancelPending)
                    return false;

                // The after-hook is chosen from the computed action, so a directory switched to
                // Delete during an install gets its AfterDelete hook.
                if (dirAction.Value != ObjectAction.Ignore)
                {
                    if (!DirectoriesInstaller.Directory_AfterAction(product, component_target, dirAction.Key, dirAction.Value))
                        return false;

                    if (dirAction.Value == ObjectAction.Install)
                        product.ExecuteCustomAction(dirAction.Key.Events.CustomActionId_AfterInstall, dirAction.Value, component_target, dirAction.Key);
                    else
                        product.ExecuteCustomAction(dirAction.Key.Events.CustomActionId_AfterDelete, dirAction.Value, component_target, dirAction.Key);
                }
                this.Package.Manager.ProgressState.IncProgress(1);
            }

            // Reached only when all three passes succeed, so the flag never reflects a partial
            // action.
            if (defaultAction == ObjectAction.Install)
                component_target.ComponentInstalled = true;
            else
            {
                // On enlève les données créées
                this.DirectoriesInstaller.RemoveCreatedPaths(component_target);
                // Cleared only after RemoveCreatedPaths has run for the component.
                component_target.ComponentInstalled = false;
            }

            // The component after-hooks run after the flag flips, so they see the new
            // ComponentInstalled value.
            if (defaultAction == ObjectAction.Install)
                product.ExecuteCustomAction(component_target.Events.CustomActionId_AfterInstall, defaultAction, component_target, component_target);
            else
                product.ExecuteCustomAction(component_target.Events.CustomActionId_AfterDelete, defaultAction, component_target, component_target);
            
            
            // Written last and only on full success; it holds the component and the action that
            // was performed.
            Sequencer.Package.Manager.RollBackProvider.RecordAction(new RollBack_ComponentState(component_target, defaultAction));

            return true;
        }

        /// <summary>
        /// Breadth-first order with the root included: a root R with children A and B, where A has
        /// a child C, gives R, A, B, C.
        /// </summary>
        private PackageDirectory [] GetComponentDirectories(Component component)
        {
            List<PackageDirectory> res = new List<PackageDirectory>();

            Queue<PackageDirectory> dirQ = new Queue<PackageDirectory>();

            // parcours en largeur des dossiers du pack 
            dirQ.Enqueue(component.Directories.Root);
            while(dirQ.Count >0)
            {
                var parentDir =dirQ.Dequeue();
                res.Add(parentDir);
                foreach(PackageDirectory childDir in parentDir.Children)
                {
                    dirQ.Enqueue(childDir);
                }
            }

            return res.ToArray();
        }
        #endregion
    }
}
