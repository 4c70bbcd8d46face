/*
 * Tests the loaders and savers, which share the static ConfigStorage instances and one service
 * config file. Because of that shared state, parallel test runs are turned off for the whole
 * assembly. Dispose runs after each test: it deletes the config file and the plugins folder and
 * puts fresh PluginConfig and FpsConfig objects back into storage, so each test starts empty.
 */
using System;
using System.IO;
using ConfigManager;
using ConfigManager.Helpers;
using ConfigManager.Models;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ConfigManagerTests : IDisposable
    {
        // Under Mono a Windows path with backslashes is one folder name, relative to the working directory.
        private const string FirstPluginsFolder = @"C:\Program Files\iiko\iikoRMS\Front.Net\" + PathHelper.IIKO_PLUGINS_FOLDER_NAME;

        public void Dispose()
        {
            File.Delete(PathHelper.ServiceConfigFilePath);
            if (Directory.Exists(FirstPluginsFolder))
                Directory.Delete(FirstPluginsFolder, true);
            ConfigStorage.PluginConfig = new PluginConfig();
            ConfigStorage.FpsConfig = new FpsConfig();
        }

        [Fact]
        public void ServiceConfigIsSavedAsOneObjectAndLoadedBack()
        {
            // Fields of both config objects go into the one service file, so update_server and
            // fps_server sit side by side in the same JSON object.
            ConfigStorage.PluginConfig.UpdateServer = "http://127.0.0.1:8080";
            ConfigStorage.FpsConfig.Server = "http://fps.local";
            ConfigStorage.FpsConfig.PayLifetimeInSecond = 30;

            SaveHelper.SaveServiceConfig();

            var json = JObject.Parse(File.ReadAllText(PathHelper.ServiceConfigFilePath));
            Assert.Equal("http://127.0.0.1:8080", (string) json["update_server"]);
            Assert.Equal("http://fps.local", (string) json["fps_server"]);

            // The values are cleared before loading, so the asserts that follow can only pass if
            // the loaders read them from the file.
            ConfigStorage.PluginConfig.UpdateServer = null;
            ConfigStorage.FpsConfig.Server = null;
            PluginConfigLoader.Load();
            FpsConfigLoader.Load();
            Assert.Equal("http://127.0.0.1:8080", ConfigStorage.PluginConfig.UpdateServer);
            Assert.Equal("http://fps.local", ConfigStorage.FpsConfig.Server);
            Assert.Equal(30, ConfigStorage.FpsConfig.PayLifetimeInSecond);

            // The file now lacks pay_lifetime, and the load gives 600 rather than the 30 held in
            // memory, so a load does not keep earlier in-memory values for missing fields.
            File.WriteAllText(PathHelper.ServiceConfigFilePath, "{\"fps_server\": \"http://other\"}");
            FpsConfigLoader.Load();
            Assert.Equal("http://other", ConfigStorage.FpsConfig.Server);
            Assert.Equal(600, ConfigStorage.FpsConfig.PayLifetimeInSecond);
        }

        [Fact]
        public void LoadersRefuseMissingFile()
        {
            File.Delete(PathHelper.ServiceConfigFilePath);

            // Both loaders throw a plain Exception whose message names the missing path.
            Assert.Contains(PathHelper.ServiceConfigFilePath, Assert.Throws<Exception>(() => PluginConfigLoader.Load()).Message);
            Assert.Contains(PathHelper.ServiceConfigFilePath, Assert.Throws<Exception>(() => FpsConfigLoader.Load()).Message);
        }

        [Fact]
        public void PluginConfigIsSavedIntoInstalledPluginsFolder()
        {
            // Until an installed plugins folder exists, the save throws an ArgumentException or a
            // subclass and creates no folder.
            Assert.ThrowsAny<ArgumentException>(() => SaveHelper.SavePluginConfig());
            Assert.False(Directory.Exists(FirstPluginsFolder));

            // Creating the plugin folder inside the plugins folder is what lets the save find a
            // place to write.
            Directory.CreateDirectory(Path.Combine(FirstPluginsFolder, PathHelper.PLUGIN_FOLDER_NAME));
            ConfigStorage.PluginConfig.IsEnabledExtendedLogging = true;
            ConfigStorage.FpsConfig.MachineToken = "machine";

            SaveHelper.SavePluginConfig();

            var json = JObject.Parse(File.ReadAllText(
                Path.Combine(FirstPluginsFolder, PathHelper.PLUGIN_FOLDER_NAME, PathHelper.CONFIG_FILE_NAME)));
            // The plugin config file also mixes both sources: the logging flag from PluginConfig
            // and the machine token from FpsConfig.
            Assert.True((bool) json["enabled_extended_logging"]);
            Assert.Equal("machine", (string) json["machine_token"]);
        }
    }
}
