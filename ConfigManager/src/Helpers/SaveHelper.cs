/*
 * Writes the ConfigStorage objects to disk as one merged, indented JSON object, in either the
 * plugin folder or the service root folder. Each object is serialized, reparsed and copied
 * property by property, plugin keys first.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace ConfigManager.Helpers
{
    public static class SaveHelper
    {
        /// <summary>
        /// Сохраняет конфиг плагина на диск
        /// </summary>
        public static void SavePluginConfig()
        {
            var config = new JObject();

            // JObject.Add throws on a repeated name, so the two models must keep distinct JSON
            // keys.
            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.PluginConfig)).Properties().ToList()
                .ForEach(prop => config.Add(prop.Name, prop.Value));

            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.FpsConfig)).Properties().ToList()
                .ForEach(prop => config.Add(prop.Name, prop.Value));

            // If neither candidate iiko folder exists, PluginFolder passes null to Path.Combine,
            // which throws before anything is written.
            File.WriteAllText(PathHelper.PluginConfigFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }

        /// <summary>
        /// Сохраняет конфиг службы обновления на диск
        /// </summary>
        public static void SaveServiceConfig()
        {
            var config = new JObject();

            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.PluginConfig)).Properties().ToList()
                .ForEach(prop => config.Add(prop.Name, prop.Value));

            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.FpsConfig)).Properties().ToList()
                .ForEach(prop => config.Add(prop.Name, prop.Value));

            // File.WriteAllText does not create missing directories, so the root folder is created
            // first.
            if (!Directory.Exists(PathHelper.RootFolderPath))
            {
                Directory.CreateDirectory(PathHelper.RootFolderPath);
            }
            File.WriteAllText(PathHelper.ServiceConfigFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
