/*
 * Contract for sending templated emails on customer registration, on receipt of a visa
 * application, and for password-reset verification codes.
 */
using NorlaRa.Domain.Site.Models.Customer;
using NorlaRa.Domain.Site.Models.Visa;
using System.Threading.Tasks;

namespace NorlaRa.WebUtility.Services.Notification
{
    public interface INotificationHelper
    {
        Task CustomerRegistration(CustomerModel customer);
        Task VisaApplication(VisaApplicationNotificationModel visaApplication);
        Task VerificationCode(CustomerModel customer, string code);
    }
}
