/*
 * Fills ConfigStorage.PluginConfig from the service config.json, which SaveServiceConfig writes
 * with both models' keys. It throws if the file is missing.
 */
using System;
using System.IO;
using ConfigManager.Models;
using Newtonsoft.Json;

namespace ConfigManager.Helpers
{
    public static class PluginConfigLoader
    {
        public static void Load()
        {
            if (!File.Exists(PathHelper.ServiceConfigFilePath))
            {
                throw new Exception($"File {PathHelper.ServiceConfigFilePath} not exists");
            }

            ConfigStorage.PluginConfig = JsonConvert.DeserializeObject<PluginConfig>(
                File.ReadAllText(PathHelper.ServiceConfigFilePath));
        }
    }
}
