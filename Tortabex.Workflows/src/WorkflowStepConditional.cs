/*
 * Routes navigation through one of two branches. When the container resolves this step moving
 * forward or back, it evaluates the condition, picks the "if true" or "if false" branch and passes
 * that branch back to the container to resolve, so a branch or a neighbour becomes current rather
 * than the conditional. The Next and Previous overrides keep both branches linked to the
 * conditional's own neighbours.
 */
namespace Tortabex.Workflows
{
    using System;
    /// <summary>
    /// Takes no arguments. It is called again every time navigation reaches the conditional, in
    /// either direction, so its answer may differ between passes.
    /// </summary>
    public delegate bool WorkflowStepConditional_ConditionEval();
    public class WorkflowStepConditional<TContent> : WorkflowStepSingle<TContent>
    {
        /// <summary>
        /// The condition may be null here. Nothing checks it until GetInstance runs in the Next or
        /// Previous direction, which then throws.
        /// </summary>
        public WorkflowStepConditional(WorkflowStepConditional_ConditionEval condition,
            WorkflowContainer<TContent> container,
            TContent content = default(TContent))
            : base(container, content)
        {
            ConditionEval = condition;
        }
        #region Properties

        public virtual WorkflowStepConditional_ConditionEval ConditionEval { get; set; }
        /// <summary>
        /// Branch taken when the condition returns true. If it is null, navigation falls through to
        /// Next or Previous instead.
        /// </summary>
        WorkflowStepSingle<TContent> _ifTrue = null;
        /// <summary>
        /// Reference to "if true" workflow step
        /// </summary>
        public virtual WorkflowStepSingle<TContent> IfTrue
        {
            get { return _ifTrue; }
            set
            {
                _ifTrue = value;
                // A branch is given the conditional's current Next and Previous, so stepping back
                // from it goes past the conditional.
                if (value != null)
                {
                    value.Next = Next;
                    value.Previous = Previous;
                }
                RaisePropertyChanged(nameof(IfTrue));
            }
        }
        WorkflowStepSingle<TContent> _ifFalse = null;
        /// <summary>
        /// Reference to "if false" workflow step
        /// </summary>
        public virtual WorkflowStepSingle<TContent> IfFalse
        {
            get { return _ifFalse; }
            set
            {
                _ifFalse = value;
                // Same linking as IfTrue: the branch takes the conditional's neighbours as they
                // are at assignment time.
                if (value != null)
                {
                    value.Next = Next;
                    value.Previous = Previous;
                }
                RaisePropertyChanged(nameof(IfFalse));
            }
        }
        /// <summary>
        /// Reference to next workflow step
        /// </summary>
        public override WorkflowStepBase<TContent> Next
        {
            get
            {
                return base.Next;
            }
            set
            {
                // Later changes to Next reach any branch already assigned, so branches may be set
                // before or after the neighbours.
                base.Next = value;
                if (IfFalse != null)
                    IfFalse.Next = value;
                if (IfTrue != null)
                    IfTrue.Next = value;
            }
        }
        /// <summary>
        /// Reference to previous workflow step
        /// </summary>
        public override WorkflowStepBase<TContent> Previous
        {
            get
            {
                return base.Previous;
            }
            set
            {
                // Branches follow the conditional's Previous, so both step back past it.
                base.Previous = value;
                if (IfFalse != null)
                    IfFalse.Previous = value;
                if (IfTrue != null)
                    IfTrue.Previous = value;
            }
        }

        /// <summary>
        /// Returns instance based on direction
        /// </summary>
        /// <param name="direction">Direction of navigation (in enum)</param>
        /// <returns>Instance of this step</returns>
        public override WorkflowStepBase<TContent> GetInstance(
            WorkflowInstanceDirection direction)
        {
            switch (direction)
            {
                case WorkflowInstanceDirection.Next:
                    if (ConditionEval == null)
                        throw new ArgumentNullException("Condition");

                    // Example: the condition returns false, IfFalse is null and Next is step B, so
                    // B is passed on. The container then calls B's own GetInstance, so a list or
                    // another conditional there is resolved in turn. A null Next gives a null
                    // Current.
                    var n = ConditionEval() ? IfTrue : IfFalse;
                    return Container.GetInstance(n == null ? Next : n, direction);
                case WorkflowInstanceDirection.Previous:
                    if (ConditionEval == null)
                        throw new ArgumentNullException("Condition");

                    // Moving back evaluates the same condition and lands on the chosen branch, not
                    // on Previous. Previous is used only when that branch is null.
                    var p = ConditionEval() ? IfTrue : IfFalse;
                    return Container.GetInstance(p == null ? Previous : p, direction);
                // Cancel, terminate and error are never resolved through a conditional; all three
                // throw.
                case WorkflowInstanceDirection.Cancel:
                case WorkflowInstanceDirection.Terminate:
                case WorkflowInstanceDirection.Error:
                default:
                    throw new NotSupportedException(direction.ToString());
            }
        }
        #endregion
    }
}
