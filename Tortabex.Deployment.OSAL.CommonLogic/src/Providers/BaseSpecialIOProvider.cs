/*
 * Writes, backs up and deletes the payload of one installed item, which is either a file on disk
 * or a registry value named by target_file_name. Payload data travels compressed: writes
 * decompress data_stream into the target, and file backups compress the current file into
 * current_data_stream. Registry values go through RegistryContentHelper, which reads and writes
 * them using a value kind kept in data_properties. Shell links and delayed moves do nothing here,
 * and the delayed-move methods answer false.
 */
namespace Tortabex.Deployment.OSAL.CommonLogic.Providers
{
    using System;
    using System.Collections.Generic;
    using Tortabex.Deployment.Package.Helpers;

    /// <summary>
    /// Implants Tortabex.Deployment.OSAL.Interfaces.ISpecialIOProvider
    /// </summary>
    public class BaseSpecialIOProvider : Tortabex.Deployment.OSAL.Interfaces.ISpecialIOProvider
    {
        public virtual Tortabex.Deployment.Compression.CompressedStreamsProvider CompressedStreamsProvider { get; protected set; }

        public virtual Tortabex.Deployment.Package.Helpers.RegistryContentHelper RegistryContentHelper { get; protected set; }

        public BaseSpecialIOProvider()
        {
            CompressedStreamsProvider = new Tortabex.Deployment.Compression.CompressedStreamsProvider();

            RegistryContentHelper = new RegistryContentHelper();
        }

        /// <summary>
        /// Rewinds the source before decompressing, so a stream that was already read is still
        /// written in full; the target is flushed but not rewound or closed.
        /// </summary>
        public virtual void WriteStream(System.IO.Stream target, Tortabex.Deployment.OSAL.IO.IOObjectAttributes file_attributes, Tortabex.Data.IEntry file_properties, System.IO.Stream data_stream, Tortabex.Data.IEntry data_properties, Tortabex.Deployment.OSAL.IO.Compression.CompressionType data_compressionType)
        {

            data_stream.Position = 0;
            CompressedStreamsProvider.UnCompress(data_stream, target, data_compressionType);
            target.Flush();
        }

        public virtual void WriteFile(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string target_file_name, Tortabex.Deployment.OSAL.IO.IOObjectAttributes file_attributes, Tortabex.Data.IEntry file_properties, System.IO.Stream data_stream, Tortabex.Data.IEntry data_properties, Tortabex.Deployment.OSAL.IO.Compression.CompressionType data_compressionType)
        {
            switch (directoryType)
            {
                case Tortabex.Deployment.OSAL.IO.DirectoryType.FileSystem:
                    // FileMode.Create overwrites any existing file, and the stream is closed once
                    // the write ends.
                    using (var target = new System.IO.FileStream(target_file_name, System.IO.FileMode.Create))
                        WriteStream(target, file_attributes, file_properties, data_stream, data_properties, data_compressionType);
                    break;

                case Tortabex.Deployment.OSAL.IO.DirectoryType.Registry:
                    // Registry values are decompressed into a temporary stream, rewound, parsed
                    // using the kind stored in data_properties, and then written as a typed value.
                    var valueKind = RegistryContentHelper.GetValueKind(data_properties);
                    using (var tmp = Tortabex.Data.Common.Streams.TemporaryStream.Create())
                    {
                        WriteStream(tmp, file_attributes, file_properties, data_stream, data_properties, data_compressionType);
                        tmp.Position = 0;
                        var uncompressed_object = RegistryContentHelper.ReadValue(tmp, valueKind);
                        Tortabex.Deployment.OSAL.CommonLogic.Utils.RegistryUtils.Provider.WriteValue(target_file_name, uncompressed_object, valueKind);
                    }
                    break;
                default:
                    throw new NotSupportedException(directoryType.ToString());
            }
        }

        /// <summary>
        /// Fills current_data_stream and current_attributes from what exists now; a missing file or
        /// value throws rather than producing an empty backup.
        /// </summary>
        public virtual void CreateBackup(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string target_file_name,
            out Tortabex.Deployment.OSAL.IO.IOObjectAttributes current_attributes,
            Tortabex.Data.IEntry file_properties,
            System.IO.Stream current_data_stream,
            Tortabex.Data.IEntry data_properties,
            Tortabex.Deployment.OSAL.IO.Compression.CompressionType data_compressionType)
        {
            switch (directoryType)
            {
                case Tortabex.Deployment.OSAL.IO.DirectoryType.FileSystem:
                    var fInfo = new System.IO.FileInfo(target_file_name);
                    if (!fInfo.Exists)
                        throw new System.IO.FileNotFoundException(target_file_name);


                    #region Assure the base file attributes
                    // Only the Hidden, ReadOnly and System flags are carried over, added to
                    // FileSystemObject; e.g. a hidden read-only file yields FileSystemObject |
                    // Hidden | ReadOnly.
                    current_attributes = OSAL.IO.IOObjectAttributes.FileSystemObject;
                    if ((fInfo.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
                        current_attributes |= OSAL.IO.IOObjectAttributes.Hidden;
                    if ((fInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        current_attributes |= OSAL.IO.IOObjectAttributes.ReadOnly;
                    if ((fInfo.Attributes & System.IO.FileAttributes.System) == System.IO.FileAttributes.System)
                        current_attributes |= OSAL.IO.IOObjectAttributes.System;
                    #endregion

                    using (var input_stream = new System.IO.FileStream(target_file_name, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // Truncates and rewinds the output first, so leftover bytes from a reused
                        // stream cannot follow the compressed data.
                        current_data_stream.SetLength(0);
                        current_data_stream.Position = 0;
                        CompressedStreamsProvider.Compress(input_stream, current_data_stream, data_compressionType);
                    }
                    break;

                case Tortabex.Deployment.OSAL.IO.DirectoryType.Registry:
                    if (!Tortabex.Deployment.OSAL.CommonLogic.Utils.RegistryUtils.Provider.ValueExists(target_file_name))
                        throw new System.Collections.Generic.KeyNotFoundException(target_file_name);

                    Tortabex.Deployment.Package.Objects.RegistryValueKind kind;
                    var value = Tortabex.Deployment.OSAL.CommonLogic.Utils.RegistryUtils.Provider.ReadValue(target_file_name, out kind);
                    // A registry backup records the value kind and an IsBackup flag in
                    // data_properties and writes the raw value through RegistryContentHelper.
                    // data_compressionType is not applied here, and the attributes are set to
                    // FileSystemObject.
                    RegistryContentHelper.SetValueKind(data_properties, kind);
                    data_properties["IsBackup"].setValue<bool>(true);
                    RegistryContentHelper.WriteValue(current_data_stream, kind, value);
                    current_attributes = OSAL.IO.IOObjectAttributes.FileSystemObject;
                    break;
                default:
                    throw new NotSupportedException(directoryType.ToString());
            }
        }

        /// <summary>
        /// A missing file or value is a no-op, so deleting the same item twice does not throw.
        /// </summary>
        public virtual void DeleteFile(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string target_file_name, Tortabex.Data.IEntry file_properties)
        {
            switch (directoryType)
            {
                case Tortabex.Deployment.OSAL.IO.DirectoryType.FileSystem:
                    if (System.IO.File.Exists(target_file_name))
                        System.IO.File.Delete(target_file_name);
                    break;

                case Tortabex.Deployment.OSAL.IO.DirectoryType.Registry:
                    if (Tortabex.Deployment.OSAL.CommonLogic.Utils.RegistryUtils.Provider.ValueExists(target_file_name))
                        Tortabex.Deployment.OSAL.CommonLogic.Utils.RegistryUtils.Provider.DeleteValue(target_file_name);
                    break;
                default:
                    throw new NotSupportedException(directoryType.ToString());
            }
        }

        /// <summary>
        /// Does nothing in this class, so no link is created.
        /// </summary>
        public virtual void WriteShellLink(string target_file_name, Tortabex.Deployment.OSAL.IO.IOObjectAttributes file_attributes, string target, string arguments, string description, string icon, string workingDirectory)
        {
        }

        /// <summary>
        /// Delayed moves are not supported here: CanMoveFileDelayed answers false, and
        /// MoveFileDelayed returns false without moving anything.
        /// </summary>
        public virtual bool CanMoveFileDelayed(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string source_file_name)
        {
            return false;
        }

        public virtual bool MoveFileDelayed(Tortabex.Deployment.OSAL.IO.DirectoryType directoryType, string source_file_name, string target_file_name)
        {
            return false;
        }
    }
}
