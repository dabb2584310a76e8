/*
 * Only two distinct values exist: every other member is an alias of Source or Insalled.
 */
namespace Tortabex.Deployment.Installers.Packages
{
  public enum ProductSourceMode
  {
    Source,
    Insalled,
    Instance = Insalled,
    Installation = Source,
    AlwaysInLocal = Insalled,
    AlwaysOutLocal = Source,
    Original = Source,
    Default = Source,
    InstalledProduct = Insalled
  }

}
