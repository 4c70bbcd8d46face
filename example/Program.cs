/*
 * Runs the update flow once from the command line against the server URL given as the first
 * argument. It stores that URL in the shared plugin config, writes the service config file and
 * reloads both configs from it. It then asks the server for the newest plugin and service
 * versions, downloads the plugin zip into the temp folder, and writes the plugin version to the
 * registry and reads it back. Each result goes through Step to both the console and the log, and
 * the last line prints where today's log file should be.
 */
using System;
using System.Diagnostics;
using System.IO;
using ConfigManager;
using ConfigManager.Helpers;
using Core.Helpers;
using LogManager;

namespace Example
{
    /// <summary>
    /// Goes through the library as an updater would: config, versions, download, registry and log.
    /// Usage: Example.exe http://127.0.0.1:8080
    /// </summary>
    public static class Program
    {
        private static readonly ILogger Logger = new Logger("Example");

        public static void Main(string[] args)
        {
            // With no arguments, args[0] throws before anything is saved.
            ConfigStorage.PluginConfig.UpdateServer = args[0];
            // The save must come before the two loads, because the loaders read the file this call
            // writes; the tests show they throw when it is missing.
            SaveHelper.SaveServiceConfig();
            PluginConfigLoader.Load();
            FpsConfigLoader.Load();
            Step($"Config saved to {PathHelper.ServiceConfigFilePath}, update server {ConfigStorage.PluginConfig.UpdateServer}");

            // Read again after the reload, so it is the value that came back from the file.
            var server = ConfigStorage.PluginConfig.UpdateServer;
            var pluginVersion = WebHelper.GetLastPluginVersion(server);
            Step($"Newest plugin version: {pluginVersion}");
            Step($"Newest service version: {WebHelper.GetLastServiceVersion(server)}");

            Directory.CreateDirectory(PathHelper.TempFolderPath);
            var zipPath = Path.Combine(PathHelper.TempFolderPath, $"{pluginVersion}.zip");
            WebHelper.DownloadWebFile(WebHelper.GetUrlPluginReleaseZip(server, pluginVersion), zipPath);
            Step($"Plugin saved to {zipPath}");

            Core.Registry.Registry.Current.WriteRegistryValue("PluginVersion", pluginVersion);
            // The string.Empty default means an empty value is printed if the name is absent.
            Step($"Plugin version in the registry: {Core.Registry.Registry.Current.ReadRegistryValue("PluginVersion", string.Empty)}");

            // Built with the same day-month-year and process-name pattern that the log tests use
            // to find the file.
            Console.WriteLine($"Log file: {Path.Combine(PathHelper.ServiceLogsFolderPath, $"{DateTime.Now:dd-MM-yyyy}_{Process.GetCurrentProcess().ProcessName}.log")}");
        }

        private static void Step(string message)
        {
            Console.WriteLine(message);
            Logger.Info(message);
        }
    }
}
