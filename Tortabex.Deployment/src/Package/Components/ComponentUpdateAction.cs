/*
 * Three component update actions, each stored in a single byte.
 */
using Tortabex.Data;
using Tortabex.Deployment.Installers;

namespace Tortabex.Deployment.Package.Components
{
  public enum ComponentUpdateAction
      : byte
  {
    None,
    Replace,
    Delete
  }
}
