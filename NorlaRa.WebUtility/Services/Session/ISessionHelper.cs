/*
 * Contract for typed values in the session and in JSON-serialized cookies with an expiry, and for
 * removing session keys.
 */
using System;

namespace NorlaRa.WebUtility.Services.Session
{
    public interface ISessionHelper
    {
        T GetSession<T>(string key);
        void SetSession<T>(string key, T value);
        void SetCookie<T>(string key, T value, DateTimeOffset timeOffset);
        T GetCookie<T>(string key);
        void RemoveSession(string key);
    }
}
