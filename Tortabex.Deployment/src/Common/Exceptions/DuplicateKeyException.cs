/*
 * Exception for a key that is already present; it adds nothing beyond the standard Exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{

  [Serializable]
  public class DuplicateKeyException : Exception
  {
    public DuplicateKeyException() { }
    public DuplicateKeyException(string message) : base(message) { }
    public DuplicateKeyException(string message, Exception inner) : base(message, inner) { }
    /// <summary>
    /// Needed so that the Serializable attribute's runtime serialization can rebuild the exception.
    /// </summary>
    protected DuplicateKeyException(
      SerializationInfo info,
      StreamingContext context)
        : base(info, context) { }
  }

}
