/*
 * Handles the visa flow for the site: package lookup by destination, application details, adding
 * and removing tourists, passport-number checks, checkout, payment responses, status tracking and
 * notification data. Most methods forward their arguments unchanged to the injected visa
 * repository and return its task without awaiting it. InsertApplicationDetails is the one step
 * with work of its own. It turns the tourist into a JSON string with System.Text.Json and passes
 * that string to the repository along with the customer and application IDs.
 */
using NorlaRa.Domain.Site.Models.Common;
using NorlaRa.Domain.Site.Models.Visa;
using NorlaRa.Persistence.Site.Visa;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace NorlaRa.Infrastructure.Site.Visa
{
    public interface IVisaService
    {
        Task<VisaPackageViewModel> GetPackages(string destination);

        Task<VisaApplicationViewModel> GetApplicationDetails(int customerID, int packageID);

        Task<List<TouristModel>> InsertApplicationDetails(TouristModel tourist, int customerID);

        Task<int> CheckIsPassportNumberExists(int applicationID, string passportNumber);

        Task<int> DeleteTourist(int touristID);

        Task<ApplicationCheckoutModel> GetCheckoutDetails(int applicationID);

        Task<int> PaymentResponse(NetworkPaymentResponseModel networkPayment);

        Task<VisaApplicationModel> GetApplicationStatusDetails(int applicationID);

        Task<VisaApplicationModel> ApplicationTrack(string applicationNumber, string emailId);

        Task<VisaApplicationNotificationModel> GetApplicationNotificationDetails(int applicationID);

    }

    public class VisaService : IVisaService
    {
        /// <summary>
        /// Set once from the constructor and shared by every method.
        /// </summary>
        private readonly IVisaRepository _visaRepository;

        public VisaService(IVisaRepository visaRepository)
        {
            _visaRepository = visaRepository;
        }

        public Task<VisaPackageViewModel> GetPackages(string destination)
        {
            return _visaRepository.GetPackages(destination);
        }

        public Task<VisaApplicationViewModel> GetApplicationDetails(int customerID, int packageID)
        {
            return _visaRepository.GetApplicationDetails(customerID, packageID);
        }

        /// <summary>
        /// Default serializer options are used, so public property names appear in the JSON with
        /// their declared casing. The tourist must not be null. Serialize would yield "null", but
        /// reading tourist.ApplicationID on the next line then throws NullReferenceException before
        /// the repository is called.
        /// </summary>
        public Task<List<TouristModel>> InsertApplicationDetails(TouristModel tourist, int customerID)
        {
            var jsonString = JsonSerializer.Serialize(tourist);

            // ApplicationID travels both inside the JSON and as a separate argument. The list of
            // tourists returned comes from the repository unchanged.
            return _visaRepository.InsertApplicationDetails(customerID, tourist.ApplicationID, jsonString);
        }

        public Task<int> CheckIsPassportNumberExists(int applicationID, string passportNumber)
        {
            return _visaRepository.CheckIsPassportNumberExists(applicationID, passportNumber);
        }

        public Task<int> DeleteTourist(int touristID)
        {
            return _visaRepository.DeleteTourist(touristID);
        }

        public Task<ApplicationCheckoutModel> GetCheckoutDetails(int applicationID)
        {
            return _visaRepository.GetCheckoutDetails(applicationID);
        }

        /// <summary>
        /// The payment model is passed through as received, and nothing in it is inspected at this
        /// layer.
        /// </summary>
        public Task<int> PaymentResponse(NetworkPaymentResponseModel networkPayment)
        {
            return _visaRepository.PaymentResponse(networkPayment);
        }

        public Task<VisaApplicationModel> GetApplicationStatusDetails(int applicationID)
        {
            return _visaRepository.GetApplicationStatusDetails(applicationID);

        }

        /// <summary>
        /// Both the application number and the email reach the repository together, and nothing
        /// here checks or pairs them first.
        /// </summary>
        public Task<VisaApplicationModel> ApplicationTrack(string applicationNumber, string emailId)
        {
            return _visaRepository.ApplicationTrack(applicationNumber, emailId);

        }

        public Task<VisaApplicationNotificationModel> GetApplicationNotificationDetails(int applicationID)
        {
            return _visaRepository.GetApplicationNotificationDetails(applicationID);

        }
    }
}
