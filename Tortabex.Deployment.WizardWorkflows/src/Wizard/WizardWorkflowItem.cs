/*
 * Binds one wizard page, identified by id, to the workflow step that shows it. Its navigation
 * flags are read and written straight through to that step, and Next, Previous and Cancel forward
 * to the step's commands, so page code can drive the wizard without holding the step.
 * LocalProperties gives each page its own store, which starts empty.
 */
using System;
using System.Collections.Generic;
using Tortabex.Workflows;

namespace Tortabex.Deployment.WizardWorkflows.Wizard
{
  public class WizardWorkflowItem
  {
    public virtual WizardWorkflowDescriptor Descriptor { get; protected set; }

    public virtual string PageId { get; protected set; }

    public virtual Dictionary<string, object> LocalProperties { get; protected set; }

    public virtual WorkflowStepBase<WizardWorkflowItem> StepTarget { get; protected set; }

    /// <summary>
    /// Rejects a null or empty page id and a null step. The descriptor is not checked and may be
    /// null.
    /// </summary>
    public WizardWorkflowItem(WizardWorkflowDescriptor descriptor, WorkflowStepBase<WizardWorkflowItem> stepTarget, string pageId)
    {
      if (string.IsNullOrEmpty(pageId)) throw new ArgumentNullException(nameof(pageId));

      if (null == stepTarget) throw new ArgumentNullException(nameof(stepTarget));

      this.LocalProperties = new Dictionary<string, object>();

      this.Descriptor = descriptor;
      this.StepTarget = stepTarget;
      this.PageId = pageId;
    }

    public virtual bool CanNext
    {
      get 
      { 
        return this.StepTarget.CanNext; 
      }
      set
      {
        this.StepTarget.CanNext = value;
      }
    }

    public virtual bool CanPrevious
    {
      get 
      { 
        return this.StepTarget.CanPrevious; 
      }
      set
      {
        this.StepTarget.CanPrevious = value;
      }
    }

    public virtual bool CanCancel
    {
      get 
      { 
        return this.StepTarget.CanCancel; 
      }
      set
      {
        this.StepTarget.CanCancel = value;
      }
    }

    public virtual void Next()
    {
      this.StepTarget.Command_Next();
    }

    public virtual void Previous()
    {
      this.StepTarget.Command_Previous();
    }

    public virtual void Cancel()
    {
      this.StepTarget.Command_Cancel();
    }
  }
}
