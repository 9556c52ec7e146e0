using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Win7infInstaller
{
	class Program
	{
		static void Main(string[] args)
		{
			// Major version 6 is Vista; on older systems the tool exits doing nothing.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				// The working directory is the executable's folder, so the relative usbser.inf
				// path resolves beside it.
				Process p = new Process
				{
					StartInfo =
					{
						FileName = "pnputil.exe",
						// "-a" adds the driver package on Vista and 7, and later pnputil versions still take it.
						Arguments = "-a usbser.inf",
						WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
						CreateNoWindow = true,
						UseShellExecute = false,
						RedirectStandardOutput = true,
					}
				};
				p.Start();
				p.WaitForExit();
				// pnputil's failure becomes the installer's exit code.
				Environment.ExitCode = p.ExitCode;
			}
		}
	}
}
