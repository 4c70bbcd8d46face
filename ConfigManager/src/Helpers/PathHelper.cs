using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConfigManager.Helpers
{
    /// <summary>
    /// Помощник по формированию путей к файлам приложения
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// Конфиг службы обновления плагина
        /// </summary>
        public const string CONFIG_FILE_NAME = "config.json";

        /// <summary>
        /// Каталог где размещается плагины
        /// </summary>
        public const string IIKO_PLUGINS_FOLDER_NAME = "Plugins";
        
        /// <summary>
        /// Название каталога плагина в системе iiko
        /// </summary>
        public const string PLUGIN_FOLDER_NAME = "Resto.Front.Api.FpsPlugin";

        /// <summary>
        /// Каталог с FPS приложением
        /// </summary>
        public const string ROOT_FOLDER_NAME = "FpsPluginVersionControl";
       
        /// <summary>
        /// Путь к конфигу службы обновления
        /// </summary>
        public static string ServiceConfigFilePath => Path.Combine(RootFolderPath, CONFIG_FILE_NAME);

        /// <summary>
        /// Путь к каталогу с логами службы обновления
        /// </summary>
        public static string ServiceLogsFolderPath => Path.Combine(RootFolderPath, LOGS_FOLDER_NAME);

        /// <summary>
        /// Путь к рабочему каталогу службы обновления
        /// </summary>
        public static string RootFolderPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ROOT_FOLDER_NAME);

        /// <summary>
        /// Путь к каталогу временных файлов службы обновления
        /// </summary>
        public static string TempFolderPath => Path.Combine(RootFolderPath, TEMP_FOLDER_NAME);

        /// <summary>
        /// Путь к каталогу с плагином
        /// </summary>
        public static string PluginFolder => Path.Combine(SearchIikoPluginsFolder(), PLUGIN_FOLDER_NAME);

        /// <summary>
        /// Путь к конфигу плагина
        /// </summary>
        public static string PluginConfigFilePath => Path.Combine(PluginFolder, CONFIG_FILE_NAME);

        /// <summary>
        /// Поиск каталога с плагинами
        /// </summary>
        /// <returns>Путь к каталогу</returns>
        public static string SearchIikoPluginsFolder() =>
            PLUGIN_FOLDER_PATH_LIST.FirstOrDefault(Directory.Exists);

        /// <summary>
        /// Список каталогов, где потенциально может быть установлен iiko
        /// </summary>
        private static readonly List<string> PLUGIN_FOLDER_PATH_LIST = new List<string>
        {
            @"C:\Program Files\iiko\iikoRMS\Front.Net\" + IIKO_PLUGINS_FOLDER_NAME,
            @"C:\Program Files (x86)\iiko\iikoRMS\Front.Net\" + IIKO_PLUGINS_FOLDER_NAME
        };
        
        /// <summary>
        /// Names of subfolders under RootFolderPath.
        /// </summary>
        private const string LOGS_FOLDER_NAME = "logs";
        private const string TEMP_FOLDER_NAME = "temp";
    }
}
