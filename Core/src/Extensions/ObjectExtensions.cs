/*
 * Serializes any object to JSON through Json.NET, indented by default, giving an empty string for
 * null.
 */
using Newtonsoft.Json;

namespace Core.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented) =>
            source == null
                ? string.Empty
                : JsonConvert.SerializeObject(source, formatting);
    }
}
