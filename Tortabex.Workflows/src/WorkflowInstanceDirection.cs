namespace Tortabex.Workflows
{
    /// <summary>
    /// This is the direction of travel passed to GetInstance. Composite steps resolve only Next and
    /// Previous.
    /// </summary>
    public enum WorkflowInstanceDirection
    {
        /// <summary>
        /// Moving forward
        /// </summary>
        Next,
        /// <summary>
        /// Moving backwards
        /// </summary>
        Previous,
        /// <summary>
        /// Asks forward for complete work and report user
        /// </summary>
        Cancel,
        /// <summary>
        /// Same as cancel but completes work
        /// </summary>
        Terminate,
        /// <summary>
        /// Started moving in type user does not want to complete
        /// </summary>
        Error,
    }
}
