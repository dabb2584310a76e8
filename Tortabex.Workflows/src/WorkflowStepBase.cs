namespace Tortabex.Workflows
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Workflow step base
    /// </summary>
    /// <typeparam name="TContent">Workflow step content type</typeparam>
    public abstract class WorkflowStepBase<TContent> : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Workflow step content, parent workflow container
        /// </summary>
        /// <param name="container">Workflow container</param>
        /// <param name="content">Workflow step content</param>
        public WorkflowStepBase(WorkflowContainer<TContent> container, TContent content = default(TContent))
        {
            // Every step must belong to a container, because the subclasses read the default final
            // steps and the start step from it while navigating.
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            Container = container;
            // Assigning through the property raises PropertyChanged for Content during
            // construction, so a subclass override of RaisePropertyChanged runs before the
            // subclass constructor body has run.
            Content = content;
        }
        #endregion

        #region Properties

        TContent _content;
        /// <summary>
        /// Workflow step content
        /// </summary>
        public virtual TContent Content
        {
            // The setter always raises PropertyChanged, even when the new value equals the old
            // one.
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }
        WorkflowContainer<TContent> _container = null;
        /// <summary>
        /// Workflow containter of workflow step
        /// </summary>
        public virtual WorkflowContainer<TContent> Container
        {
            get { return _container; }
            // The container is fixed by the constructor; only subclasses can change it afterwards.
            protected set { _container = value; }
        }
        /// <summary>
        /// All four availability flags default to true, so a step allows every command until told
        /// otherwise.
        /// </summary>
        bool _canNext = true;
        /// <summary>
        /// Indicates next step is available
        /// </summary>
        public virtual bool CanNext
        {
            get { return _canNext; }
            set
            {
                _canNext = value;
                RaisePropertyChanged(nameof(CanNext));
            }
        }

        bool _canPrevious = true;
        /// <summary>
        /// Indicates previous step is available
        /// </summary>
        public virtual bool CanPrevious
        {
            get { return _canPrevious; }
            set
            {
                _canPrevious = value;
                RaisePropertyChanged(nameof(CanPrevious));
            }
        }

        bool _canCancel = true;
        /// <summary>
        /// Indicates cancel is available
        /// </summary>
        public virtual bool CanCancel
        {
            get { return _canCancel; }
            set
            {
                _canCancel = value;
                RaisePropertyChanged(nameof(CanCancel));
            }
        }

        bool _canTerminate = true;
        /// <summary>
        /// Indicates terminate is available
        /// </summary>
        public virtual bool CanTerminate
        {
            get { return _canTerminate; }
            set
            {
                _canTerminate = value;
                RaisePropertyChanged(nameof(CanTerminate));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns workflow step instance.
        /// Used to set workflow instancre to navigate to,
        /// so step can warm up to the instance and return
        /// concrete step instance,
        /// that will be the final result of navigation.
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public virtual WorkflowStepBase<TContent> GetInstance(
            WorkflowInstanceDirection direction)
        {
            // The base step resolves to itself. Composite steps override this to hand navigation
            // on to a child or a neighbour.
            return this;
        }
        #endregion
        #region Command Pattern & Events

        /// <summary>
        /// Raised by Command_Next
        /// </summary>
        public event EventHandler StepNext;
        /// <summary>
        /// Raised by Command_Previous
        /// </summary>
        public event EventHandler StepPrevious;
        /// <summary>
        /// Raised by Command_Cancel
        /// </summary>
        public event EventHandler StepCancel;
        /// <summary>
        /// Raised by Command_Terminate
        /// </summary>
        public event EventHandler StepTerminate;
        /// <summary>
        /// Raised by Command_Error
        /// </summary>
        public event EventHandler StepError;

        /// <summary>
        /// Requests next step for workflow.
        /// Should only return null if navigation should be instructed
        /// by container.
        /// </summary>
        /// <returns></returns>
        public virtual WorkflowStepBase<TContent> Command_Next()
        {
            // The event fires before the result is returned. Returning null makes the container's
            // Current null, which raises Finished, unless a subclass returns a target.
            OnCommandNext();
            return null;
        }
        protected virtual void OnCommandNext()
        {
            // The handler is copied to a local so that an unsubscribe on another thread between
            // the check and the call cannot leave a null delegate.
            var h = StepNext;
            if (h != null)
                h(this, EventArgs.Empty);
        }
        /// <summary>
        /// Requests previous step for workflow.
        /// Should only return null if navigation should be instructed
        /// by container.
        /// </summary>
        /// <returns></returns>
        public virtual WorkflowStepBase<TContent> Command_Previous()
        {
            OnCommandPrevious();
            return null;
        }
        protected virtual void OnCommandPrevious()
        {
            var h = StepPrevious;
            if (h != null)
                h(this, EventArgs.Empty);
        }
        /// <summary>
        /// Requests cancel step for workflow.
        /// Should only return null if navigation should be instructed
        /// by container.
        /// </summary>
        /// <returns></returns>
        public virtual WorkflowStepBase<TContent> Command_Cancel()
        {
            OnCommandCancel();
            return null;
        }
        protected virtual void OnCommandCancel()
        {
            var h = StepCancel;
            if (h != null)
                h(this, EventArgs.Empty);
        }
        /// <summary>
        /// Requests terminate step for workflow.
        /// Should only return null if navigation should be instructed
        /// by container.
        /// </summary>
        /// <returns></returns>
        public virtual WorkflowStepBase<TContent> Command_Terminate()
        {
            OnCommandTerminate();
            return null;
        }
        protected virtual void OnCommandTerminate()
        {
            var h = StepTerminate;
            if (h != null)
                h(this, EventArgs.Empty);
        }
        /// <summary>
        /// Requests error step for workflow.
        /// Should only return null if navigation should be instructed
        /// by container.
        /// </summary>
        /// <returns></returns>
        public virtual WorkflowStepBase<TContent> Command_Error()
        {
            OnCommandError();
            return null;
        }
        protected virtual void OnCommandError()
        {
            var h = StepError;
            if (h != null)
                h(this, EventArgs.Empty);
        }
        #endregion
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is the single hook through which every property change notification passes, so
        /// overriding it can intercept all of them, as the step list does.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local for the same reason as the command events.
            var h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
