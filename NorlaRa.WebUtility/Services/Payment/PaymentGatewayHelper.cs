/*
 * Talks to a payment gateway over HTTP in two steps: CreateOrder posts a sale for a checkout and
 * returns the hosted payment link, and CaptureOrder later fetches the order by reference and
 * reports whether its payment was captured. Both first call GetAccessToken, which trades the
 * configured API key for a bearer token, and both build a fresh HttpClient per call. Results come
 * back in NetworkPaymentResponseModel with IsSuccess false on any failure, except that an empty
 * token makes them return null, so callers must handle both.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorlaRa.Core.Helper;
using NorlaRa.Domain.Site.Models.AppSettings;
using NorlaRa.Domain.Site.Models.Visa;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using NorlaRa.Domain.Site.Models.Common;

namespace NorlaRa.WebUtility.Services.Payment
{
    public class PaymentGatewayHelper : IPaymentGatewayHelper
    {
        /// <summary>
        /// Holds the gateway URLs, key, outlet reference, currency, exchange rate and redirect
        /// address, read once at construction.
        /// </summary>
        private readonly PaymentGatewayConfiguration _paymentConfiguration;

        public PaymentGatewayHelper(IOptions<PaymentGatewayConfiguration> paymentConfiguration)
        {
            _paymentConfiguration = paymentConfiguration.Value;
        }

        public async Task<NetworkPaymentResponseModel> CreateOrder(ApplicationCheckoutModel checkoutModel)
        {
            NetworkPaymentResponseModel networkPayment = new NetworkPaymentResponseModel();
          
            try
            {
                // These are process-wide static settings, reassigned on every call.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                ServicePointManager.Expect100Continue = true;
                
                var token = await GetAccessToken();
                // Returning here skips the catch block, so nothing is logged when no token is
                // obtained.
                if (string.IsNullOrEmpty(token))
                {
                    return null;
                }

                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    // CreateOrderURL is a format string whose {0} receives the outlet reference.
                    client.BaseAddress = new Uri(string.Format(_paymentConfiguration.CreateOrderURL, _paymentConfiguration.OutletReference));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.ni-payment.v2+json"));
                    // The body's own content type is set on the StringContent further down.
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/vnd.ni-payment.v2+json");
                    var jsonInput = new
                    {
                        action = "SALE",
                        emailAddress = checkoutModel.EmailId,
                        amount = new
                        {
                            currencyCode = _paymentConfiguration.CurrencyCode,
                            value = (int)(checkoutModel.TotalAmount * _paymentConfiguration.ExchangeRate * 100)
                        },
                        merchantAttributes = new
                        {
                            redirectUrl = _paymentConfiguration.RedirectURL,
                            skipConfirmationPage = true
                        },
                        billingAddress = new
                        {
                            firstName = checkoutModel.FirstName,
                            lastName = checkoutModel.LastName,
                            address1 = "Example Street 1, 000000",
                            city = "Dubai",
                            countryCode = "AE"
                        },
                        merchantOrderReference = checkoutModel.ApplicationNumber,
                        merchantDefinedData = new
                        {
                            ApplicationID = checkoutModel.ApplicationID,
                            ApplicationNumber = checkoutModel.ApplicationNumber

                        },
                    };
                    var jsonContent = new StringContent(JsonConvert.SerializeObject(jsonInput));
                    jsonContent.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ni-payment.v2+json");
                    // Posting to an empty relative URI sends the request to BaseAddress itself.
                    HttpResponseMessage response = await client.PostAsync("", jsonContent);
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        var jResult = JObject.Parse(result);
                        // Success requires _links in the body; if _links lacks payment.href, the
                        // null access throws and is caught, which leaves IsSuccess false.
                        if (jResult.ContainsKey("_links"))
                        {
                            networkPayment.PaymentLink = Convert.ToString(jResult["_links"]["payment"]["href"]);
                            networkPayment.IsSuccess = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the token call, the request or the parsing is logged, and the
                // unfilled response object is returned.
                ErrorLog.PaymentError(ex);
            }
            return networkPayment;
        }

        public async Task<NetworkPaymentResponseModel> CaptureOrder(string orderReference)
        {
            NetworkPaymentResponseModel networkPayment = new NetworkPaymentResponseModel();
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                ServicePointManager.Expect100Continue = true;

                var token = await GetAccessToken();
                if (string.IsNullOrEmpty(token))
                {
                    return null;
                }

                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    // CaptureOrderURL takes the outlet reference as {0} and the order reference as
                    // {1}.
                    client.BaseAddress = new Uri(string.Format(_paymentConfiguration.CaptureOrderURL, _paymentConfiguration.OutletReference, orderReference));
                    HttpResponseMessage response = await client.GetAsync("");
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        // The raw body is kept even when the payment turns out not to be captured.
                        networkPayment.ReturnResponse = result;
                        var jResult = JObject.Parse(result);
                        if (jResult.ContainsKey("_embedded"))
                        {
                            // ApplicationID is set whenever _embedded exists, even if the state
                            // below is not CAPTURED.
                            networkPayment.ApplicationID = Convert.ToInt32(jResult["merchantDefinedData"]["ApplicationID"]);
                            // Only the first embedded payment's state is checked; any value other
                            // than CAPTURED leaves IsSuccess false.
                            var paymentStatus = Convert.ToString(jResult["_embedded"]["payment"].First["state"]);
                            if (paymentStatus == "CAPTURED")
                            {
                                networkPayment.IsSuccess = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, ReturnResponse carries the exception message instead of the
                // gateway's body.
                networkPayment.ReturnResponse = ex.Message;
                ErrorLog.PaymentError(ex);
            }
            return networkPayment;
        }

        private async Task<string> GetAccessToken()
        {
            using (HttpClient client = new HttpClient())
            {
                
                // The configured APIKey is sent unchanged as the Basic credential value.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", _paymentConfiguration.APIKey);
                client.BaseAddress = new Uri(_paymentConfiguration.AccessTokenURL);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.ni-identity.v1+json"));
                // The token request is sent with no body.
                HttpResponseMessage response = await client.PostAsync("",null);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    var jResult = JObject.Parse(result);
                    if (jResult.ContainsKey("access_token"))
                    {
                        return Convert.ToString(jResult["access_token"]);
                    }
                }
                // A non-success status and a missing access_token both yield an empty string,
                // which the callers treat as having no token.
                return string.Empty;
            }
        }
    }
}
