/*
 * Serves the contact page and newsletter signup to anyone, signed in or not. Contact form posts
 * are validated and stored through the customer service, with a success or error notification
 * shown on the same page. Newsletter posts pass the address to the service and return its reply as
 * JSON.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NorlaRa.Domain.Site.Models.Common;
using NorlaRa.Infrastructure.Site.Customer;
using NorlaRa.WebUtility.Controllers;
using System.Threading.Tasks;

namespace NorlaRa.Controllers
{
    [AllowAnonymous]
    public class ContactUsController : BaseController<ContactUsController>
    {
        private readonly ICustomerService _customerService;

        public ContactUsController(ICustomerService customerService)
        {
            _customerService = customerService;
        }

        [HttpGet]
        public IActionResult Index()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Index(ContactModel contact)
        {
            if (ModelState.IsValid)
            {
                var result = await _customerService.InsertContactUs(contact);
                // A result above 0 counts as a stored message. 0 or less shows the error notice.
                if (result > 0)
                {
                    NotificationService.SuccessNotification("Thanks For Contacting Us. We will be right back to you.");
                    // Clearing ModelState keeps the posted values from refilling the form, since
                    // View() is given no model.
                    ModelState.Clear();
                }
                else
                {
                    NotificationService.ErrorNotification("Something wrong happened please try again sometimes.");
                }
            }
            else
            {
                NotificationService.ErrorNotification("Something wrong happened please try again sometimes.");
            }
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Newsletter(string email)
        {
            // Returns the service's reply unchanged as JSON, for a script caller rather than a
            // page.
            var response = await _customerService.InsertNewsletter(email);
            return Json(response);
        }
    }
}
