namespace Tortabex.Deployment.Package.Objects
{

  /// <summary>
  /// Values are explicit and skip 5, 6, 8, 9 and 10, so reordering members does not change them.
  /// Unknown is 0, the value of an unset field.
  /// </summary>
  public enum RegistryValueKind
  {
    Unknown = 0,

    /// <summary>
    /// The data is a Null terminated string
    /// </summary>
    String = 1,
    /// <summary>
    /// The data is a Null terminated string that contains unexpanded references to environment variables (for example, "%PATH%")
    /// </summary>
    ExpandString = 2,

    /// <summary>
    /// The data is a series of bytes in standard Intel byte order
    /// </summary>
    Binary = 3,
    /// <summary>
    /// The data is a DWORD value
    /// </summary>
    DWord = 4,
    /// <summary>
    /// The data is a list of Null terminated strings, the last terminated with two null characters
    /// </summary>
    MultiString = 7,
    /// <summary>
    /// The data is a 64 - bit number
    /// </summary>
    QWord = 11,

    Bin = Binary,
    Int32 = DWord,
    Strings = MultiString,
    Int64 = QWord,
    None = Unknown
  }

}
