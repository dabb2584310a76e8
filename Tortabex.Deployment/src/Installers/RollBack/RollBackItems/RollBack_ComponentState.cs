using System;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Objects;

namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    /// <summary>
    /// Gestion des roolbacks pour la modification d'état d'un composant
    /// </summary>
    internal class RollBack_ComponentState : RollBack_ItemBase
    {
        private Component _component;
        private ObjectAction _executedAction;

        /// <summary>
        /// Obtient les information sur le composant
        /// à l'origine de l'opération de rollback
        /// </summary>
        public Component Component { get => _component; private set => _component = value; }

        /// <summary>
        /// Obtient l'action executée sur le
        /// composant (installation/désinstallation)
        /// pour rollback
        /// </summary>
        public ObjectAction ExecutedAction { get => _executedAction; private set => _executedAction = value; }

        /// <summary>
        /// Modification de l'instance du rollback de composant (state)
        /// </summary>
        /// <param name="component">Composant à l'origine du rollback</param>
        /// <param name="executedAction">Action effectuée sur le composant source (pour l'undo)</param>
        public RollBack_ComponentState(Component component, ObjectAction executedAction)
        {
            // A rollback item without a component could not be undone, so a null component throws.
            if (component == null)
                throw new ArgumentNullException("component");
            Component = component;
            ExecutedAction = executedAction;
        }

        /// <summary>
        /// description simple
        /// </summary>
        public override string Description
        {
            get
            {
                return Component.ComponentName;
            }
        }

        /// <summary>
        /// Affichage du rollback comme representation de String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format(
                "ComponentState, Component:{0}, ExecutedAction:{1}",
                Component.ComponentGuid, 
                ExecutedAction);
        }

        /// <summary>
        /// Execution du roolback
        /// </summary>
        /// <param name="provider"></param>
        public override void Execute(RollBackProvider provider)
        {
            // Each case applies the opposite of the recorded action; only the installed flag is
            // restored, and no files are touched.
            switch (ExecutedAction)
            {
                case ObjectAction.Ignore:
                    //Nothing to do
                    break;
                case ObjectAction.Install:
                    //Cancel Installation
                    Component.ComponentInstalled = false;
                    break;
                case ObjectAction.Delete:
                    //Cancel UnInstallation
                    Component.ComponentInstalled = true;
                    break;
                // Default is never expected to be recorded as an executed action, so it is treated
                // as an invalid state.
                case ObjectAction.Default:
                    throw new InvalidOperationException("Impossible. RollBack_ComponentState:ObjectAction.Default");
                default:
                    throw new NotSupportedException(ExecutedAction.ToString());
            }
        }
    }
}
