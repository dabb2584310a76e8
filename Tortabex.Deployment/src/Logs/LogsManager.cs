/*
 * Manages installer log files in a platform-provided logs directory. It prunes logs that are too
 * old or beyond the count limit, picks a free file name, and attaches a trace listener so each
 * Trace call is written to that file. InitializeEventLog chains these steps, pruning before
 * creating the new log so the new file is not counted. The directory path is cached after the
 * first lookup, and the age and count limits are static settings shared across the process.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.OSAL.IO;
using System.Diagnostics;

namespace Tortabex.Deployment.Logs
{
    public static class LogsManager
    {
        /// <summary>
        /// Filled on first access. The directory's existence is still checked, and the directory
        /// created if missing, on every read of LogsDirectory.
        /// </summary>
        private static String logsDirectory = null;

        /// <summary>
        /// Chemin d'accès aux journaux d'installation
        /// </summary>
        public static String LogsDirectory
        {
            get
            {
                if (logsDirectory == null)
                {
                    logsDirectory = OSALProvider.CurrentProvider.CurrentPlatformProvider.DirectoriesProvider.GetLogsDirectory();
                }

                if (!OSALProvider.CurrentProvider.CurrentPlatformProvider.DirectoriesProvider.DirectoryExists(
                    new SystemPathItem(DirectoryType.AbsolutePath, logsDirectory)))
                    OSALProvider.CurrentProvider.CurrentPlatformProvider.DirectoriesProvider.CreateDirectory(new SystemPathItem(DirectoryType.AbsolutePath, logsDirectory));
                return logsDirectory;
            }
        }

        /// <summary>
        /// Ten days by default. A log whose creation time is at least this old is deleted, together
        /// with every older one.
        /// </summary>
        private static TimeSpan logsAgeLimit = new TimeSpan(10, 0, 0, 0);
        public static TimeSpan LogsAgeLimit
        {
            get
            {
                return logsAgeLimit;
            }
            set
            {
                logsAgeLimit = value;
            }
        }

        /// <summary>
        /// The default is 40. Compared against the zero-based index of logs sorted newest first.
        /// </summary>
        private static Int32 maxLogsCount = 40;
        public static Int32 MaxLogsCount
        {
            get
            {
                return maxLogsCount;
            }
            set
            {
                maxLogsCount = value;
            }
        }

        #region LimitLogs

        /// <summary>
        /// Liste de journaux d'installation
        /// </summary>
        public static FileInfo[] GetLogs()
        {
            // Reading LogsDirectory creates the directory if needed, so the empty-array branch
            // only matters if it cannot be created.
            DirectoryInfo LogsDirectoryInfo = new DirectoryInfo(LogsDirectory);
            if (LogsDirectoryInfo.Exists)
                return LogsDirectoryInfo.GetFiles();
            else
                return new FileInfo[] { };
        }

        /// <summary>
        /// Supprime les journaux d'installation trop anciens ou en surnombre
        /// </summary>
        public static void DeleteOldLogs()
        {
            List<FileInfo> Logs = new List<FileInfo>();
            Logs.AddRange(GetLogs());
            // Sorted by creation time, then reversed, so index 0 is the newest log.
            Logs.Sort(delegate(FileInfo a, FileInfo b)
            {
                return a.CreationTime.CompareTo(b.CreationTime);
            });
            Logs.Reverse();

            Boolean OutOfDate = false;
            FileInfo Current = null;

            for (int i = 0; i < Logs.Count; i++)
            {
                Current = Logs[i];

                // Once one log is too old or beyond the count, every older one is deleted too;
                // index i >= MaxLogsCount keeps 40 logs with the default 40.
                if (OutOfDate == false && (i >= MaxLogsCount || DateTime.Now.Subtract(Current.CreationTime) >= LogsAgeLimit))
                {
                    OutOfDate = true;
                }

                if (OutOfDate)
                {
                    // Attributes are reset first so that read-only files can be deleted. Any
                    // failure leaves that file in place and the loop continues.
                    try
                    {
                        Current.Attributes = FileAttributes.Normal;
                        Current.Delete();
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region Logs

        /// <summary>
        /// Crée un nouveau Journal
        /// </summary>
        public static FileInfo NewLog(String AppId)
        {
            // The name joins the app id and the current culture's long date, so logs from the same
            // day share a prefix.
            String LogName = String.Format("{0}-{1}", AppId, DateTime.Now.ToLongDateString());

            DirectoryInfo di = new DirectoryInfo(LogsDirectory);
            if (di.Exists == false)
                di.Create();

            // Appends a counter until the name is free. For example, with no log yet for the day
            // the name ends in 0.log; if that file exists, the next one ends in 1.log.
            int counter = 0;
            String filename = "";
            do
            {
                filename = LogName + counter.ToString() + ".log";
                counter++;
            } while (File.Exists(Path.Combine(di.FullName, filename)));

            return new FileInfo(Path.Combine(di.FullName, filename));
        }
        #endregion

        /// <summary>
        /// Each call adds another listener and opens another log file, so repeated calls write
        /// every trace line to several files.
        /// </summary>
        public static void InitializeEventLog()
        {
            DeleteOldLogs();
            FileInfo log_file = NewLog("DaldeVia.Tortabex.InstallerLog");
            TextWriterTraceListener logWriter = new TextWriterTraceListener(log_file.FullName);
            logWriter.TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ThreadId;
            Trace.Listeners.Add(logWriter);
            // AutoFlush makes each trace write reach the file without an explicit Flush call.
            Trace.AutoFlush = true;
        }
    }
}
