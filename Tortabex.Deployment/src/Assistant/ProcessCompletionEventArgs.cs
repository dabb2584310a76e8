/*
 * Event data that says whether a process finished successfully. The parameterless constructor
 * leaves Success false until it is set.
 */
using System;

namespace Tortabex.Deployment.Assistant
{
    public class ProcessCompletionEventArgs : EventArgs
    {
        public ProcessCompletionEventArgs()
        {
        }

        public ProcessCompletionEventArgs(Boolean success)
        {
            Success = success;
        }

        public Boolean Success { get; set; }
    }
}
