/*
 * Holds one wizard's state: the pages registered by id, plus the flags and uninstall mode that the
 * builder's page conditions read when they run.
 */
using System;
using System.Collections.Generic;
using Tortabex.Workflows;

namespace Tortabex.Deployment.WizardWorkflows.Wizard
{
  public class WizardWorkflowDescriptor : WorkflowContainer<WizardWorkflowItem>
  {
    public virtual Dictionary<String, WizardWorkflowItem> Pages { get; protected set; }

    public WizardWorkflowDescriptor()
    {
      this.Pages = new Dictionary<string, WizardWorkflowItem>();
    }

    public virtual bool Has_InstallUnInstallOldVersionPrompt { get; set; }

    public virtual bool Has_LicencePage { get; set; }

    public virtual bool Has_ReadmePage { get; set; }

    public virtual bool Can_InstallEditSelectedComponents { get; set; }

    public virtual bool Can_InstallEditTargetPath { get; set; }

    /// <summary>
    /// Null means no install mode has been chosen yet; the mode selection page is shown only while
    /// this is null.
    /// </summary>
    public virtual bool? IsIn_InstallCustomSetupMode { get; set; }

    public virtual bool Can_UnInstallReInstall { get; set; }

    public virtual bool can_UnInstallModifyInstalledComponents { get; set; }

    public virtual UnInstall_Mode Mode_UnInstall { get; set; }
  }
}
