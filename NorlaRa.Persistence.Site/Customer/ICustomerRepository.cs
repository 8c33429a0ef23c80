/*
 * Contract for customer persistence. It covers guest and password login, registration,
 * verification-code updates, lookups by ID or by email-or-number, password changes, and contact-us
 * and newsletter inserts.
 */
using NorlaRa.Domain.Models.Common;
using NorlaRa.Domain.Site.Models.Common;
using NorlaRa.Domain.Site.Models.Customer;
using System.Threading.Tasks;

namespace NorlaRa.Persistence.Site.Customer
{
    public interface ICustomerRepository
    {
        Task<int> GuestLogin(CustomerModel customer);

        Task<CustomerModel> CustomerLogin(string username, string password);

        Task<ResponseModel> CustomerRegistration(RegisterModel customer);

        Task<int> UpdateVerificationCode(int customerID, string verificationCode);

        /// <summary>
        /// username may be either an email or a mobile number.
        /// </summary>
        Task<CustomerModel> GetCustomerByEmailOrNumber(string username);

        Task<CustomerModel> GetCustomerByID(int customerID);

        Task<ResponseModel> ChangePassword(int customerID, PasswordModel password);

        Task<int> InsertContactUs(ContactModel contact);

        Task<int> InsertNewsletter(string email);
    }
}
