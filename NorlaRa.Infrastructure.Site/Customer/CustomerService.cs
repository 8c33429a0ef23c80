/*
 * Gives site code one entry point for customer accounts: login, registration, guest sessions,
 * verification codes, lookups, password changes, contact messages and newsletter sign-ups. Each
 * method passes its arguments unchanged to the injected customer repository and returns that
 * repository's task without awaiting it. Results and failures therefore come straight from the
 * repository.
 */
using NorlaRa.Domain.Models.Common;
using NorlaRa.Domain.Site.Models.Common;
using NorlaRa.Domain.Site.Models.Customer;
using NorlaRa.Persistence.Site.Customer;
using System.Threading.Tasks;

namespace NorlaRa.Infrastructure.Site.Customer
{
    public interface ICustomerService
    {
        Task<CustomerModel> CustomerLogin(string username, string password);

        Task<ResponseModel> CustomerRegistration(RegisterModel customer);

        Task<int> GuestLogin(CustomerModel customer);

        Task<int> UpdateVerificationCode(int customerID, string verificationCode);

        Task<CustomerModel> GetCustomerByEmailOrNumber(string username);

        Task<CustomerModel> GetCustomerByID(int customerID);

        Task<ResponseModel> ChangePassword(int customerID, PasswordModel password);

        Task<int> InsertContactUs(ContactModel contact);

        Task<int> InsertNewsletter(string email);
    }

    public class CustomerService : ICustomerService
    {
        /// <summary>
        /// Assigned once from the constructor argument and never replaced, so all nine methods
        /// share this repository.
        /// </summary>
        private readonly ICustomerRepository _customerRepository;

        public CustomerService(ICustomerRepository customerRepository)
        {
            _customerRepository = customerRepository;
        }

        /// <summary>
        /// Username and password reach the repository exactly as received, because nothing here
        /// trims, checks or changes them.
        /// </summary>
        public Task<CustomerModel> CustomerLogin(string username, string password)
        {
            return _customerRepository.CustomerLogin(username, password);
        }

        public Task<ResponseModel> CustomerRegistration(RegisterModel customer)
        {
            return _customerRepository.CustomerRegistration(customer);
        }

        /// <summary>
        /// The int result is whatever the repository reports for the guest login, and this layer
        /// does not interpret it.
        /// </summary>
        public Task<int> GuestLogin(CustomerModel customer)
        {
            return _customerRepository.GuestLogin(customer);
        }

        public Task<int> UpdateVerificationCode(int customerID, string verificationCode)
        {
            return _customerRepository.UpdateVerificationCode(customerID, verificationCode);
        }

        /// <summary>
        /// One string argument stands for either an email address or a number, and nothing here
        /// tells the two apart before the repository gets it.
        /// </summary>
        public Task<CustomerModel> GetCustomerByEmailOrNumber(string username)
        {
            return _customerRepository.GetCustomerByEmailOrNumber(username);
        }

        public Task<CustomerModel> GetCustomerByID(int customerID)
        {
            return _customerRepository.GetCustomerByID(customerID);
        }

        public Task<ResponseModel> ChangePassword(int customerID, PasswordModel password)
        {
            return _customerRepository.ChangePassword(customerID, password);
        }

        public Task<int> InsertContactUs(ContactModel contact)
        {
            return _customerRepository.InsertContactUs(contact);
        }

        /// <summary>
        /// Empty or repeated emails are not filtered here, so the repository sees every value
        /// passed in.
        /// </summary>
        public Task<int> InsertNewsletter(string email)
        {
            return _customerRepository.InsertNewsletter(email);
        }
    }
}
