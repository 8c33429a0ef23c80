using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace NorlaRa.Core.Extensions
{
    /// <summary>
    /// Session values kept as JSON; a missing key reads as the type's default.
    /// </summary>
    public static class SessionExtensions
    {
        public static void Set<T>(this ISession session, string key, T value)
        {
            session.SetString(key, JsonConvert.SerializeObject(value));
        }

        public static T Get<T>(this ISession session, string key)
        {
            var value = session.GetString(key);
            return value == null ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }
    }
}
