using System.ComponentModel.DataAnnotations;

namespace NorlaRa.Domain.Site.Models.Customer
{
    public class PasswordModel
    {
        /// <summary>
        /// Set by the controller after binding, so it carries no validation.
        /// </summary>
        public string OldPassword { get; set; }

        [Display(Name = "Password")]
        [StringLength(18, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 5)]
        [Required(ErrorMessage = "{0} field is required.")]
        public string NewPassword { get; set; }
    }
}
