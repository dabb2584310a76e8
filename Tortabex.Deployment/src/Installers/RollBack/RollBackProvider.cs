/*
 * Records reversible steps during a deployment. It later either finalizes them in recording order
 * (Commit) or undoes them newest first (RollBack). Both paths turn off cancellation on the
 * manager's cancel provider and report progress as one step per recorded item. Reset discards the
 * record, and NotifyNonCompatibleAction does the same once the cancel provider reports true from
 * DisableCanCancel.
 */
using System;
using System.Collections.Generic;
using Tortabex.Deployment.Installers.RollBack.RollBackItems;
using System.Diagnostics;
namespace Tortabex.Deployment.Installers.RollBack
{
    public class RollBackProvider
    {
        /// <summary>
        /// Manager
        /// </summary>
        public DeploymentManager Manager { get; private set; }

        /// <summary>
        /// Items
        /// </summary>
        private List<RollBack_ItemBase> Items { get; set; }

        public RollBackProvider(DeploymentManager manager)
        {
            if (manager == null) throw new ArgumentNullException("manager");
            Manager = manager;
            Items = new List<RollBack_ItemBase>();
        }

        public void Reset()
        {
            Items.Clear();
        }

        public void RecordAction(RollBack_ItemBase item)
        {
            if (item == null) throw new ArgumentNullException("item");
            Items.Add(item);
        }

        /// <summary>
        /// The result comes from the cancel provider. The recorded items are dropped only when it
        /// returns true; otherwise they are kept for a later rollback.
        /// </summary>
        public Boolean NotifyNonCompatibleAction()
        {
            Boolean result = Manager.CancelProvider.DisableCanCancel();
            if (result == true)
                Reset();
            return result;
        }

        /// <summary>
        /// Finalize is not wrapped in a try block, so an exception stops the loop. The items list
        /// is left as it was after commit.
        /// </summary>
        public void Commit()
        {
            // A ce point, plus aucune annulation n'est possible #
            Trace.WriteLine("RollBack, Commit");

            Manager.CancelProvider.CanCancel = false;

            // Ignorer les changement 
            RollBack_ItemBase[] toExecute = Items.ToArray();

            DeploymentProgressSnapshoot _snapshoot = new DeploymentProgressSnapshoot();
            _snapshoot.actionTitle = Manager.GetString(null, "Sequencer_RollBack_CommitTitle");
            _snapshoot.actionDescription = "";
            _snapshoot.progressValue = 0;
            // One progress unit per item. For example, 5 recorded items give a maximum of 5, and
            // the value reaches 5 after the last one.
            _snapshoot.progressMax = toExecute.Length;

            Manager.ProgressState.SetState(_snapshoot);

            for (int i = 0; i < toExecute.Length; i++)
            {
                toExecute[i].Finalize(this);
                Manager.ProgressState.IncProgress(1);
            }
        }

        /// <summary>
        /// Execute
        /// </summary>
        public void RollBack()
        {
            // A ce point, plus aucune annulation n'est possible #
            Trace.WriteLine("RollBack, Execute");

            Manager.CancelProvider.CanCancel = false;

            // Inverser les changement 
            Items.Reverse();
            RollBack_ItemBase[] toExecute = Items.ToArray();

            DeploymentProgressSnapshoot _snapshoot = new DeploymentProgressSnapshoot();
            _snapshoot.actionTitle = Manager.GetString(null, "Sequencer_RollBack_OpTitle");
            _snapshoot.actionDescription = "";
            _snapshoot.progressValue = 0;
            _snapshoot.progressMax = toExecute.Length;

            Manager.ProgressState.SetState(_snapshoot);

            for (int i = 0; i < toExecute.Length; i++)
            {
                _snapshoot.actionDescription = toExecute[i].Description;
                // Only the description field of the progress state is updated here; the title and
                // counters are left as they are.
                Manager.ProgressState.SetState(_snapshoot, DeploymentProgressSnapshootItem.actionDescription);
                Trace.WriteLine(String.Format("RollBack, {0}", toExecute[i].ToString()));
                // A failing step is reported to the messages manager and the loop moves on, so
                // later steps are still undone and progress still advances.
                try
                {
                    toExecute[i].Execute(this);
                }
                catch (Exception ex)
                {
                    Manager.MessagesManager.InstallerException(ex);
                }

                Manager.ProgressState.IncProgress(1);
            }

            Reset();
        }
    }
}
