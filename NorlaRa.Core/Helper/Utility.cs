using System;
using System.Security.Cryptography;

namespace NorlaRa.Core.Helper
{
    public static class Utility
    {
        /// <summary>
        /// The site's web root, set at start.
        /// </summary>
        public static string RootPath { get; set; }

        /// <summary>
        /// A string of that many random digits.
        /// </summary>
        public static string RandomNumber(int length)
        {
            var digits = new char[length];
            for (int i = 0; i < length; i++)
            {
                digits[i] = (char)('0' + RandomNumberGenerator.GetInt32(10));
            }
            return new string(digits);
        }
    }

    /// <summary>
    /// Folders under Utility.RootPath that ship with the site.
    /// </summary>
    public static class ApplicationFolders
    {
        public const string CustomerDocument = "CustomerDocument";
        public const string EmailTemplates = "EmailTemplates";
    }

    public static class NotificationKeys
    {
        public const string AlertNotification = "AlertNotification";
    }

    public static class ErrorLog
    {
        /// <summary>
        /// Writes a payment gateway failure to the standard error of the site's process.
        /// </summary>
        public static void PaymentError(Exception exception)
        {
            Console.Error.WriteLine($"{DateTime.UtcNow:u} payment error: {exception}");
        }
    }
}
