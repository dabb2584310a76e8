/*
 * Builds the page sequence of an install or uninstall wizard as a WizardWorkflowDescriptor. Make
 * picks the mode, and each Make_ method creates a fresh descriptor, sets a step list as its start
 * step and appends pages in display order. Most pages are wrapped in a conditional step whose
 * condition reads the descriptor's flags. Each page helper registers its WizardWorkflowItem in the
 * descriptor's Pages by id, so callers can find a page later. The cancel, error and success end
 * pages are not added to the list; they are stored as the descriptor's default steps.
 */
using System;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.WizardWorkflows.Utils;
using Tortabex.Workflows;
using Tortabex.Deployment.WizardWorkflows.Wizard;

namespace Tortabex.Deployment.WizardWorkflows
{
  public class StandardWizardBuilder
  {
    /// <summary>
    /// Set by the constructor, which rejects null.
    /// </summary>
    public virtual SetupManager Manager { get; protected set; }

    public StandardWizardBuilder(SetupManager manager)
    {
      if (null == manager) throw new ArgumentNullException(nameof(manager));

      this.Manager = manager;
    }

    /// <summary>
    /// Dispatches to the builder for the given mode. Both builders are virtual, so a subclass can
    /// replace either sequence. Any other WizardMode value throws NotSupportedException with the
    /// mode's name as the message. Each call returns a new descriptor, so wizards built by separate
    /// calls share no state.
    /// </summary>
    public virtual WizardWorkflowDescriptor Make(WizardMode mode)
    {
      switch (mode)
      {
        case WizardMode.Install:
          return this.Make_Install();

        case WizardMode.UnInstall:
          return this.Make_UnInstall();

        default:
          throw new NotSupportedException(mode.ToString());
      }
    }

    protected virtual WizardWorkflowDescriptor Make_Install()
    {
      WizardWorkflowDescriptor result = new WizardWorkflowDescriptor();
      // The list is both the descriptor's start step and the container for every page below, so
      // the order of the Add calls is the order in which pages come.
      WorkflowStepList<WizardWorkflowItem> lstStep = new WorkflowStepList<WizardWorkflowItem>(result);
      result.StartStep = lstStep;

      // Next is allowed, Previous is off because this page comes first, and Cancel keeps its
      // default of true.
      lstStep.Add(CreateBasicPage(result, StandardPagesId.Install_Welcome, true, false));

      // Each condition lambda captures result itself, not a copy of its flags. It therefore
      // returns what the descriptor holds at the moment the condition is invoked, so flags set
      // after Make returns still take effect.
      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.Install_Licence, delegate ()
                                                   {
                                                     return result.Has_LicencePage;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.Install_Readme, delegate ()
                                                   {
                                                     return result.Has_ReadmePage;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.Install_UnInstallOldVersionPrompt, delegate ()
                                                   {
                                                     return result.Has_InstallUnInstallOldVersionPrompt;
                                                   }));

      // The mode choice is offered only while IsIn_InstallCustomSetupMode is null and at least one
      // of the two edits is allowed. Once any value, true or false, is stored, this returns false.
      // Example: null, components editable, path not editable gives true.
      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.Install_SelectWizardMode, delegate ()
                                                   {
                                                     if (result.IsIn_InstallCustomSetupMode.HasValue) return false;

                                                     return result.Can_InstallEditSelectedComponents || result.Can_InstallEditTargetPath;
                                                   }));

      // The components page needs custom mode explicitly true and component editing allowed; a
      // null or false custom mode returns false. With custom mode true and only path editing
      // allowed, this page is skipped and the path page below returns true.
      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.Install_SelectComponents, delegate ()
                                                   {
                                                     if(result.IsIn_InstallCustomSetupMode.HasValue && result.IsIn_InstallCustomSetupMode.Value)
                                                       return result.Can_InstallEditSelectedComponents;

                                                     return false;
                                                   }));

      // Same rule as above, gated on Can_InstallEditTargetPath.
      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.Install_SelectTargetPath, delegate ()
                                                   {
                                                     if (result.IsIn_InstallCustomSetupMode.HasValue && result.IsIn_InstallCustomSetupMode.Value)
                                                       return result.Can_InstallEditTargetPath;

                                                     return false;
                                                   }));

      // The ready and progress pages are unconditional and keep every navigation flag at its
      // default of true.
      lstStep.Add(CreateBasicPage(result, StandardPagesId.Install_Ready));

      lstStep.Add(CreateBasicPage(result, StandardPagesId.Install_InstallProgress));

      // End pages allow only Next; they are reached through these defaults for cancel, error and
      // normal completion.
      result.Default_CancelStep = CreateEndPage(result, StandardPagesId.Install_Cancel);

      result.Default_ErrorStep = CreateEndPage(result, StandardPagesId.Install_Error);

      result.Default_TerminateStep = CreateEndPage(result, StandardPagesId.Install_Success);

      return result;
    }

    protected virtual WizardWorkflowDescriptor Make_UnInstall()
    {
      WizardWorkflowDescriptor result = new WizardWorkflowDescriptor();
      // This is set before any condition runs, so the SelectMode condition below returns true
      // unless the flag is cleared afterwards.
      result.Can_UnInstallReInstall = true;

      WorkflowStepList<WizardWorkflowItem> lstStep = new WorkflowStepList<WizardWorkflowItem>(result);
      result.StartStep = lstStep;

      // The welcome page has no Previous. Its StepNext handler resets Mode_UnInstall to Delete, so
      // Delete stays the mode unless the select-mode page changes it.
      lstStep.Add(CreateBasicPage(result, StandardPagesId.UnInstall_Welcome, true, false, true, delegate (object sender, EventArgs e)
                                                   {
                                                     result.Mode_UnInstall = UnInstall_Mode.Delete;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_SelectMode, delegate ()
                                                   {
                                                     return result.can_UnInstallModifyInstalledComponents || result.Can_UnInstallReInstall;
                                                   }));

      // The remaining pages form three branches keyed on Mode_UnInstall: Delete has Ready and
      // Progress, ModifyInstalledComponents has a component selection before Ready and Progress,
      // and ReInstall has Ready and Progress. Only the conditions of the current mode's branch
      // return true. Example: with ReInstall, the five Delete and Modify conditions return false
      // and the last two return true.
      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_Delete_Ready, delegate ()
                                                   {
                                                     return UnInstall_Mode.Delete == result.Mode_UnInstall;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_Delete_Progress, delegate ()
                                                   {
                                                     return UnInstall_Mode.Delete == result.Mode_UnInstall;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_ModifyInstalled_SelectComponents, delegate ()
                                                   {
                                                     return UnInstall_Mode.ModifyInstalledComponents == result.Mode_UnInstall;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_ModifyInstalled_Ready, delegate ()
                                                   {
                                                     return UnInstall_Mode.ModifyInstalledComponents == result.Mode_UnInstall;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_ModifyInstalled_Progress, delegate ()
                                                   {
                                                     return UnInstall_Mode.ModifyInstalledComponents == result.Mode_UnInstall;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_ReInstall_Ready, delegate ()
                                                   {
                                                     return UnInstall_Mode.ReInstall == result.Mode_UnInstall;
                                                   }));

      lstStep.Add(CreateConditionnedPage(result, StandardPagesId.UnInstall_ReInstall_Progress, delegate ()
                                                   {
                                                     return UnInstall_Mode.ReInstall == result.Mode_UnInstall;
                                                   }));

      result.Default_CancelStep = CreateEndPage(result, StandardPagesId.UnInstall_Cancel);

      result.Default_ErrorStep = CreateEndPage(result, StandardPagesId.UnInstall_Error);

      result.Default_TerminateStep = CreateEndPage(result, StandardPagesId.UnInstall_Success);

      return result;
    }

    /// <summary>
    /// Builds a terminal step whose page allows only Next, with Cancel and Previous fixed off. The
    /// item constructor throws on a null or empty id before the id reaches Pages. Assigning through
    /// the Pages indexer replaces any earlier page with the same id instead of throwing.
    /// </summary>
    private WorkflowStepFinal<WizardWorkflowItem> CreateEndPage(WizardWorkflowDescriptor descriptor, string id, EventHandler onNext = null)
    {
      WorkflowStepFinal<WizardWorkflowItem> result = new WorkflowStepFinal<WizardWorkflowItem>(descriptor);

      WizardWorkflowItem item = new WizardWorkflowItem(descriptor, result, id);
      result.Content = item;
      descriptor.Pages[id] = item;
      result.CanCancel = false;
      result.CanNext = true;
      result.CanPrevious = false;

      // The handler is attached only when one is given. It runs through a wrapper that forwards
      // sender and arguments unchanged.
      if (null != onNext)
        result.StepNext += delegate (object sender, EventArgs e) { onNext(sender, e); };

      return result;
    }

    /// <summary>
    /// Builds a single step whose content is a new item bound to that step, and registers the item
    /// in Pages under its id. The navigation flags default to allowed, and each non-null handler is
    /// subscribed to the matching step event.
    /// </summary>
    private WorkflowStepSingle<WizardWorkflowItem> CreateBasicPage(WizardWorkflowDescriptor descriptor, string id,
                                                                  bool canNext = true, bool canPrevious = true, bool canCancel = true,
                                                                  EventHandler onNext = null, EventHandler onPrevious = null, EventHandler onCancel = null)
    {
      WorkflowStepSingle<WizardWorkflowItem> result = new WorkflowStepSingle<WizardWorkflowItem>(descriptor);

      WizardWorkflowItem item = new WizardWorkflowItem(descriptor, result, id);
      result.Content = item;
      descriptor.Pages[id] = item;

      result.CanCancel = canCancel;
      result.CanNext = canNext;
      result.CanPrevious = canPrevious;

      if (null != onNext)
        result.StepNext += delegate (object sender, EventArgs e) { onNext(sender, e); };

      if (null != onPrevious)
        result.StepPrevious += delegate (object sender, EventArgs e) { onPrevious(sender, e); };

      if (null != onCancel)
        result.StepCancel += delegate (object sender, EventArgs e) { onCancel(sender, e); };

      return result;
    }

    /// <summary>
    /// Builds the page as a basic step, then returns a conditional step that wraps it. The wrapper
    /// goes into the step list, while Pages holds the item whose StepTarget is the inner step, so
    /// navigation calls made on the item act on the inner step.
    /// </summary>
    private WorkflowStepSingle<WizardWorkflowItem> CreateConditionnedPage(WizardWorkflowDescriptor descriptor, string id, WorkflowStepConditional_ConditionEval displayCondition,
                                                                         bool canNext = true, bool canPrevious = true, bool canCancel = true,
                                                                          EventHandler onNext = null, EventHandler onPrevious = null, EventHandler onCancel = null)
    {
      WorkflowStepSingle<WizardWorkflowItem> item = this.CreateBasicPage(descriptor, id, canNext, canPrevious, canCancel, onNext, onPrevious, onCancel);

      return this.CreateConditionStep(descriptor, displayCondition, item, null);
    }

    /// <summary>
    /// IfTrue holds the page, and CreateConditionnedPage passes null for IfFalse. The conditional
    /// step is returned as a WorkflowStepSingle, so it can be added to the list like any other
    /// page.
    /// </summary>
    private WorkflowStepSingle<WizardWorkflowItem> CreateConditionStep(WizardWorkflowDescriptor descriptor, WorkflowStepConditional_ConditionEval condition,
                                                                      WorkflowStepSingle<WizardWorkflowItem> ifTrue, WorkflowStepSingle<WizardWorkflowItem> ifFalse)
    {
      return new WorkflowStepConditional<WizardWorkflowItem>(condition, descriptor)
      {
        IfFalse = ifFalse,
        IfTrue = ifTrue
      };
    }
  }
}
