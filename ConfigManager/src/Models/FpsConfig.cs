using Newtonsoft.Json;

namespace ConfigManager.Models
{
    /// <summary>
    /// Holds the payment-side settings, saved in the same JSON object as PluginConfig. A key
    /// missing from the file leaves the initializer default in place, for example
    /// PayLifetimeInSecond stays 600 (ten minutes).
    /// </summary>
    public class FpsConfig
    {
        /// <summary>
        /// Адрес сервера оплаты
        /// </summary>
        [JsonProperty("fps_server")]
        public string Server { get; set; }

        /// <summary>
        /// Токен приложения, полученный из системы fps
        /// </summary>
        [JsonProperty("fps_api_key")]
        public string ApiKey { get; set; }

        /// <summary>
        /// Токен пользователя, полученный из системы fps
        /// </summary>
        [JsonProperty("fps_user_token")]
        public string UserToken { get; set; }

        /// <summary>
        /// Устройство в системе FPS
        /// </summary>
        [JsonProperty("machine_token")]
        public string MachineToken { get; set; }

        /// <summary>
        /// Отображает окно ручного закрытия сессии после оплаты
        /// </summary>
        [JsonProperty("manual_payment")]
        public bool ManualPayment { get; set; } = false;

        /// <summary>
        /// Максимальное время жизни попытки закрытия счета (в секундах)
        /// </summary>
        [JsonProperty("pay_lifetime_in_second")]
        public int PayLifetimeInSecond { get; set; } = 600;

        /// <summary>
        /// Использовать обычную плашку с сайта
        /// </summary>
        [JsonProperty("enabled_logo")]
        public bool? EnabledLogo { get; set; } = true;

        /// <summary>
        /// Использует обычные шаблоны озвучки на сайте (например для дроп зоны)
        /// </summary>
        [JsonProperty("enable_voice_template")]
        public bool? UseVoiceTemplate { get; set; } = true;
    }
}
