/*
 * Runs the visa application flow from choosing a package to payment. SelectPackage keeps the
 * chosen package ID in session under "_seletepackage", and TravelerInfo and DeleteTourist read it
 * back. AddTraveler signs anonymous visitors in as guests, stores uploaded images and saves each
 * traveller. Preview, MakePayment and Capture build a checkout, send the customer to the payment
 * gateway and record its answer, passing application IDs between requests only in encrypted form.
 * Complete shows the result to the customer who owns the application, and Track finds an
 * application by number and email.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NorlaRa.Core.Extensions;
using NorlaRa.Core.Helper;
using NorlaRa.Domain.Site.Enums;
using NorlaRa.Domain.Site.Models.Customer;
using NorlaRa.Domain.Site.Models.Visa;
using NorlaRa.Infrastructure.Site.Customer;
using NorlaRa.Infrastructure.Site.Visa;
using NorlaRa.WebUtility.Controllers;
using NorlaRa.WebUtility.Services.Authentication;
using NorlaRa.WebUtility.Services.Notification;
using NorlaRa.WebUtility.Services.Payment;
using NorlaRa.WebUtility.Services.Session;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NorlaRa.Controllers
{
    public class ApplicationController : BaseController<ApplicationController>
    {
        private readonly IAuthenticationHelper _authenticationHelper;
        private readonly ISessionHelper _sessionHelper;
        private readonly ICustomerService _customerService;
        private readonly IVisaService _visaService;
        private readonly IPaymentGatewayHelper _paymentGatewayHelper;
        private readonly INotificationHelper _notificationHelper;

        public ApplicationController(IAuthenticationHelper authenticationHelper, ISessionHelper sessionHelper, ICustomerService customerService, IVisaService visaService, IPaymentGatewayHelper paymentGatewayHelper, INotificationHelper notificationHelper)
        {
            _authenticationHelper = authenticationHelper;
            _sessionHelper = sessionHelper;
            _customerService = customerService;
            _visaService = visaService;
            _paymentGatewayHelper = paymentGatewayHelper;
            _notificationHelper = notificationHelper;
        }

        [HttpGet]
        public async Task<IActionResult> Packages(string destination)
        {
            var packages = await _visaService.GetPackages(destination);
            return View(packages);
        }

        [HttpPost]
        public IActionResult SelectPackage(int packageID)
        {
            // The ID is stored unchecked. TravelerInfo sends the visitor home when it loads no
            // package.
            _sessionHelper.SetSession("_seletepackage", packageID);
            return RedirectToAction("travelerinfo", "application");
        }

        [HttpGet]
        public async Task<IActionResult> TravelerInfo()
        {
            // 0 stands for no signed-in customer and is passed to GetApplicationDetails as it is.
            int customerID = 0;
            if (_authenticationHelper.IsUserAuthenticated)
            {
                customerID = _authenticationHelper.CustomerID;
            }
            var packageID = _sessionHelper.GetSession<int>("_seletepackage");
            var package = await _visaService.GetApplicationDetails(customerID, packageID);
            // A null package means the session's package ID loaded nothing, and the visitor goes
            // to the home page.
            if (package.VisaApplicationPackage == null)
            {
                return RedirectToAction("index", "home");
            }
            return View(package);
        }

        /// <summary>
        /// DisableRequestSizeLimit lifts the server's body size cap, so the three image uploads in
        /// one post are not rejected by it.
        /// </summary>
        [DisableRequestSizeLimit]
        [HttpPost]
        public async Task<IActionResult> AddTraveler(TouristModel tourist, IFormFile FilePhotograph, IFormFile FilePassportFront, IFormFile FilePassportBack)
        {
            int customerID = 0;
            if (_authenticationHelper.IsUserAuthenticated)
            {
                customerID = _authenticationHelper.CustomerID;
            }
            else
            {
                // An anonymous visitor becomes a guest customer built from the traveller's contact
                // fields. GuestLogin returns the new ID, and signing in lets later requests such
                // as Preview and DeleteTourist see this customer. Sign-in happens before the
                // checks below, so a rejected post still leaves the guest signed in.
                var customer = new CustomerModel
                {
                    FirstName = tourist.FirstName,
                    LastName = tourist.LastName,
                    EmailId = tourist.EmailId,
                    DialCode = tourist.DialCode,
                    MobileNumber = tourist.MobileNumber
                };
                customerID = await _customerService.GuestLogin(customer);
                customer.CustomerID = customerID;
                await _authenticationHelper.SignIn(customer, true);
            }

            // The duplicate passport check runs only when a new traveller (TouristID 0) is added
            // to an existing application (ApplicationID above 0). Edits and the first traveller
            // skip it, and any count above 0 counts as a duplicate.
            if(tourist.ApplicationID > 0 && tourist.TouristID == 0)
            {
                var isExists = await _visaService.CheckIsPassportNumberExists(tourist.ApplicationID, tourist.PassportNumber);
                if(isExists > 0)
                {
                    return Json(new { IsError = true, Message = "Passport Number alredy added. Please enter diffrent Passport Number." });
                }
            }


            #region upload documents

            // Images only, each stored under a name of its own.
            var imageTypes = new[] { ".jpg", ".jpeg", ".png", ".gif", ".webp" };
            // All three files are checked before any is written, so one file with another
            // extension rejects the whole post and nothing is saved. The extension is lowercased
            // first, so "scan.JPG" passes. Missing or empty files are skipped and leave their
            // field as it was bound.
            if (new[] { FilePhotograph, FilePassportFront, FilePassportBack }.Any(file => file != null && file.Length > 0 && !imageTypes.Contains(Path.GetExtension(file.FileName).ToLowerInvariant())))
            {
                return Json(new { IsError = true, Message = "Please upload the photograph and passport pages as JPG, PNG, GIF or WEBP images." });
            }
            if (FilePhotograph != null && FilePhotograph.Length > 0)
            {
                // The stored name is a fresh GUID in 32 hex digits plus the lowercased extension,
                // so "scan.PNG" becomes a GUID followed by ".png" and the client's file name never
                // enters the path.
                tourist.Photograph = Guid.NewGuid().ToString("N") + Path.GetExtension(FilePhotograph.FileName).ToLowerInvariant();
                using (var stream = System.IO.File.Create(Path.Combine(Utility.RootPath, ApplicationFolders.CustomerDocument, tourist.Photograph)))
                {
                    await FilePhotograph.CopyToAsync(stream);
                }
            }
            if (FilePassportFront != null && FilePassportFront.Length > 0)
            {
                tourist.PassportFrontPage = Guid.NewGuid().ToString("N") + Path.GetExtension(FilePassportFront.FileName).ToLowerInvariant();
                using (var stream = System.IO.File.Create(Path.Combine(Utility.RootPath, ApplicationFolders.CustomerDocument, tourist.PassportFrontPage)))
                {
                    await FilePassportFront.CopyToAsync(stream);
                }
            }
            if (FilePassportBack != null && FilePassportBack.Length > 0)
            {
                tourist.PassportBioPage = Guid.NewGuid().ToString("N") + Path.GetExtension(FilePassportBack.FileName).ToLowerInvariant();
                using (var stream = System.IO.File.Create(Path.Combine(Utility.RootPath, ApplicationFolders.CustomerDocument, tourist.PassportBioPage)))
                {
                    await FilePassportBack.CopyToAsync(stream);
                }
            }
            #endregion
            // Saves the traveller with any new file names. The JSON carries the saved list and
            // echoes SubmitType as ResultCode.
            var tourists = await _visaService.InsertApplicationDetails(tourist, customerID);
            return Json(new { Result = tourists, ResultCode = tourist.SubmitType, IsError = false });
        }

        [Authorize]
        [HttpPost]
        public async Task<IActionResult> DeleteTourist(int touristID)
        {
            // Only a traveller of the customer's own application, as the traveller page lists them.
            var application = await _visaService.GetApplicationDetails(_authenticationHelper.CustomerID, _sessionHelper.GetSession<int>("_seletepackage"));
            // The check runs over the travellers loaded for the signed-in customer and the session
            // package. A touristID not among them returns 0 and deletes nothing.
            if (!application.Tourists.Exists(t => t.TouristID == touristID))
            {
                return Json(0);
            }
            var response = await _visaService.DeleteTourist(touristID);
            return Json(response);
        }

        [HttpGet]
        public async Task<IActionResult> Preview()
        {
            if (!_authenticationHelper.IsUserAuthenticated)
            {
                // Anonymous visitors go back to the traveller page, where their first AddTraveler
                // signs them in as a guest.
                return RedirectToAction("travelerinfo", "application");
            }
            var customerID = _authenticationHelper.CustomerID;
            // Passes package ID 0 here, not the session's package.
            var package = await _visaService.GetApplicationDetails(customerID, 0);
            if (package.VisaApplicationPackage == null)
            {
                return RedirectToAction("index", "home");
            }
            return View(package);
        }

        [HttpPost]
        public async Task<IActionResult> MakePayment(string requesttoken)
        {
            var applicationID = 0;
            try
            {
                // A token that fails to decrypt or convert is swallowed and leaves the ID at 0.
                applicationID = Convert.ToInt32(requesttoken.DecryptText());
            }
            catch (Exception) { }
            var checkout = await _visaService.GetCheckoutDetails(applicationID);
            // A null checkout or an ApplicationID of 0 falls through to the error notice and the
            // return to Preview, and so does a failed gateway order.
            if (checkout != null && checkout.ApplicationID > 0)
            {
                var apiresponse = await _paymentGatewayHelper.CreateOrder(checkout);
                if (apiresponse.IsSuccess)
                {
                    return Redirect(apiresponse.PaymentLink);
                }
            }
            NotificationService.ErrorNotification("Something wrong happened please try again sometimes.");
            return RedirectToAction("preview", "application");
        }

        [HttpGet]
        public async Task<IActionResult> Capture(string @ref)
        {
            // ref is a C# keyword, hence @ref. The value goes to CaptureOrder, whose result
            // carries the outcome and the application ID.
            var networkPayment = await _paymentGatewayHelper.CaptureOrder(@ref);
            if (networkPayment.IsSuccess)
            {
                // The application notification goes out only on success, and before the payment is
                // recorded.
                var application = await _visaService.GetApplicationNotificationDetails(networkPayment.ApplicationID);
                _notificationHelper.VisaApplication(application);
            }
            // The gateway's answer is recorded whether the payment succeeded or not.
            await _visaService.PaymentResponse(networkPayment);
            // The application ID is encrypted for Complete, which decrypts it again.
            return RedirectToAction("complete", "application", new { id = networkPayment.ApplicationID.EncryptText() });
        }

        [HttpGet]
        public async Task<IActionResult> Complete(string id)
        {
            var applicationID = 0;
            try
            {
                // As in MakePayment, a token that cannot be decrypted leaves the ID at 0.
                applicationID = Convert.ToInt32(id.DecryptText());
            }
            catch (Exception) { }
            var application = await _visaService.GetApplicationStatusDetails(applicationID);
            // The details are shown only when the application's CustomerID equals the signed-in
            // customer's ID. Otherwise the view gets no model.
            if (application.CustomerID == _authenticationHelper.CustomerID)
            {
                return View(application);
            }
            return View();
        }

        [HttpGet]
        public IActionResult Track()
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Track(string EmailID, string ApplicationNumber)
        {
            // Both the application number and the email are passed to the lookup. A null result
            // shows an error on the empty form, and a found application renders _TrackApplication.
            var application = await _visaService.ApplicationTrack(ApplicationNumber, EmailID);
            if (application == null)
            {
                NotificationService.ErrorNotification("We couldn't find the application record please recheck and try again.");
                return View();
            }
            return View("_TrackApplication", application);
        }
    }
}
