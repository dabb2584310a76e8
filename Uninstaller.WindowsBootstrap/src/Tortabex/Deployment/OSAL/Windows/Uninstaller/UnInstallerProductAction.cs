/*
 * Names three product actions: delete, modify and reinstall.
 */
namespace Tortabex.Deployment.OSAL.Windows.Uninstaller
{
    #region Produit

    #region Enumeration


    enum UnInstallerProductAction
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 names none.
        /// </summary>
        Delete = 1,
        Modify,
        ReInstall
    }

    #endregion




    #endregion
}
