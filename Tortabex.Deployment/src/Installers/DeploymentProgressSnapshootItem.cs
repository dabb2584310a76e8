using System;

namespace Tortabex.Deployment.Installers
{
  /// <summary>
  /// Defines the set of useful progress informations in a process execution
  /// </summary>
  [Flags]
  public enum DeploymentProgressSnapshootItem
  {
    /// <summary>
    /// Gets the progress value in a process execution
    /// </summary>
    progressValue = (1 << 0),
    /// <summary>
    /// Gets the maximum progress value value in a process execution
    /// </summary>
    progressMax = (1 << 1),
    /// <summary>
    /// Gets the progress value of the current process in a process execution
    /// </summary>
    subProgressValue = (1 << 2),
    /// <summary>
    /// Gets the maximum progress value of the current process in a process execution
    /// </summary>
    subProgressMax = (1 << 3),
    /// <summary>
    /// Gets the action type of the current process in a process execution
    /// </summary>
    actionType = (1 << 4),
    /// <summary>
    /// Gets the global action title of the current process in a process execution
    /// </summary>
    actionTitle = (1 << 5),
    /// <summary>
    /// Gets the global action description of the current process in a process execution
    /// </summary>
    actionDescription = (1 << 6),
    /// <summary>
    /// Gets the sub action description of the current process in a process execution
    /// </summary>
    actionSubDescription = (1 << 7),
    /// <summary>
    /// Gets all the informations defined by this members
    /// </summary>
    all = 0xFF
  }
}
