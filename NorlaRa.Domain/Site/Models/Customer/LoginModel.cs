/*
 * Binds a login form in which Username accepts either a mobile number or an email address, and
 * both it and Password are required.
 */
using System.ComponentModel.DataAnnotations;

namespace NorlaRa.Domain.Site.Models.Customer
{
    public class LoginModel
    {
        [Display(Name = "Number or email address")]
        [Required(ErrorMessage = "{0} field is required.")]
        public string Username { get; set; }

        [Display(Name = "Password")]
        [Required(ErrorMessage = "{0} field is required.")]
        public string Password { get; set; }

        /// <summary>
        /// Optional, and false when the box is unchecked.
        /// </summary>
        [Display(Name = "Keep me logged in")]
        public bool IsPersistent { get; set; }
    }
}
