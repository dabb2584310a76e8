namespace Tortabex.Deployment.OSAL.IO.Compression
{
	/// <summary>
	/// Compression method
	/// </summary>
	public enum CompressionType : byte
	{
		/// <summary>
		/// No compression
		/// </summary>
		None = 0,

		/// <summary>
		/// GZIP System.IO class
		/// </summary>
		GZIP = 1,

		/// <summary>
		/// Zlib System.IO class
		/// </summary>
		Deflate = 2,

		/// <summary>
		/// Same as None
		/// </summary>
		NoCompression = None
	}
}
