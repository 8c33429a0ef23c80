/*
 * Stores typed values in the current request's session through the generic Get and Set extensions,
 * and stores them in cookies as JSON strings.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using NorlaRa.Core.Extensions;
using System;

namespace NorlaRa.WebUtility.Services.Session
{
    public class SessionHelper : ISessionHelper
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// Looked up on every access, so the helper uses whatever HttpContext the accessor returns
        /// at that moment.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;

        public SessionHelper(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }
        public T GetSession<T>(string key)
        {
            return _session.Get<T>(key);
        }
        public void SetSession<T>(string key, T value)
        {
             _session.Set<T>(key, value);
        }

        public void RemoveSession(string key)
        {
            _session.Remove(key);
        }

        public void SetCookie<T>(string key, T value, DateTimeOffset timeOffset)
        {
            var options = new CookieOptions();
            options.Expires = timeOffset;
            // The cookie is added to the response, so a GetCookie call in the same request still
            // sees the incoming value, not this one.
            _httpContextAccessor.HttpContext.Response.Cookies.Append(key, JsonConvert.SerializeObject(value), options);
        }

        public T GetCookie<T>(string key)
        {
            T result;
            var cookie = _httpContextAccessor.HttpContext.Request.Cookies[key];
            if (cookie == null)
            {
                // An absent cookie gives default(T): null for reference types and 0 for numbers.
                result = default(T);
            }
            else
            {
                result = JsonConvert.DeserializeObject<T>(cookie);
            }
            return result;
        }
    }
}
