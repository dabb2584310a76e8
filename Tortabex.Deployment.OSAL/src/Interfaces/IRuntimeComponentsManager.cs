namespace Tortabex.Deployment.OSAL.Interfaces
{
    /// <summary>
    /// Define an abstract layer used to list the runtime files used to operate this component.
    /// </summary>
    public interface IRuntimeComponentsManager
    {
        /// <summary>
        /// Return an array of files related to the runtime components installer.
        /// </summary>
        /// <param name="includeDebugInformations">Include debug informations</param>
        /// <returns>An array of file names that can be directly used by the installer.</returns>
        string[] EnumRuntimeFiles(bool includeDebugInformations=true);
        
        /// <summary>
        /// Install components of the  current runtime within nuppkg.
        /// </summary>
        /// <param name="asAdmin">Indicate that component may try to be installed in GAC, or a system location.</param>
        /// <param name="includeDebugInfo">indicate is you want to include or not the debugging informations.</param>
        void InstallRuntime(bool asAdmin, bool includeDebugInfo=true);
    }
}
