/*
 * Contract for visa-application data access. It covers listing packages for a destination, loading
 * and saving an application's tourists, duplicate-passport checks, tourist deletion, checkout
 * details, recording a payment result, and status, tracking and notification lookups.
 */
using NorlaRa.Domain.Site.Models.Common;
using NorlaRa.Domain.Site.Models.Visa;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorlaRa.Persistence.Site.Visa
{
    public interface IVisaRepository
    {
        Task<VisaPackageViewModel> GetPackages(string destination);

        Task<VisaApplicationViewModel> GetApplicationDetails(int customerID, int packageID);

        Task<List<TouristModel>> InsertApplicationDetails(int customerID,int applicationID,string json);

        /// <summary>
        /// Returns a count of matching tourists, not a flag.
        /// </summary>
        Task<int> CheckIsPassportNumberExists(int applicationID, string passportNumber);

        Task<int> DeleteTourist(int touristID);

        Task<ApplicationCheckoutModel> GetCheckoutDetails(int applicationID);

        Task<int> PaymentResponse(NetworkPaymentResponseModel networkPayment);

        Task<VisaApplicationModel> GetApplicationStatusDetails(int applicationID);

        Task<VisaApplicationModel> ApplicationTrack(string applicationNumber, string emailId);

        Task<VisaApplicationNotificationModel> GetApplicationNotificationDetails(int applicationID);
    }
}
