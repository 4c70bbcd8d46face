/*
 * Runs a command line through a hidden command interpreter whose standard input is redirected, and
 * builds on that to register or unregister a service assembly with the InstallUtil tool found
 * under the Windows folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Core
{
    public class CMD
    {
        private const string CMD_UTIL_NAME          = "cmd";
        private const string EXIT_COMMAND           = "exit";
        private const string PATH_INSTALL_UTIL      = "Microsoft.NET/Framework/v4.0.30319/InstallUtil.exe";

        public static void Run(string command, bool adminRights = false)
        {
            var psi = new ProcessStartInfo
            {
                FileName               = CMD_UTIL_NAME,
                WorkingDirectory       = Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                UseShellExecute        = false,
                RedirectStandardInput  = true,
                RedirectStandardOutput = true,
                RedirectStandardError  = true,
                CreateNoWindow         = true,
                ErrorDialog            = false,
                WindowStyle            = ProcessWindowStyle.Hidden
            };
            
            psi.Verb = adminRights ? "runas" : "";

            // The command is typed into the interpreter's input, followed by the exit command so
            // the interpreter ends after it; the wait is capped at 120000 ms, after which the
            // handle is closed and the method returns whether or not the process has ended.
            using (var p = Process.Start(psi))
            {
                // Output and error are drained asynchronously so a full pipe cannot stall the
                // child.
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                p.StandardInput.WriteLine(command);
                p.StandardInput.WriteLine(EXIT_COMMAND);
                p.WaitForExit(120000);
                p.Close();
            }
        }

        /// <summary>
        /// The assembly path is quoted so spaces survive; the uninstall variant only adds
        /// /uninstall.
        /// </summary>
        public static void RunInstallService(string path) =>
            Run($@"{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), PATH_INSTALL_UTIL)} ""{path}""");

        public static void RunUninstallService(string path) =>
            Run($@"{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), PATH_INSTALL_UTIL)} ""{path}"" /uninstall");
    }
}
