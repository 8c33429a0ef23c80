/*
 * Contract for creating a hosted payment order from a checkout and for checking an order's capture
 * state by its reference.
 */
using NorlaRa.Domain.Site.Models.Visa;
using NorlaRa.Domain.Site.Models.Common;
using System.Threading.Tasks;

namespace NorlaRa.WebUtility.Services.Payment
{
    public interface IPaymentGatewayHelper
    {
        Task<NetworkPaymentResponseModel> CreateOrder(ApplicationCheckoutModel checkoutModel);
        Task<NetworkPaymentResponseModel> CaptureOrder(string orderReference);
    }
}
