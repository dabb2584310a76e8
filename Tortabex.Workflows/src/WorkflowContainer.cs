namespace Tortabex.Workflows
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// This class holds the current step, forwards commands to it, and resolves each returned step
    /// through GetInstance before making it current.
    /// </summary>
    public class WorkflowContainer<TContent> : INotifyPropertyChanged
    {
        #region Final Steps
        WorkflowStepFinal<TContent> _default_ErrorStep = null;
        /// <summary>
        /// Default final step in case user requests error when no error step given
        /// </summary>
        public virtual WorkflowStepFinal<TContent> Default_ErrorStep
        {
            get { return _default_ErrorStep; }
            set
            {
                _default_ErrorStep = value;
                // Steps read these defaults only when a command runs, so replacing one affects
                // later navigation without relinking any steps.
                RaisePropertyChanged(nameof(Default_ErrorStep));
            }
        }
        WorkflowStepFinal<TContent> _default_TerminateStep = null;
        /// <summary>
        /// Default final step in case user requests terminate when no terminate step given
        /// </summary>
        public virtual WorkflowStepFinal<TContent> Default_TerminateStep
        {
            get { return _default_TerminateStep; }
            set
            {
                _default_TerminateStep = value;
                RaisePropertyChanged(nameof(Default_TerminateStep));
            }
        }
        WorkflowStepFinal<TContent> _default_CancelStep = null;
        /// <summary>
        /// Default final step in case user requests cancel when no cancel step given
        /// </summary>
        public virtual WorkflowStepFinal<TContent> Default_CancelStep
        {
            get { return _default_CancelStep; }
            set
            {
                _default_CancelStep = value;
                RaisePropertyChanged(nameof(Default_CancelStep));
            }
        }
        #endregion
        #region Redimentary Properties

        private WorkflowStepBase<TContent> _startStep = null;

        /// <summary>
        /// Reference to first workflow step
        /// </summary>
        public virtual WorkflowStepBase<TContent> StartStep
        {
            get { return _startStep; }
            set
            {
                _startStep = value;
                RaisePropertyChanged(nameof(StartStep));
            }
        }

        private WorkflowStepBase<TContent> _Current = null;

        /// <summary>
        /// Reference to current workflow step
        /// </summary>
        public virtual WorkflowStepBase<TContent> Current
        {
            get { return _Current; }
            set
            {
                // The value is stored first so that CurrentChanged and Finished handlers read the
                // new Current. CurrentChanged fires before PropertyChanged.
                _Current = value;
                OnCurrentChanged();
                RaisePropertyChanged(nameof(Current));
            }
        }

        public event EventHandler CurrentChanged;

        protected virtual void OnCurrentChanged()
        {
            if (CurrentChanged != null)
                CurrentChanged(this, EventArgs.Empty);

            // A null Current means the workflow has finished. Setting Current to null again raises
            // Finished again.
            if (Current == null)
                OnFinished();
        }

        public event EventHandler Finished;

        protected virtual void OnFinished()
        {
            if (Finished != null)
                Finished(this, EventArgs.Empty);
        }
        #endregion
        #region Navigation

        /// <summary>
        /// Starts navigation of workflow by moving to start step
        /// </summary>
        public virtual void Start()
        {
            // A null StartStep finishes the workflow immediately.
            Current = GetInstance(StartStep, WorkflowInstanceDirection.Next);
        }
        /// <summary>
        /// Sends next request to current step
        /// </summary>
        public virtual void Command_Next()
        {
            // Once finished, further commands do nothing until Start is called again.
            if (Current != null)
            {
                Current = GetInstance(Current.Command_Next(), WorkflowInstanceDirection.Next);
            }
        }
        /// <summary>
        /// Sends previous request to current step
        /// </summary>
        /// <returns></returns>
        public virtual void Command_Previous()
        {
            if (Current != null)
            {
                Current = GetInstance(Current.Command_Previous(), WorkflowInstanceDirection.Previous);
            }
        }
        /// <summary>
        /// Sends cancel request to current step
        /// </summary>
        /// <returns></returns>
        public virtual void Command_Cancel()
        {
            if (Current != null)
            {
                // Cancel, terminate and error targets are resolved with their own direction. Only
                // final or single steps support those directions, and lists and conditionals throw
                // NotSupportedException for them.
                Current = GetInstance(Current.Command_Cancel(), WorkflowInstanceDirection.Cancel);
            }
        }
        /// <summary>
        /// Sends terminate request to current step
        /// </summary>
        /// <returns></returns>
        public virtual void Command_Terminate()
        {
            if (Current != null)
            {
                Current = GetInstance(Current.Command_Terminate(), WorkflowInstanceDirection.Terminate);
            }
        }
        /// <summary>
        /// Sends error request to current step
        /// </summary>
        /// <returns></returns>
        public virtual void Command_Error()
        {
            if (Current != null)
            {
                Current = GetInstance(Current.Command_Error(), WorkflowInstanceDirection.Error);
            }
        }
        /// <summary>
        /// Wakes up workflow step
        /// </summary>
        /// <param name="step">Step to wake up</param>
        /// <param name="direction">What was the direction of instance</param>
        /// <returns>instance of step</returns>
        public virtual WorkflowStepBase<TContent> GetInstance(
            WorkflowStepBase<TContent> step, WorkflowInstanceDirection direction)
        {
            // A null step passes through as null, which is what ends the workflow.
            return step == null ? null : step.GetInstance(direction);
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
