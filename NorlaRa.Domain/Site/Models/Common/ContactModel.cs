/*
 * Validates a contact form through data annotations, and every field is marked required. Each
 * error message takes its field name from the Display attribute through the {0} placeholder.
 */
using System.ComponentModel.DataAnnotations;

namespace NorlaRa.Domain.Site.Models.Common
{
    public class ContactModel
    {
        [Display(Name = "Name")]
        [Required(ErrorMessage = "{0} field is required.")]
        public string ContactName { get; set; }

        [Display(Name = "Email")]
        [Required(ErrorMessage = "{0} field is required.")]
        public string ContactEmail { get; set; }

        [Display(Name = "Message")]
        [Required(ErrorMessage = "{0} field is required.")]
        public string Message { get; set; }

        [Display(Name = "DialCode")]
        [Required(ErrorMessage = "{0} field is required.")]
        public int DialCode { get; set; }

        /// <summary>
        /// The pattern has no anchors, but RegularExpressionAttribute requires the match to cover
        /// the whole string, so only digits pass: "0501234" passes and "+971" fails.
        /// </summary>
        [Display(Name = "Mobile number")]
        [Required(ErrorMessage = "{0} field is required.")]
        [RegularExpression(@"([0-9]+)", ErrorMessage = "Please enter valid Number")]
        public string MobileNumber { get; set; }
    }
}
