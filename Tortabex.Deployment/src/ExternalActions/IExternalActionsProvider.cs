/*
 * Hooks through which outside code decides package conditions and runs custom actions for a
 * product installation package.
 */
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Products;
using Tortabex.Deployment.UI;

namespace Tortabex.Deployment.ExternalActions
{
  public interface IExternalConditionsProvider
  {
    /// <summary>
    /// The verdict comes back through the ref result, so an implementation sees the value the
    /// caller already set and may keep it or overwrite it.
    /// </summary>
    void ResolveCondition(
                          string customValue, 
                          ProductInstallationPackage product, 
                          ObjectAction action, 
                          object conditionObject,
                          ref bool result
    );
  }

  public interface IExternalCustomActionsProvider
  {
    /// <summary>
    /// The action is passed by ref, so an implementation can change which ObjectAction the caller
    /// gets back.
    /// </summary>
    void ExecuteCustomAction(
                              string customValue,
                              ProductInstallationPackage product, 
                              ref ObjectAction action, 
                              object actionObject);
  }
}
