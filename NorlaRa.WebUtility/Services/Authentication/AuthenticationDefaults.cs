/*
 * Collects the fixed names the cookie sign-in code relies on: custom claim type URIs, scheme
 * names, the claims issuer, token and session keys, and the login, logout and access-denied paths.
 * AuthenticationHelper stamps every claim with ClaimsIssuer and later accepts only claims with
 * that issuer, so cookies issued before ClaimsIssuer changes no longer yield customer details.
 */
using Microsoft.AspNetCore.Http;

namespace NorlaRa.WebUtility.Services.Authentication
{
    public static class AuthenticationDefaults
    {

        /// <summary>
        /// These custom claim types share the URI prefix of the built-in ClaimTypes constants,
        /// which keeps them in the same naming scheme.
        /// </summary>
        public const string LastLogin = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/lastlogin";

        public const string UserRoleID = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/userroleid";

        public const string UserBranchID = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/userbranchid";

        public const string UserDepartmentID = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/userdepartmentid";
        ///<summary>
        /// Gets an authentication scheme name
        ///</summary>
        public static string AuthenticationScheme
        {
            // AuthenticationHelper uses this as the identity's authentication type, while its
            // sign-in and sign-out calls name the "Cookies" scheme directly.
            get { return "Authentication"; }
        }

        /// <summary>
        /// Gets an external authentication scheme name
        /// </summary>
        public static string ExternalAuthenticationScheme
        {
            get { return "ExternalAuthentication"; }
        }

        /// <summary>
        /// Gets the issuer of the claims
        /// </summary>
        public static string ClaimsIssuer
        {
            // Compared case-insensitively when AuthenticationHelper reads claims back.
            get { return "IGCMSUSER"; }
        }

        ///<summary>
        /// Gets an access token key 
        ///</summary>
        public static string AccessToken
        {
            get { return "AccessToken"; }
        }

        /// <summary>
        /// Gets an path to the login page
        /// </summary>
        public static PathString LoginPath
        {
            get { return new PathString("/login"); }
        }

        /// <summary>
        /// Gets an path to the logout page
        /// </summary>
        public static PathString LogoutPath
        {
            get { return new PathString("/logout"); }
        }

        /// <summary>
        /// Gets an path to the access denied page
        /// </summary>
        public static PathString AccessDeniedPath
        {
            // Access-denied requests are sent to the not-found page path rather than to a page of
            // their own.
            get { return new PathString("/page-not-found"); }
        }

        /// <summary>
        /// Gets an user returnUrl parameter name
        /// </summary>
        public static string ReturnUrlParameter
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets a session key for externalauth errors
        /// </summary>
        public static string ExternalAuthenticationErrorsSessionKey
        {
            get { return "externalauth.errors"; }
        }
    }
}
