namespace Tortabex.Deployment.WizardWorkflows
{
    /// <summary>
    /// Contains pages id constants
    /// </summary>
    public static class StandardPagesId
    {
        // Install
        /// <summary>
        /// Install_Welcome = "Install_Welcome";
        /// </summary>
        public static readonly string Install_Welcome = "Install_Welcome";
        /// <summary>
        /// Install_Licence = "Install_Licence";
        /// </summary>
        public static readonly string Install_Licence = "Install_Licence";
        /// <summary>
        /// Install_Readme = "Install_Readme";
        /// </summary>
        public static readonly string Install_Readme = "Install_Readme";
        /// <summary>
        /// Install_UnInstallOldVersionPrompt = "Install_UnInstallOldVersionPrompt";
        /// </summary>
        public static readonly string Install_UnInstallOldVersionPrompt = "Install_UnInstallOldVersionPrompt";
        /// <summary>
        /// Install_SelectWizardMode = "Install_SelectWizardMode";
        /// </summary>
        public static readonly string Install_SelectWizardMode = "Install_SelectWizardMode";
        /// <summary>
        /// Install_SelectComponents = "Install_SelectComponents";
        /// </summary>
        public static readonly string Install_SelectComponents = "Install_SelectComponents";
        /// <summary>
        /// Install_SelectTargetPath = "Install_SelectTargetPath";
        /// </summary>
        public static readonly string Install_SelectTargetPath = "Install_SelectTargetPath";
        /// <summary>
        /// Install_Ready = "Install_Ready";
        /// </summary>
        public static readonly string Install_Ready = "Install_Ready";
        /// <summary>
        /// Install_InstallProgress = "Install_InstallProgress";
        /// </summary>
        public static readonly string Install_InstallProgress = "Install_InstallProgress";
        /// <summary>
        /// Install_Cancel = "Install_Cancel";
        /// </summary>
        public static readonly string Install_Cancel = "Install_Cancel";
        /// <summary>
        /// Install_Error = "Install_Error";
        /// </summary>
        public static readonly string Install_Error = "Install_Error";
        /// <summary>
        /// Install_Success = "Install_Success";
        /// </summary>
        public static readonly string Install_Success = "Install_Success";


        //UnInstall

        /// <summary>
        /// UnInstall_Welcome = "UnInstall_Welcome";
        /// </summary>
        public static readonly string UnInstall_Welcome = "UnInstall_Welcome";
        /// <summary>
        /// UnInstall_SelectMode = "UnInstall_SelectMode";
        /// </summary>
        public static readonly string UnInstall_SelectMode = "UnInstall_SelectMode";
        /// <summary>
        /// UnInstall_Delete_Ready = "UnInstall_Delete_Ready";
        /// </summary>
        public static readonly string UnInstall_Delete_Ready = "UnInstall_Delete_Ready";
        /// <summary>
        /// UnInstall_Delete_Progress = "UnInstall_Delete_Progress";
        /// </summary>
        public static readonly string UnInstall_Delete_Progress = "UnInstall_Delete_Progress";
        /// <summary>
        /// UnInstall_ModifyInstalled_SelectComponents = "UnInstall_ModifyInstalled_SelectComponents";
        /// </summary>
        public static readonly string UnInstall_ModifyInstalled_SelectComponents = "UnInstall_ModifyInstalled_SelectComponents";
        /// <summary>
        /// UnInstall_ModifyInstalled_Ready = "UnInstall_ModifyInstalled_Ready";
        /// </summary>
        public static readonly string UnInstall_ModifyInstalled_Ready = "UnInstall_ModifyInstalled_Ready";
        /// <summary>
        /// UnInstall_ModifyInstalled_Progress = "UnInstall_ModifyInstalled_Progress";
        /// </summary>
        public static readonly string UnInstall_ModifyInstalled_Progress = "UnInstall_ModifyInstalled_Progress";
        /// <summary>
        /// UnInstall_ReInstall_Ready = "UnInstall_ReInstall_Ready";
        /// </summary>
        public static readonly string UnInstall_ReInstall_Ready = "UnInstall_ReInstall_Ready";
        /// <summary>
        /// UnInstall_ReInstall_Progress = "UnInstall_ReInstall_Progress";
        /// </summary>
        public static readonly string UnInstall_ReInstall_Progress = "UnInstall_ReInstall_Progress";
        /// <summary>
        /// UnInstall_Cancel = "UnInstall_Cancel";
        /// </summary>
        public static readonly string UnInstall_Cancel = "UnInstall_Cancel";
        /// <summary>
        /// UnInstall_Error = "UnInstall_Error";
        /// </summary>
        public static readonly string UnInstall_Error = "UnInstall_Error";
        /// <summary>
        /// UnInstall_Success = "UnInstall_Success";
        /// </summary>
        public static readonly string UnInstall_Success = "UnInstall_Success";
    }
}
