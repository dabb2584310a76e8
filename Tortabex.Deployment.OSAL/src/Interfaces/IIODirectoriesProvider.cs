using System;
using Tortabex.Deployment.OSAL.IO;
using System.Collections.Generic;

namespace Tortabex.Deployment.OSAL.Interfaces
{
	/// <summary>
	/// OS specific informations provider
	/// </summary>
	public interface IIODirectoriesProvider 
	{
        /// <summary>
        /// Gets the free disk space available for the specified path.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidCastException"></exception>
        long GetDiskFreeSpace(string path);

        /// <summary>
        /// Determine whether the OS Platform support the GetDiskFreeSpace function.
        /// </summary>
        /// <returns>Return true when supported</returns>
        bool SupportGetDiskFreeSpace { get; }

        /// <summary>
        /// Parse the current path variable and replace <<variables>> by the corresponding systems or registered paths.
        /// Kown variables are : 
        /// CurrentFolder, SystemFolder, ProgramFilesFolder, UserApplicationDataFolder, DesktopFolder, UserStartMenuFolder, UserStartUpFolder.
        /// Actually known paths are : AddItem(DirectoryType directoryType, "targetpath");
        /// 
        /// Perforins a static formatting by default.
        /// Example : "<<CurrentFolder>>" -->> A24629D4A26A2622C8F5B2AD4259E262\AA0B08094003CC04B781ADE010B3ABAD\
        /// Recursivity : "<<WindowsFolder>>\<<WinFileSystemFolder>>" -->> C:\Windows\System32
        /// </summary>
        /// <param name="PathFmt">The path format with present variables</param>
        /// <param name="ContextVariables">The context variables available to use.  set "null" when not relevent.</param>
        /// <returns>Return a formated physical accessible path.</returns>
        string FormatPath(string PathFmt, Dictionary<string, string> ContextVariables);

        /// <summary>
        /// Registers a new variable that can be interpreted by the <see cref="FormatPath(string, Dictionary<string, string>)"/> method.
        /// </summary>
        /// <param name="variable">The variable name to register without bounded tokens.</param>
        /// <param name="value">The value associated with this variable</param>
        void AddRegisteredVariable(string variable, string value);

        /// <summary>
        /// Remove the registered variable from the storage with specified name.
        /// </summary>
        /// <param name="variable">The name of the variable to remove.</param>
        void RemoveRegisteredVariable(string variable);

		/// <summary>
		/// Suppress a directory located on target platform
		/// </summary>
        /// <param name="path">A complete path that need to be removed from current target plateform.</param>
        /// <returns>Return true when no error occured</returns>
		bool DeleteDirectory(SystemPathItem path);

		/// <summary>
		/// Create a directory on the target Platform.
		/// </summary>
        /// <param name="path">A complete path that need to be created on current target plateform.</param>
        /// <returns>Return true when no error occured</returns>
		bool CreateDirectory(SystemPathItem path);

		/// <summary>
		/// Indicates a directory exists on the target platform.
		/// </summary>
        /// <param name="path">A complete path that need to be checked on current target plateform.</param>
        /// <returns>Return true when target exists</returns>
		bool DirectoryExists(SystemPathItem path);

		/// <summary>
		///  Split a path in several parts using current Platform rules -> target_path = directory_separator.join(SplitPath(path, directoryType));
		/// </summary>
        /// <param name="path">A complete path that need to be checked on current target plateform.</param>
		/// <param name="directoryType">The directory type.</param>
		/// <returns>Retrun a string array of parts</returns>
		string[] SplitPath(string path, DirectoryType directoryType);

		/// <summary>
		/// Retrieve the directory separator for a specific path type.
		/// </summary>
		/// <returns></returns>
		string GetDirectorySeparator(DirectoryType parts_type);
		
        /// <summary>
        /// Returns true when a specified file exists on the target plateform.
        /// </summary>
        /// <param name="path">A complete path that need to be checked on current target plateform.</param>
        /// <returns>A boolean value indicating the file exists</returns>
        bool FileExists(SystemPathItem path);

        /// <summary>
        /// Gets available variables witch will be interpreted by the <see cref="FormatPath"/> method.
        /// </summary>
        string[] AvailableVariables { get; }

        /// <summary>
        /// gets the directory path use to store logs on this platform.
        /// </summary>
        /// <returns>A physical directory located in target platform kennel</returns>
        string GetLogsDirectory();

	}
}
