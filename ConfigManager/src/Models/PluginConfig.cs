/*
 * Plugin settings that Newtonsoft maps through their snake_case names; a missing flag stays false.
 */
using Newtonsoft.Json;

namespace ConfigManager.Models
{
    public class PluginConfig
    {
        [JsonProperty("iiko_plugins_folder_path")]
        public string IikoPluginsFolderPath;

        [JsonProperty("update_server")]
        public string UpdateServer;

        [JsonProperty("enabled_extended_logging")]
        public bool IsEnabledExtendedLogging;
    }
}
