/*
 * Reports a payment request's result as a success flag, the raw returned text, the application ID
 * and a payment link.
 */
using NorlaRa.Domain.Enums;

namespace NorlaRa.Domain.Site.Models.Common
{
    public class NetworkPaymentResponseModel
    {
        public bool IsSuccess { get; set; }
        public string ReturnResponse { get; set; }

        public int ApplicationID { get; set; }
        public string PaymentLink { get; set; }
    }
}
