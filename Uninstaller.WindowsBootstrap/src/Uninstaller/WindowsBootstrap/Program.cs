/*
 * Entry point of an uninstaller bootstrap that works in two modes. If a file named like the
 * executable but with a .cmdline extension sits beside it, its whole text runs through a hidden
 * cmd.exe and the program waits for it to finish. Otherwise the settings trailer appended to the
 * executable is read, the runtime it names is loaded, and the product's setup manager runs the
 * removal UI. If administrator rights are required, it relaunches itself elevated with the same
 * arguments on Vista or later. Errors end in a message box.
 */
using System;
using System.Reflection;
using Tortabex.Deployment.OSAL.Windows.Uninstaller;
using System.IO;
using Tortabex.Deployment.RuntimeManager.Client;
using System.Diagnostics;
using System.Windows.Forms;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.OSAL.Windows.Win32;

namespace Uninstaller.WindowsBootstrap
{
    class Program
    {
        static void Main(string[] args)
        {
            string path = Assembly.GetExecutingAssembly().Location;
            string dir = Path.GetDirectoryName(path);
            // For C:\x\Uninstall.exe this gives C:\x\Uninstall.cmdline.
            string cmdLinePath = Path.Combine(dir, Path.GetFileNameWithoutExtension(path) + ".cmdline");

            if (File.Exists(cmdLinePath))
            {
                string cmdLine = "";

                using (FileStream fs = new FileStream(cmdLinePath, FileMode.Open, FileAccess.Read))
                using (StreamReader sr = new StreamReader(fs))
                {
                    cmdLine = sr.ReadToEnd();
                }

                if (String.IsNullOrEmpty(cmdLine))
                {
                    MessageBox.Show(
                        String.Format("Le fichier {0} ne contient aucune donnée", cmdLinePath),
                        "Erreur",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                else
                {
                    try
                    {
                        ExecuteCommandLine(cmdLine);
                    }
                    catch (Exception Ex)
                    {
                        MessageBox.Show(Ex.ToString(), "Runtime Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

            }
            else
            {
                try
                {

                    UninstallerBinaryHeader header = new UninstallerBinaryHeader();

                    // Throws InvalidDataException when the executable has no valid trailer, and
                    // the catch below shows it.
                    header.Read();

                    RuntimeClient.LoadRuntime(
                        header.IsAdministrator,
                        header.RuntimeVersion
                        );

                    WrappedStart(args, header);

                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.ToString(), "Runtime Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private static void ExecuteCommandLine(string cmdLine)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();

            // /C makes cmd.exe run the text and then exit, so WaitForExit returns when the command
            // ends; the text is passed without quoting, so shell operators in it take effect.
            startInfo.Arguments = "/C " + cmdLine;
            startInfo.FileName = "cmd.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;

            Process commandProcess = Process.Start(startInfo);
            commandProcess.WaitForExit();

        }

        static void WrappedStart(string[] args
            , UninstallerBinaryHeader head)
        {
            try
            {

                // Created outside the inner try, so UnInitialize runs only on a manager that was
                // constructed, after UIRun or either throw below.
                SetupManager setup = new SetupManager(head.ProductGuid, null, false);

                try
                {


                    // Only removal is supported here, so a manager in install mode is refused.
                    if (setup.Mode == WizardMode.Install)
                        throw new InvalidOperationException("ManagerMode = Install. Invalid.");



                    switch (head.ProductAction)
                    {
                        case UnInstallerProductAction.Delete:
                            setup.UIRun();
                            break;

                        default:
                            throw new NotSupportedException(
                                String.Format("UninstallerAction:{0}", head.ProductAction.ToString()));

                    }
                }
                finally
                {
                    setup.UnInitialize();
                }

            }
            catch (AdministratorRightsRequiredForPackageException)
            {
                // Only this exception is handled here; any other one reaches the message box in
                // Main.
                if (VistaUtils.IsRunningVistaOrLater)
                {
                    // Waits for the elevated copy to finish; if the launch fails, for example
                    // because the user declines the prompt, control falls through to the message
                    // box.
                    if (VistaUtils.StartVistaElevatedProgram(
                        Assembly.GetEntryAssembly().Location,
                        args,
                        Environment.CurrentDirectory,
                        true))
                    {
                        return;
                    }
                }

                MessageBox.Show(
                    "L'installation nécessite de disposer des droits d'administrateur.",
                    "Accès non autorisé",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }
}
