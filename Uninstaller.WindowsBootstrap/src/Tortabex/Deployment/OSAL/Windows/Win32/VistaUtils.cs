using System;
using System.Diagnostics;

namespace Tortabex.Deployment.OSAL.Windows.Win32
{
    /// <summary>
    /// Utilitaire de gestion du contrôle de compte
    /// d'utilisateur de Windows Vista
    /// </summary>
    public static class VistaUtils
    {
        /// <summary>
        /// Détecte si l'OS en cours d'execution est vista ou ultérieur
        /// </summary>
        public static bool IsRunningVistaOrLater
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;

                return (
                    (os.Platform == PlatformID.Win32NT) &&
                    (os.Version.Major >= 6));
            }

        }

        /// <summary>
        /// Démarre un programme avec l'élévation
        /// </summary>
        /// <remarks>
        /// http://www.codeproject.com/KB/vista-security/ruggedvistalua.aspx
        /// </remarks>
        public static bool StartVistaElevatedProgram(
            string path,
            string[] args,
            string workingDirectory,
            Boolean waitCompletion)
        {
            string cmdLine = String.Empty;

            // Every argument is wrapped in quotes and separated by one space; for example, a and b
            // c become "a" "b c". A quote inside an argument is not escaped. Trailing backslashes
            // are doubled because the closing quote follows; for example, C:\dir\ becomes "C:\dir\\".
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    cmdLine += "\"" + args[i] + new String('\\', args[i].Length - args[i].TrimEnd('\\').Length) + "\"";

                    if (i + 1 < args.Length) cmdLine += " ";
                }
            }


            try
            {

                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                // The Verb property of the ProcessStartInfo class indicates
                // the 'action' that will be invoked on the file. 
                // By default, the value of this property is an empty
                // string "" - and this merely launches the program. 
                // If an alternate action is desired, this needs to be specified
                // as the value of the Verb property. Setting it to "RunAs" invokes
                // the new process with administrative privileges. 

                processStartInfo.Verb = "runas";

                // The runas verb only takes effect through the shell, so UseShellExecute has to be
                // true.
                processStartInfo.UseShellExecute = true;

                processStartInfo.FileName = path;

                //Define the arguments
                processStartInfo.Arguments = cmdLine;

                //Definir le cheminement
                processStartInfo.WorkingDirectory = workingDirectory;

                using (Process commandProcess = System.Diagnostics.Process.Start(processStartInfo))
                {
                    if (waitCompletion) commandProcess.WaitForExit();
                }


                return true;
            }
            catch
            { }

            return false;

        }
    }
}
