/*
 * Signs customers in and out with a cookie and rebuilds a CustomerModel from that cookie's claims.
 * SignIn writes three claims (ID, full name, email) stamped with the shared issuer, and
 * GetAuthenticatedCustomer reads the same three back, so both sides must change together. The
 * rebuilt customer is cached in a field that SignIn and SignOut refresh or clear, so repeated
 * calls within one lifetime scope authenticate only once.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using NorlaRa.Core.Helper;
using NorlaRa.Domain.Site.Models.Customer;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace NorlaRa.WebUtility.Services.Authentication
{
    public class AuthenticationHelper : IAuthenticationHelper
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Cache for the current scope; null means either not yet loaded or signed out.
        /// </summary>
        private CustomerModel _cachedCustomer;

        public AuthenticationHelper(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public async Task SignIn(CustomerModel customer, bool isPersistent)
        {
                if (customer == null)
                throw new ArgumentNullException(nameof(customer));

            // The full name is joined with a single space here and split back at the first space
            // in GetAuthenticatedCustomer.
            var user = new ClaimsPrincipal(new ClaimsIdentity(
                new List<Claim>
                {
                    new Claim(ClaimTypes.NameIdentifier, customer.CustomerID.ToString(),ClaimValueTypes.Integer32,AuthenticationDefaults.ClaimsIssuer),
                    new Claim(ClaimTypes.Name, customer.FirstName+" "+customer.LastName,ClaimValueTypes.String,AuthenticationDefaults.ClaimsIssuer),
                    new Claim(ClaimTypes.Email, customer.EmailId,ClaimValueTypes.String,AuthenticationDefaults.ClaimsIssuer)
                },
                 AuthenticationDefaults.AuthenticationScheme));

            var authenticationProperties = new AuthenticationProperties
            {
                IsPersistent = isPersistent,
                IssuedUtc = DateTime.UtcNow
            };
          
           // The scheme name "Cookies" here must match the one passed to AuthenticateAsync and
           // SignOutAsync below.
           await _httpContextAccessor.HttpContext.SignInAsync("Cookies", user, authenticationProperties);

            _cachedCustomer = customer;
        }

        public async Task SignOut()
        {
            _cachedCustomer = null;
            await _httpContextAccessor.HttpContext.SignOutAsync("Cookies");
        }

        public CustomerModel GetAuthenticatedCustomer()
        {
            if (_cachedCustomer != null)
            {
                return _cachedCustomer;
            }
       
            // Blocks on the cookie authentication; a result that did not succeed gives null.
            var authenticateResult = _httpContextAccessor.HttpContext.AuthenticateAsync("Cookies").Result;
            if (!authenticateResult.Succeeded)
            {
                return null;
            }
            // Only the ID, names and email are restored; every other CustomerModel property keeps
            // its default.
            CustomerModel customer = new CustomerModel();
            //create user from claims
            //id
            var customerClaim = authenticateResult.Principal.FindFirst(
                claim => claim.Type == ClaimTypes.NameIdentifier &&
                claim.Issuer.Equals(AuthenticationDefaults.ClaimsIssuer,
                    StringComparison.OrdinalIgnoreCase));
            if (customerClaim != null)
            {
                customer.CustomerID = Convert.ToInt32(customerClaim.Value);
            }

            //full name
            customerClaim = authenticateResult.Principal.FindFirst(
                claim => claim.Type == ClaimTypes.Name &&
                claim.Issuer.Equals(AuthenticationDefaults.ClaimsIssuer,
                    StringComparison.OrdinalIgnoreCase));
            if (customerClaim != null)
            {
                // Example: a claim of "A B C" yields FirstName "A" and LastName "B C"; a claim
                // with no space leaves LastName empty.
                var nameParts = customerClaim.Value.Split(' ', 2);
                customer.FirstName = nameParts.Length > 0 ? nameParts[0] : "";
                customer.LastName = nameParts.Length > 1 ? nameParts[1] : "";
            }
          
            //email
            customerClaim = authenticateResult.Principal.FindFirst(
                claim => claim.Type == ClaimTypes.Email &&
                claim.Issuer.Equals(AuthenticationDefaults.ClaimsIssuer,
                    StringComparison.OrdinalIgnoreCase));
            if (customerClaim != null)
            {
                customer.EmailId = customerClaim.Value;
            }
  
            _cachedCustomer = customer;
            return _cachedCustomer;
        }

        public bool IsUserAuthenticated { get { return _httpContextAccessor.HttpContext.User.Identity.IsAuthenticated; } }
        /// <summary>
        /// Reads the identifier claim from HttpContext.User without the issuer check; when the
        /// claim is absent, Convert.ToInt32 of null gives 0.
        /// </summary>
        public int CustomerID { get { return Convert.ToInt32(_httpContextAccessor.HttpContext.User.FindFirstValue(ClaimTypes.NameIdentifier)); } }
    }
}
