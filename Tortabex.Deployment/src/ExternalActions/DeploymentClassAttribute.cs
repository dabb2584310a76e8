/*
 * Marker attribute that carries no data. AttributeUsage limits it to class declarations.
 */
using System;

namespace Tortabex.Deployment.ExternalActions{
    [AttributeUsage(AttributeTargets.Class)]
    public class DeploymentClassAttribute : Attribute
    {
        public DeploymentClassAttribute()
        {
        }
    }
}
