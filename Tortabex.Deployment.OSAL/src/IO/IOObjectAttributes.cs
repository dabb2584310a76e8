using System;

namespace Tortabex.Deployment.OSAL.IO
{

	/// <summary>
	/// Basic attributes of a data encapsulated into the repository.
	/// </summary>
	[Flags]
	public enum IOObjectAttributes : int
	{
		/// <summary>
		/// Normal data.
		/// </summary>
		Normal			= 0x00000001,

		/// <summary>
		/// System data.
		/// </summary>
		System	 		= 0x00000002,

        /// <summary>
        /// hide on user.
        /// </summary>
		Hidden	= 0x00000004,

        /// <summary>
        /// set file readonly.
        /// </summary>
		ReadOnly	= 0x00000008,

        /// <summary>
        /// set file archive flag.
        /// </summary>
		Archive	= 0x00000010,

        /// <summary>
        /// Same as Normal: a plain file system object.
        /// </summary>
		FileSystemObject = Normal
	}



}
