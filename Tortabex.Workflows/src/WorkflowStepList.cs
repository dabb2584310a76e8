/*
 * A step made of an ordered run of single steps, kept as a doubly linked chain. Each item points
 * to its neighbours; the first item's Previous points to the list's own Previous, and the last
 * item's Next to the list's own Next. Every Insert, RemoveAt and indexer write relinks the
 * neighbours around the changed slot and then refreshes the two ends. When the container resolves
 * the list, it resolves to the first item when moving forward and the last when moving back, or to
 * the list's own neighbour when it is empty.
 */
namespace Tortabex.Workflows
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    /// <summary>
    /// List of workflow steps
    /// </summary>
    /// <typeparam name="TContent"></typeparam>
    public class WorkflowStepList<TContent>
        : WorkflowStepSingle<TContent>, System.Collections.Generic.IList<WorkflowStepSingle<TContent>>
    {
        public WorkflowStepList(WorkflowContainer<TContent> container,
            TContent content = default(TContent))
            : base(container, content)
        {
            Items = new List<WorkflowStepSingle<TContent>>();
        }
        #region Properties and Methods

        /// <summary>
        /// Backing store. It is assigned in the constructor, after the base constructor has already
        /// run.
        /// </summary>
        protected virtual List<WorkflowStepSingle<TContent>> Items { get; set; }

        /// <summary>
        /// Gets instance
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public override WorkflowStepBase<TContent> GetInstance(
            WorkflowInstanceDirection direction)
        {
            switch (direction)
            {
                case WorkflowInstanceDirection.Next:
                    // Empty list: moving forward goes straight to the list's Next. A null Next
                    // gives a null instance.
                    if (!(Items.Count >= 1))
                        return Container.GetInstance(Next, direction);
                    else
                        return Container.GetInstance(Items[0], direction);
                case WorkflowInstanceDirection.Previous:
                    if (!(Items.Count >= 1))
                        return Container.GetInstance(Previous, direction);
                    else
                        return Container.GetInstance(Items[Items.Count - 1], direction);
                case WorkflowInstanceDirection.Cancel:
                case WorkflowInstanceDirection.Terminate:
                case WorkflowInstanceDirection.Error:
                default:
                    throw new NotSupportedException(direction.ToString());
            }
        }

        /// <summary>
        /// Only Next and Previous changes, or an empty name, relink the end items. During base
        /// construction Content is assigned before Items exists; since that name is not one of
        /// these, Count is not read then.
        /// </summary>
        protected override void RaisePropertyChanged(string propertyName)
        {
            // fix for first/last elements:
            if (string.IsNullOrEmpty(propertyName) || propertyName == "Next" || propertyName == "Previous")
            {
                UpdatePreviousAndNextState();
            }
        }

        private void UpdatePreviousAndNextState()
        {
            if (Count > 0)
            {
                // Setting the ends on a nested conditional or list passes the link on to its own
                // branches or end items.
                this[0].Previous = Previous;
                this[Count - 1].Next = Next;
            }
        }
        #endregion

        #region IList<WorkflowStepSingle<TContent>>

        public int IndexOf(WorkflowStepSingle<TContent> item)
        {
            return Items.IndexOf(item);
        }

        public void Insert(int index, WorkflowStepSingle<TContent> item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // An out-of-range index throws here, before any links are changed.
            Items.Insert(index, item);
            // fix next:
            item.Next = item.Previous = null;
            if (index > 0)
            {
                // Example: list [A, B] with Insert(1, X) gives [A, X, B], with A.Next = X and
                // X.Previous = A, then B.Previous = X and X.Next = B.
                Items[index - 1].Next = item;
                item.Previous = Items[index - 1];
            }
            if ((index + 1) < Items.Count)
            {
                Items[index + 1].Previous = item;
                item.Next = Items[index + 1];
            }
            // update last item:
            UpdatePreviousAndNextState();
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
            // Only an interior removal needs bridging: removing index 1 from [A, X, B] links A and
            // B again. Removing the first or last item is handled by the end refresh. The removed
            // item keeps its old links.
            if (index > 0 && index < Items.Count)
            {
                Items[index - 1].Next = Items[index];
                Items[index].Previous = Items[index - 1];
            }
            UpdatePreviousAndNextState();
        }
        /// <summary>
        /// Gets or sets item at position
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public WorkflowStepSingle<TContent> this[int index]
        {
            get
            {
                return Items[index];
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // The replaced item is dropped with its links unchanged.
                Items[index] = value;
                // fix next:
                value.Previous = value.Next = null;
                if (index > 0)
                {
                    value.Previous = Items[index - 1];
                    Items[index - 1].Next = value;
                }
                if ((index + 1) < Items.Count)
                {
                    value.Next = Items[index + 1];
                    Items[index + 1].Previous = value;
                }
                UpdatePreviousAndNextState();
            }
        }

        public void Add(WorkflowStepSingle<TContent> item)
        {
            // Appending at Count makes the previous last item point to the new one, whose Next
            // then becomes the list's Next through the end refresh.
            this.Insert(Items.Count, item);
        }

        public void Clear()
        {
            // Only empties the store. The removed items keep their links to each other and to the
            // list's neighbours.
            Items.Clear();
        }

        public bool Contains(WorkflowStepSingle<TContent> item)
        {
            return Items.Contains(item);
        }

        public void CopyTo(WorkflowStepSingle<TContent>[] array, int arrayIndex)
        {
            Items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(WorkflowStepSingle<TContent> item)
        {
            // Removes only the first match found by IndexOf.
            var i = IndexOf(item);
            if (i >= 0)
            {
                RemoveAt(i);
                return true;
            }
            else
                return false;
        }

        public IEnumerator<WorkflowStepSingle<TContent>> GetEnumerator()
        {
            // Changing the list while enumerating makes this enumerator throw on its next step, as
            // with any List.
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        #endregion
    }
}
