/*
 * Contract for cookie sign-in and sign-out, and for reading the signed-in customer, their ID and
 * authentication state.
 */
using NorlaRa.Domain.Site.Models.Customer;
using System.Threading.Tasks;

namespace NorlaRa.WebUtility.Services.Authentication
{
    public interface IAuthenticationHelper
    {
        Task SignIn(CustomerModel customer, bool isPersistent);
        Task SignOut();
        CustomerModel GetAuthenticatedCustomer();
        bool IsUserAuthenticated { get; }
        int CustomerID { get; }
    }
}
