namespace Tortabex.Deployment.Assistant
{
  /// <summary>
  /// Notices about operation process before to call/after called CustomOperationExecute
  /// </summary>
  public delegate bool CustomOperationMethod();
}
