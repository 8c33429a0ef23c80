using Microsoft.AspNetCore.WebUtilities;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace NorlaRa.Core.Extensions
{
    /// <summary>
    /// Text helpers: the tokens that carry an ID through a URL or a form field, and the
    /// ##placeholder## filling of the mail templates.
    /// </summary>
    public static class CommonExtensions
    {
        private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("NorlaRa.Core.Extensions.EncryptText"));

        /// <summary>
        /// AES over the number's text, URL-safe Base64, so it round-trips through DecryptText.
        /// </summary>
        public static string EncryptText(this int value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value.ToString()), new byte[16]);
                return WebEncoders.Base64UrlEncode(cipher);
            }
        }

        /// <summary>
        /// Throws when the text is not a token made by EncryptText.
        /// </summary>
        public static string DecryptText(this string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                var plain = aes.DecryptCbc(WebEncoders.Base64UrlDecode(value), new byte[16]);
                return Encoding.UTF8.GetString(plain);
            }
        }

        public static string ReplaceValues(this string text, IDictionary<string, string> values)
        {
            var builder = new StringBuilder(text);
            foreach (var value in values)
            {
                builder.Replace(value.Key, value.Value);
            }
            return builder.ToString();
        }
    }
}
