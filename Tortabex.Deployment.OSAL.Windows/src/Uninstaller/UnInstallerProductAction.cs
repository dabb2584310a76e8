/*
 * Internal enum giving fixed numeric codes for uninstaller product actions.
 */
namespace Tortabex.Deployment.OSAL.Windows.Uninstaller
{
	internal enum UnInstallerProductAction
	{
		Delete = 1,
		/// <summary>
		/// Values are explicit, so the listing order doesn't change them.
		/// </summary>
		ReInstall = 3,
		Modify = 2
	}
}
