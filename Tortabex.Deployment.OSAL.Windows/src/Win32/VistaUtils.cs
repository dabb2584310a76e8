using System;

namespace Tortabex.Deployment.OSAL.Windows.Win32
{
	public static class VistaUtils
	{
		public static bool IsRunningVistaOrLater
		{
			get
			{
				// Major version 6 is the first with UAC, so later versions pass too; non-NT
				// platforms always fail.
				return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
			}
		}
		
		public static bool StartVistaElevatedProgram(string path, string[] args, string workingDirectory, bool waitCompletion)
		{
			string argList = String.Empty;
			
			if (args != null && args.Length > 0)
			{
				for (int i = 0; i < args.Length; i++)
				{
					// Each argument is wrapped in quotes so embedded spaces survive, but an
					// argument containing a quote is passed as is. Trailing backslashes are doubled
					// because the closing quote follows; for example, C:\dir\ becomes "C:\dir\\".
					argList += "\"" + args[i] + new String('\\', args[i].Length - args[i].TrimEnd('\\').Length) + "\"";
					
					if (i + 1 < args.Length)
						argList += " ";
				}
			}
			
			try
			{
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
				// The runas verb needs UseShellExecute; a declined prompt throws and yields false.
				psi.Verb = "runas";
				psi.UseShellExecute = true;
				psi.FileName = path;
				psi.Arguments = argList;
				psi.WorkingDirectory = workingDirectory;
				
				using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
				{
					if (waitCompletion)
						p.WaitForExit();
				}
				
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
