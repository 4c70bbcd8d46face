using ConfigManager.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ConfigManager
{
    /// <summary>
    /// Общая коллекция реализаций config.json приложений
    /// </summary>
    public static class ConfigStorage
    {
        /// <summary>
        /// Конфиг службы обновления
        /// </summary>
        public static FpsConfig FpsConfig = new FpsConfig();

        /// <summary>
        /// Конфиг плагина
        /// </summary>
        public static PluginConfig PluginConfig = new PluginConfig();
    }
}
