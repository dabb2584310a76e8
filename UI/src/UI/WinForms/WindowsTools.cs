/*
 * Helpers for Windows: detecting an NT system of major version 6 or later, and starting a program
 * through the shell's "runas" verb so that it asks for elevation. Each argument is quoted
 * separately before being joined with spaces, so paths with spaces, quotes or trailing backslashes
 * reach the child process intact.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;
using Microsoft.Win32;

namespace UI.WinForms
{
	public static class WindowsTools
	{
		#region static properties
		public static bool IsRunningVistaOrLater
		{
			get
			{
				return Environment.OSVersion.Platform == PlatformID.Win32NT &&
					Environment.OSVersion.Version.Major >= 6;
			}
		}
		#endregion

		#region static functions
		/// <summary>
		/// Returns false if starting or waiting throws for any reason; otherwise true. When
		/// waitCompletion is false, it returns as soon as the process starts.
		/// </summary>
		public static bool StartVistaElevatedProgram(string path, string[] args, string workingDirectory, bool waitCompletion)
		{
			string arguments = string.Empty;

			if (args != null && args.Length > 0)
			{
				for (int i=0;i<args.Length;i++)
				{
					arguments = arguments+QuoteArgument(args[i]);
					if (i+1 < args.Length)
						arguments += " ";
				}
			}
			try
			{

				// start elevated
				ProcessStartInfo psi = new ProcessStartInfo();
				// The "runas" verb only takes effect through shell execution, which is why
				// UseShellExecute is set.
				psi.Verb = "runas"; 
				psi.UseShellExecute = true;
				psi.FileName = path;
				psi.Arguments = arguments;
				psi.WorkingDirectory = workingDirectory;
				using (Process p = Process.Start(psi))
				{
					if (waitCompletion)
						p.WaitForExit();
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		// Quotes an argument so that embedded quotes and trailing backslashes survive command line parsing.
		private static string QuoteArgument(string arg)
		{
			StringBuilder sb = new StringBuilder("\"");
			int backslashes = 0;
			// Backslashes are counted and written only when the next character is known. A null
			// argument becomes an empty quoted string.
			foreach (char c in arg ?? string.Empty)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
					sb.Append('\\', backslashes * 2 + 1);
				else
					sb.Append('\\', backslashes);
				sb.Append(c);
				backslashes = 0;
			}
			// Trailing backslashes are doubled so the closing quote is not escaped: C:\dir\
			// becomes "C:\dir\\".
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			return sb.ToString();
		}
		#endregion
	}
}
