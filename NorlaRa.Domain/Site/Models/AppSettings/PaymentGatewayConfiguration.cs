/*
 * Holds settings for one payment gateway: credentials, endpoint URLs for the access token, order
 * creation and capture, return URLs, and currency.
 */
namespace NorlaRa.Domain.Site.Models.AppSettings
{
    public class PaymentGatewayConfiguration
    {
        public string Name { set; get;}
        public string APIKey { set; get; }
        public string AccessTokenURL { set; get; }
        public string CreateOrderURL { set; get; }
        public string CaptureOrderURL { set; get; }
        public string OutletReference { set; get; }

        public string RedirectURL { set; get; }
        public string CancelURL { set; get; }
        public string CurrencyCode { set; get; }

        /// <summary>
        /// Decimal keeps any conversion that uses this rate free of binary floating-point rounding.
        /// </summary>
        public decimal ExchangeRate { get; set; }
    }
}
