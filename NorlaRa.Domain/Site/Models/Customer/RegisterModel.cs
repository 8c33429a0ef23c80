/*
 * Binds a registration form together with preset account fields. The constructor seeds gender,
 * sign-in type and status, so an unbound form still yields an active own-site account. OAuthUid
 * and IPAddress start empty rather than null.
 */
using NorlaRa.Domain.Enums;
using System.ComponentModel.DataAnnotations;

namespace NorlaRa.Domain.Site.Models.Customer
{
    public class RegisterModel
    {
        /// <summary>
        /// Without these assignments the enums would be 0, which is NotProvided for Gender and no
        /// named member for OAuthType or Status.
        /// </summary>
        public RegisterModel()
        {
            Gender = GenderType.Male;
            OAuthType = CustomerOAuthType.OwnSite;
            Status = CustomerStatus.Active;
        }
        [Display(Name = "Fisrt name")]
        [Required(ErrorMessage = "{0} field is required.")]
        public string FirstName { get; set; }

        [Display(Name = "Last name")]
        [Required(ErrorMessage = "{0} field is required.")]
        public string LastName { get; set; }

        /// <summary>
        /// Not required, so an account can rely on the mobile number alone.
        /// </summary>
        [Display(Name = "Email address")]
        public string EmailId { get; set; }

        /// <summary>
        /// StringLength fills {2} with MinimumLength, so the message reads "at least 5", and a
        /// 19-character password fails with that same message.
        /// </summary>
        [Display(Name = "Password")]
        [StringLength(18, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 5)]
        [Required(ErrorMessage = "{0} field is required.")]
        public string Password { get; set; }

        public int DialCode { get; set; }

        [Display(Name = "Mobile number")]
        [Required(ErrorMessage = "{0} field is required.")]
        [RegularExpression(@"([0-9]+)", ErrorMessage = "Please enter valid Number")]
        public string MobileNumber { get; set; }

        public GenderType Gender { get; set; }

        public string OAuthUid { get; set; } = string.Empty;

        public CustomerOAuthType OAuthType { get; set; }

        public string IPAddress { get; set; } = string.Empty;

        public CustomerStatus Status { get; set; }

        [Display(Name = "Keep me logged in")]
        public bool IsPersistent { get; set; }
    }
}
