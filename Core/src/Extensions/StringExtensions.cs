/*
 * Deserializes a JSON string into the requested type through Json.NET.
 */
using Newtonsoft.Json;

namespace Core.Extensions
{
    public static class StringExtensions
    {
        public static T JsonDeserialize<T>(this string source) => JsonConvert.DeserializeObject<T>(source);
    }
}
