namespace Tortabex.Deployment.OSAL.Windows.Win32
{
	/// <summary>
	/// Reboot reason values.
	/// </summary>
	public enum RebootReason
	{
		/// <summary>
		/// The reason for rebooting is not attached.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// System reboot in order to complete application install.
		/// </summary>
		InstallApplication = 1,
		
		/// <summary>
		/// System reboot in order to complete application uninstall.
		/// </summary>
		UnInstallApplication = 2,
		
		/// <summary>
		/// System reboot in order to complete application update.
		/// </summary>
		UpdateApplication = 3
	}
}
