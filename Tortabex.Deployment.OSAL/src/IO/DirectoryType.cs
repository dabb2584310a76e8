namespace Tortabex.Deployment.OSAL.IO
{
	/// <summary>
	/// Directory type, talking about known environnement path.
	/// </summary>
	public enum DirectoryType : byte 
	{
		/// <summary>
		/// The path is a physical filesystem path
		/// </summary>
        FileSystem = 0x00000000,
		/// <summary>
		/// THe path is a access pointer within registration directory
		/// </summary>
        Registry = 0x00000001,
		/// <summary>
		/// Same as FileSystem: a path of the file system
		/// </summary>
        UnixStyle = FileSystem,
		/// <summary>
		/// Same as Registry: a path within the registration hive
		/// </summary>
        UnixStyleHive = Registry,
		/// <summary>
		/// Same as FileSystem: an absolute path of the file system
		/// </summary>
        AbsolutePath = FileSystem
    }
}
