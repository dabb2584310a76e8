using System.IO;
using Tortabex.Deployment.OSAL.IO.Compression;
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Data;

namespace Tortabex.Deployment.OSAL.Interfaces
{
    /// <summary>
    /// This interfaces provide an abstraction level for common IO operations 
    /// -> Including Backuring data into a given repository...
    /// </summary>
    public interface ISpecialIOProvider
    {
        /// <summary>
        /// Write a file data to another stream with vitual additionnal informations and file data attributes.
        /// Usually called to perform standard install or patching operations with already uncompressed data streams.
        /// </summary>
        /// <param name="target">Target stream where data will be store </param>
        /// <param name="file_attributes">File attributes to set</param>
        /// <param name="file_properties">Veryfications stuffs to store if requested</param>
        /// <param name="data_stream">The stream containing source data for added file</param>
        /// <param name="data_properties">Verification informations related to the added data set</param>
        /// <param name="data_compressionType">Compression type: actualy supported compression types : actualy supported compression type <see cref="CompressionType"/>.</param>
        void WriteStream(Stream target, IOObjectAttributes file_attributes, IEntry file_properties, Stream data_stream, IEntry data_properties, CompressionType data_compressionType);

        /// <summary>
        /// Write a file data to another physical path with vitual additionnal informations and file data attributes.
        /// Usually called to perform standard install or patching operations with already uncompressed data streams.
        /// </summary>
        /// <param name="directoryType">The type of target directory.</param>
        /// <param name="target_file_name">Physical target file path</param>
        /// <param name="file_attributes">File attributes to set </param>
        /// <param name="file_properties">Veryfications stuffs to store if requested</param>
        /// <param name="data_stream">The stream containing source data for added file</param>
        /// <param name="data_properties">Verification informations related to the added data set</param>
        /// <param name="data_compressionType">Compression type: actualy supported compression types : actualy supported compression type <see cref="CompressionType"/>.</param>
        void WriteFile(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string target_file_name, IOObjectAttributes file_attributes, IEntry file_properties, Stream data_stream, IEntry data_properties, CompressionType data_compressionType);

        /// <summary>
        /// Delete a file data to another physical path with vitual additionnal informations and file data attributes.
        /// Usually called to perform standard install or patching operations with already uncompressed data streams.
        /// </summary>
        /// <param name="directoryType">The type of target directory.</param>
        /// <param name="target_file_name">Physical target file path</param>
        /// <param name="file_properties">Veryfications stuffs to store if requested</param>
        void DeleteFile(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string target_file_name, IEntry file_properties);

        /// <summary>
        /// Write an empty file to specified target location with specified file attributes.
        /// </summary>
        /// <param name="target_file_name">The name of the file to write</param>
        /// <param name="file_attributes">The file attributes to apply to the file.</param>
        /// <param name="target">Target assembly **filesystem Path**</param>
        /// <param name="arguments">Execution argumens stuff</param>
        /// <param name="description">Shell description</param>
        /// <param name="icon">The icon file absolute or relative path</param>
        /// <param name="workingDirectory">Where program must be executed</param>
        void WriteShellLink(string target_file_name, IOObjectAttributes file_attributes, string target, string arguments, string description, string icon, string workingDirectory
            );

        /// <summary>
        /// Create a backup of the current file and output it into the specified data stream.
        /// </summary>
        /// <param name="directoryType">The type of target directory.</param>
        /// <param name="target_file_name">The physical path to the target file.</param>
        /// <param name="current_attributes">The attributes associated with the existing file.</param>
        /// <param name="file_properties">Verification file stuffs of the backuped target file.</param>
        /// <param name="current_data_stream">The stream containing the current data of the file.</param>
        /// <param name="data_properties">Verification data stuffs of the backuped target data.</param>
        /// <param name="data_compressionType">Compression type: actualy supported compression types : actualy supported compression type <see cref="CompressionType"/>.</param>
        void CreateBackup(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string target_file_name, 
            out IOObjectAttributes current_attributes, 
            IEntry file_properties, 
            Stream current_data_stream, 
            IEntry data_properties, CompressionType data_compressionType);

        /// <summary>
        /// Indicates that the specified file can be removed by the MoveFileDelayed method.
        /// </summary>
        /// <param name="directoryType">The type of target directory.</param>
        /// <param name="source_file_name">The physcical path to the file.</param>
        /// <returns>Return true when file can be move</returns>
        bool CanMoveFileDelayed(DirectoryType directoryType, string source_file_name);

        /// <summary>
        /// Move the file when the user reboot or close his application depending the OS.
        /// This very important step must be called only when it's not possible to move an already in used file.
        /// </summary>
        /// <param name="directoryType">The type of target directory.</param>
        /// <param name="source_file_name">The source file name/path</param>
        /// <param name="target_file_name">The target file name/path</param>
        /// <returns>Return true when there are no errors</returns>
        bool MoveFileDelayed(DirectoryType directoryType, string source_file_name, string target_file_name);


    }
}
