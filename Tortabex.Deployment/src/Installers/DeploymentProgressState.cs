using System;
using System.Collections.Generic;

namespace Tortabex.Deployment.Installers
{
    /// <summary>
    /// Provides access to deployment progress state
    /// </summary>
    public class DeploymentProgressState
    {
        private DeploymentManager _Manager;

        /// <summary>
        /// Get the deployment manager
        /// </summary>
        public DeploymentManager Manager
        {
            get { return _Manager; }
            private set { _Manager = value; }
        }

        /// <summary>
        /// All state changes notify through manager.MessagesManager, so a manager is required.
        /// </summary>
        public DeploymentProgressState(DeploymentManager manager)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");
            Manager = manager;
        }

        /// <summary>
        /// Guards every read and write of data; notifications are raised after the lock is released
        /// so listeners can call GetState without deadlock.
        /// </summary>
        private object sync = new object();

        private DeploymentProgressSnapshoot data = new DeploymentProgressSnapshoot();

        /// <summary>
        /// Get the deployment progress current state and copy it to <paramref name="target"/>
        /// </summary>
        /// <param name="target"></param>
        public void GetState(DeploymentProgressSnapshoot target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            lock (sync)
            {
                data.CopyTo(target);
            }
        }

        /// <summary>
        /// Sets an item of state
        /// </summary>
        /// <param name="value">The value of the item to set</param>
        /// <param name="items">A value specifying which item you want to set</param>
        public void SetStateItem(object value, DeploymentProgressSnapshootItem items)
        {
            // A value that is not a string clears text items to null, and one that is not an int
            // sets numeric items to 0; a single call may set text and numbers of several flags at
            // once.
            string szvalue = value as string;
            int intval = 0;
            if (value is int)
                intval = (int)value;
            lock (sync)
            {
                if ((items & DeploymentProgressSnapshootItem.actionDescription) == DeploymentProgressSnapshootItem.actionDescription)
                    this.data.actionDescription = szvalue;
                if ((items & DeploymentProgressSnapshootItem.actionSubDescription) == DeploymentProgressSnapshootItem.actionSubDescription)
                    this.data.actionSubDescription = szvalue;
                if ((items & DeploymentProgressSnapshootItem.actionTitle) == DeploymentProgressSnapshootItem.actionTitle)
                    this.data.actionTitle = szvalue;
                if ((items & DeploymentProgressSnapshootItem.actionType) == DeploymentProgressSnapshootItem.actionType)
                    this.data.actionType = szvalue;
                if ((items & DeploymentProgressSnapshootItem.progressMax) == DeploymentProgressSnapshootItem.progressMax)
                    this.data.progressMax = intval;
                if ((items & DeploymentProgressSnapshootItem.progressValue) == DeploymentProgressSnapshootItem.progressValue)
                    this.data.progressValue = intval;
                if ((items & DeploymentProgressSnapshootItem.subProgressMax) == DeploymentProgressSnapshootItem.subProgressMax)
                    this.data.subProgressMax = intval;
                if ((items & DeploymentProgressSnapshootItem.subProgressValue) == DeploymentProgressSnapshootItem.subProgressValue)
                    this.data.subProgressValue = intval;
            }
            Manager.MessagesManager.ProgressStateChanged();
        }

        /// <summary>
        /// Enable to set only a part of the state, but be carefull, all items not specified in <paramref name="items"/> will not be reprensentative of the previous time they was originaly set (so be carefull because they may be incoherent with the other ones)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="items">A value specifing the the items you want to upadte with the one specified in <paramref name="source"/></param>
        public void SetState(DeploymentProgressSnapshoot source, DeploymentProgressSnapshootItem items = DeploymentProgressSnapshootItem.all)
        {
            // With all flags the whole snapshot is copied through the single-argument overload,
            // which also handles null.
            if (items == DeploymentProgressSnapshootItem.all)
                SetState(source);
            else
            {
                // A null source resets only the selected items: text to an empty string, numbers
                // to 0.
                lock (sync)
                {
                    if ((items & DeploymentProgressSnapshootItem.actionDescription) == DeploymentProgressSnapshootItem.actionDescription)
                        this.data.actionDescription = (source != null) ? source.actionDescription : string.Empty;
                    if ((items & DeploymentProgressSnapshootItem.actionSubDescription) == DeploymentProgressSnapshootItem.actionSubDescription)
                        this.data.actionSubDescription = (source != null) ? source.actionSubDescription : string.Empty;
                    if ((items & DeploymentProgressSnapshootItem.actionTitle) == DeploymentProgressSnapshootItem.actionTitle)
                        this.data.actionTitle = (source != null) ? source.actionTitle : string.Empty;
                    if ((items & DeploymentProgressSnapshootItem.actionType) == DeploymentProgressSnapshootItem.actionType)
                        this.data.actionType = (source != null) ? source.actionType : string.Empty;
                    if ((items & DeploymentProgressSnapshootItem.progressMax) == DeploymentProgressSnapshootItem.progressMax)
                        this.data.progressMax = (source != null) ? source.progressMax : 0;
                    if ((items & DeploymentProgressSnapshootItem.progressValue) == DeploymentProgressSnapshootItem.progressValue)
                        this.data.progressValue = (source != null) ? source.progressValue : 0;
                    if ((items & DeploymentProgressSnapshootItem.subProgressMax) == DeploymentProgressSnapshootItem.subProgressMax)
                        this.data.subProgressMax = (source != null) ? source.subProgressMax : 0;
                    if ((items & DeploymentProgressSnapshootItem.subProgressValue) == DeploymentProgressSnapshootItem.subProgressValue)
                        this.data.subProgressValue = (source != null) ? source.subProgressValue : 0;
                }
                Manager.MessagesManager.ProgressStateChanged();
            }
        }

        /// <summary>
        /// Set a new deployment progress state using source (a reference is not used) and trigger an event StateChanged
        /// </summary>
        /// <param name="source"></param>
        public void SetState(DeploymentProgressSnapshoot source)
        {
            // A null source resets every text item to an empty string and every number to 0.
            if (source == null)
            {
                lock (sync)
                {
                    this.data.actionDescription = this.data.actionType = this.data.actionSubDescription = this.data.actionTitle = string.Empty;
                    this.data.progressMax = this.data.progressValue = this.data.subProgressMax = this.data.subProgressValue = 0;
                }
            }
            else
            {
                lock (sync)
                {
                    // Values are copied in, so later changes to source do not affect the state.
                    source.CopyTo(this.data);
                }
            }
            Manager.MessagesManager.ProgressStateChanged();
        }

        /// <summary>
        /// Increment the progress value (and so you dont have to get the last one)
        /// </summary>
        /// <param name="value">The increment value</param>
        public void IncProgress(int value = 1)
        {
            lock (sync)
            {
                this.data.progressValue += value;
            }
            Manager.MessagesManager.ProgressStateChanged();
        }
    }
}
