/*
 * Handles sign-in, registration, sign-out and password recovery for customers. Login and Register
 * check or create the customer through the customer service, sign the customer in and redirect to
 * a local return URL or the home page. Recovery takes two posts: RecoverAsync mails a code, stores
 * it and hands the form an encrypted customer ID as a token, and ChangePassword decrypts that
 * token and accepts the new password only while the stored code matches. A process-wide count of
 * wrong codes, cleared by each new code, voids the stored code after five misses.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NorlaRa.Core.Extensions;
using NorlaRa.Core.Helper;
using NorlaRa.Domain.Site.Models.Customer;
using NorlaRa.Infrastructure.Site.Customer;
using NorlaRa.WebUtility.Controllers;
using NorlaRa.WebUtility.Services.Authentication;
using NorlaRa.WebUtility.Services.Notification;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace NorlaRa.Controllers
{
    /// <summary>
    /// Every action here needs a signed-in user unless it is marked AllowAnonymous, and only Logout
    /// keeps that requirement.
    /// </summary>
    [Authorize]
    public class AccountController : BaseController<AccountController>
    {
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationHelper _authenticationHelper;
        private readonly INotificationHelper _notificationHelper;
        // Wrong verification codes since each customer's last code was mailed.
        private static readonly ConcurrentDictionary<int, int> _wrongCodes = new ConcurrentDictionary<int, int>();

        public AccountController(IAuthenticationHelper authenticationHelper, ICustomerService customerService, INotificationHelper notificationHelper)
        {
            _authenticationHelper = authenticationHelper;
            _customerService = customerService;
            _notificationHelper = notificationHelper;
        }

        [AllowAnonymous]
        public IActionResult Login()
        {
            return View();
        }

        [AllowAnonymous]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> LoginAsync(LoginModel login, string ReturnUrl = null)
        {
            if (ModelState.IsValid)
            {
                var customer = await _customerService.CustomerLogin(login.Username, login.Password);
                // A null customer means the credentials matched no record, and the form is shown
                // again with what was entered.
                if(customer == null)
                    NotificationService.ErrorNotification("Invalid email address/username or password.");
                else
                {
                    await _authenticationHelper.SignIn(customer, true);

                    var returnUrl = "";
                    if (Url.IsLocalUrl(ReturnUrl) && ReturnUrl.Length > 1 && ReturnUrl.StartsWith("/") && !ReturnUrl.StartsWith("//") && !ReturnUrl.StartsWith("/\\"))
                    {
                        returnUrl = ReturnUrl;
                    }
                    else
                    {
                        returnUrl = Url.Action("index", "home");
                    }
                    return Redirect(returnUrl);
                }

            }
            else
            {
                // Joins every validation message from every field into one comma-separated
                // notification.
                NotificationService.ErrorNotification(string.Join(',', ModelState.Keys.SelectMany(k => ModelState[k].Errors).Select(m => m.ErrorMessage).ToArray()));
            }
            return View(login);
        }

        [AllowAnonymous]
        public IActionResult Register()
        {
            return View();
        }

        [AllowAnonymous]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Register(RegisterModel register, string ReturnUrl = null)
        {
            if (ModelState.IsValid)
            {
                // Records the caller's address on the registration before it is stored.
                register.IPAddress = HttpContext.Connection.RemoteIpAddress.ToString();
                var response = await _customerService.CustomerRegistration(register);
                if (response.StatusCode == Domain.Site.Enums.ResponseStatus.SUCCESS)
                {
                    // The signed-in customer is built from the form fields, and the only value
                    // taken from the service reply is the new ID, read from ResponseData and
                    // converted with Convert.ToInt32.
                    var customer = new CustomerModel
                    {
                        FirstName = register.FirstName,
                        LastName = register.LastName,
                        EmailId = register.EmailId,
                        DialCode = register.DialCode,
                        MobileNumber = register.MobileNumber,
                        Password = register.Password,
                        CustomerID = Convert.ToInt32(response.ResponseData)
                    };
                    await _authenticationHelper.SignIn(customer, true);
                    // The registration notice goes out only after sign-in. A failed registration
                    // instead shows the service's message and redisplays the form.
                    _notificationHelper.CustomerRegistration(customer);

                    var returnUrl = "";
                    if (Url.IsLocalUrl(ReturnUrl) && ReturnUrl.Length > 1 && ReturnUrl.StartsWith("/") && !ReturnUrl.StartsWith("//") && !ReturnUrl.StartsWith("/\\"))
                    {
                        returnUrl = ReturnUrl;
                    }
                    else
                    {
                        returnUrl = Url.Action("index", "home");
                    }
                    return Redirect(returnUrl);
                }
                NotificationService.ErrorNotification(response.ResponseMessage);
            }
            else
            {
                NotificationService.ErrorNotification(string.Join(',', ModelState.Keys.SelectMany(k => ModelState[k].Errors).Select(m => m.ErrorMessage).ToArray()));
            }
            return View(register);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Logout()
        {
            await _authenticationHelper.SignOut();
            // Clearing the session also drops values other pages stored there, such as the package
            // ApplicationController keeps under "_seletepackage".
            HttpContext.Session.Clear();
            return RedirectToAction("index", "home");
        }

        [HttpGet]
        [AllowAnonymous]
        public IActionResult Recover()
        {
            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RecoverAsync(string Username)
        {
            var customer = await _customerService.GetCustomerByEmailOrNumber(Username);
            if (customer == null)
                NotificationService.ErrorNotification("We couldn't find the customer record please recheck and try again.");
            else
            {
                // The code is mailed through the notification helper first and saved to the
                // customer record afterwards.
                var code = Utility.RandomNumber(6);
                _notificationHelper.VerificationCode(customer, code);

                // The encrypted customer ID travels in the form as a token, so ChangePassword
                // knows whose code to check without anyone being signed in.
                ViewBag.Token = customer.CustomerID.EncryptText();
                await _customerService.UpdateVerificationCode(customer.CustomerID, code);
                // Each new code starts the wrong-code count again from zero.
                _wrongCodes.TryRemove(customer.CustomerID, out _);
                return View("_ChangePassword");
            }
            return View();
        }

        [AllowAnonymous]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangePassword(PasswordModel password, string VerificationCode, string token)
        {
            var customerID = Convert.ToInt32(token.DecryptText());
            var customer = await _customerService.GetCustomerByID(customerID);
            // A stored code that is null or empty never matches, so once a code is voided every
            // attempt fails until RecoverAsync issues a new one.
            if (!string.IsNullOrEmpty(customer.VerificationCode) && customer.VerificationCode == VerificationCode)
            {
                password.OldPassword = "123456";
                if (ModelState.IsValid)
                {
                    var response = await _customerService.ChangePassword(customerID, password);
                    if (response.StatusCode == Domain.Site.Enums.ResponseStatus.SUCCESS)
                    {
                        NotificationService.SuccessNotification(response.ResponseMessage);
                        // On success the customer is sent to the login page to sign in with the
                        // new password.
                        return RedirectToAction("login", "account");
                    }
                    NotificationService.ErrorNotification(response.ResponseMessage);
                }
                else
                {
                    NotificationService.ErrorNotification(string.Join(',', ModelState.Keys.SelectMany(k => ModelState[k].Errors).Select(m => m.ErrorMessage).ToArray()));
                }
            }
            else
            {
                NotificationService.ErrorNotification("Invalid verification code. Please recheck and try again.");
                // Five wrong codes void the code, so that it can't be guessed.
                if (_wrongCodes.AddOrUpdate(customerID, 1, (id, count) => count + 1) >= 5)
                {
                    await _customerService.UpdateVerificationCode(customerID, null);
                    NotificationService.ErrorNotification("Too many wrong codes: please ask for a new code.");
                }
            }
            // The same token goes back into the form, so the customer can try again without asking
            // for a new code.
            ViewBag.Token = token;
            return View("_ChangePassword");
        }
    }
}
