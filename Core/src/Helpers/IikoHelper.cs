/*
 * Inspects the local machine for the front application: whether a process whose name contains the
 * given text is running, and which user profiles hold its log folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Core.Helpers
{
    public class IikoHelper
    {
        private const string IikoFrontProcessName = "iikoFront.Net";
        private const string IikoLogsFolderPath = @"AppData\Roaming\iiko\CashServer\Logs";
        private const string UsersFolderName = "Users";

        public static bool IsFrontRun =>
            Process.GetProcesses().Any(i => i.ProcessName.Contains(IikoFrontProcessName));

        /// <summary>
        /// The users root is the parent of the Windows folder plus Users, e.g. C:\Windows gives
        /// C:\Users; only profiles where the logs path exists are kept.
        /// </summary>
        public static string[] SearchIikoPluginsLogsFolders() =>
            Directory.GetDirectories(Path.Combine(Directory
                    .GetParent(Environment.GetFolderPath(Environment.SpecialFolder.Windows)).FullName, UsersFolderName))
                .Select(item => Path.Combine(item, IikoLogsFolderPath))
                .Where(item => Directory.Exists(item)).ToArray();
    }
}
