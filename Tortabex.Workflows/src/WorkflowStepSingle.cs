/*
 * A step in a linear chain with explicit Next and Previous links. Each command except error first
 * checks its Can flag. When the flag is false, the command returns the step itself, so the
 * container keeps it current. When it is true, the command raises the matching step event and
 * returns the target: the linked neighbour for next and previous, otherwise one of the container's
 * default final steps.
 */
namespace Tortabex.Workflows
{
    public class WorkflowStepSingle<TContent> : WorkflowStepBase<TContent>
    {
        #region Constructor
        public WorkflowStepSingle(WorkflowContainer<TContent> container,
            TContent content = default(TContent))
            : base(container, content)
        { }
        #endregion
        #region Properties
        WorkflowStepBase<TContent> _next = null;
        /// <summary>
        /// Reference to next workflow step
        /// </summary>
        public virtual WorkflowStepBase<TContent> Next
        {
            get { return _next; }
            set
            {
                _next = value;
                RaisePropertyChanged(nameof(Next));
            }
        }
        WorkflowStepBase<TContent> _previous = null;
        /// <summary>
        /// Reference to previous workflow step
        /// </summary>
        public virtual WorkflowStepBase<TContent> Previous
        {
            get { return _previous; }
            set
            {
                _previous = value;
                RaisePropertyChanged(nameof(Previous));
            }
        }
        #endregion
        #region Command Pattern & Events

        /// <summary>
        /// Requests next step for workflow
        /// </summary>
        /// <returns></returns>
        public override WorkflowStepBase<TContent> Command_Next()
        {
            if (CanNext)
            {
                OnCommandNext();
                // The last step in a chain moves to the container's default terminate step. If
                // that is also null, the container's Current becomes null and Finished is raised.
                return Next != null ? Next : Container.Default_TerminateStep;
            }
            else
                return this;
        }
        /// <summary>
        /// Requests previous step for workflow
        /// </summary>
        /// <returns></returns>
        public override WorkflowStepBase<TContent> Command_Previous()
        {
            if (CanPrevious)
            {
                OnCommandPrevious();
                // A step with no Previous sends the workflow back to the container's start step.
                return Previous != null ? Previous : Container.StartStep;
            }
            else
                return this;
        }
        /// <summary>
        /// Requests cancel step for workflow
        /// </summary>
        /// <returns></returns>
        public override WorkflowStepBase<TContent> Command_Cancel()
        {
            if (CanCancel)
            {
                OnCommandCancel();
                // When no default cancel step is set, this returns null and the workflow ends.
                return Container.Default_CancelStep;
            }
            else
            {
                return this;
            }
        }
        /// <summary>
        /// Requests terminate step for workflow
        /// </summary>
        /// <returns></returns>
        public override WorkflowStepBase<TContent> Command_Terminate()
        {
            if (CanTerminate)
            {
                OnCommandTerminate();
                return Container.Default_TerminateStep;
            }
            else
                return this;
        }
        /// <summary>
        /// Requests error step for workflow
        /// </summary>
        /// <returns></returns>
        public override WorkflowStepBase<TContent> Command_Error()
        {
            // Error has no Can flag: it always raises StepError and moves to the default error
            // step, or ends the workflow if there is none.
            OnCommandError();
            return Container.Default_ErrorStep;
        }
        #endregion
    }
}
