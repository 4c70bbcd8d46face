/*
 * Replaces ConfigStorage.FpsConfig with the deserialized service config.json from the common
 * application data folder. It throws if that file is absent, and JSON errors propagate.
 */
using System;
using System.IO;
using ConfigManager.Models;
using Newtonsoft.Json;

namespace ConfigManager.Helpers
{
    public static class FpsConfigLoader
    {
        public static void Load()
        {
            if (!File.Exists(PathHelper.ServiceConfigFilePath))
            {
                throw new Exception($"File {PathHelper.ServiceConfigFilePath} not exists");
            }

            ConfigStorage.FpsConfig = JsonConvert.DeserializeObject<FpsConfig>(
                File.ReadAllText(PathHelper.ServiceConfigFilePath));
        }
    }
}
