/*
 * A step that ends a workflow. Next, cancel, terminate and error return null without raising their
 * step events, and the container turns that null into a null Current and its Finished event. Only
 * moving back can leave this step.
 */
namespace Tortabex.Workflows
{
    /// <summary>
    /// Final workflow step
    /// </summary>
    /// <typeparam name="TContent">Workflow step content type</typeparam>
    public class WorkflowStepFinal<TContent> : WorkflowStepBase<TContent>
    {
        public WorkflowStepFinal(WorkflowContainer<TContent> container,
           TContent content = default(TContent))
            : base(container, content)
        {

        }

        public override WorkflowStepBase<TContent> Command_Next()
        {
            return null;
        }
        public override WorkflowStepBase<TContent> Command_Terminate()
        {
            return null;
        }
        public override WorkflowStepBase<TContent> Command_Cancel()
        {
            return null;
        }
        public override WorkflowStepBase<TContent> Command_Error()
        {
            return null;
        }

        /// <summary>
        /// The step keeps its own back link, since this class does not derive from
        /// WorkflowStepSingle.
        /// </summary>
        WorkflowStepBase<TContent> _previous;
        /// <summary>
        /// Reference to previous workflow step
        /// </summary>
        public WorkflowStepBase<TContent> Previous
        {
            get { return _previous; }
            set
            {
                _previous = value;
                RaisePropertyChanged(nameof(Previous));
            }
        }
        /// <summary>
        /// If CanPrevious is false, the step returns itself and stays current. Otherwise it raises
        /// StepPrevious and returns Previous, which, if null, ends the workflow like the other
        /// commands.
        /// </summary>
        public override WorkflowStepBase<TContent> Command_Previous()
        {
            if (CanPrevious)
            {
                OnCommandPrevious();
                return Previous;
            }
            else
                return this;
        }
    }
}
