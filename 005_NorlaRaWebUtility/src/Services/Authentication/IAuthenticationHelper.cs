using NorlaRa.Domain.Site.Models.Customer;

namespace NorlaRa.WebUtility.Services.Authentication
{
    public interface IAuthenticationHelper
    {
        void SignIn(CustomerModel customer, bool isPersistent);
        void SignOut();
        CustomerModel GetAuthenticatedAdminUser();
        bool IsUserAuthenticated { get; }
        int CustomerID { get; }
    }
}
