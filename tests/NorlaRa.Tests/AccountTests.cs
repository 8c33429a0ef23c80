/*
 * Drives the account pages end to end through HTTP clients from the shared site fixture. It checks
 * the returned HTML, the redirect Location headers and the mails the site sends. Where a password
 * must not have changed, it asks the customer service directly. Each test registers its own
 * customer with a distinct email and mobile, so tests sharing the site do not collide.
 * Registration and LogIn build the posted fields, and Recover chains registration, the recover
 * form and the mailed code so the password tests start from a pending code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace NorlaRa.Tests
{
    /// <summary>
    /// Register, log in, log out and recover the password, over HTTP, with the mails they send.
    /// </summary>
    [Collection("site")]
    public class AccountTests
    {
        /// <summary>
        /// Shared by every class in the "site" collection, so data one test writes stays visible to
        /// the others; hence the unique addresses in each test.
        /// </summary>
        private readonly SiteFixture _site;

        public AccountTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Only email, mobile and password vary; the fixed names are what the "Hello, Ada" and "Ada
        /// Account" assertions look for, and the default "secret1" meets the five-character rule
        /// that "abc" breaks.
        /// </summary>
        private static Dictionary<string, string> Registration(string email, string mobile, string password = "secret1")
        {
            return new Dictionary<string, string> { ["FirstName"] = "Ada", ["LastName"] = "Account", ["EmailId"] = email, ["Password"] = password, ["DialCode"] = "44", ["MobileNumber"] = mobile };
        }

        private static Task<HttpResponseMessage> LogIn(HttpClient client, string username, string password, string returnUrl = "")
        {
            // The return URL is appended to the path the form is posted to, so a query such as
            // ?ReturnUrl=%2Fapplication%2Ftrack travels with the login post.
            return SiteFixture.PostFormAsync(client, "/account/login", "/account/login" + returnUrl, new Dictionary<string, string> { ["Username"] = username, ["Password"] = password });
        }

        /// <summary>
        /// Registers the customer, then asks for a code with the client: the change-password form, its token and the mailed code.
        /// </summary>
        private async Task<(string Form, string Token, string Code)> Recover(HttpClient client, string email, string mobile)
        {
            // A fresh client from the fixture registers, so the client passed in has not
            // registered and asks for recovery on its own.
            await SiteFixture.PostFormAsync(_site.Browser(), "/account/register", "/account/register", Registration(email, mobile));
            // The recover post answers with the change-password form; its HTML is kept both for
            // its token and so later posts can be built from it.
            var form = await (await SiteFixture.PostFormAsync(client, "/account/recover", "/account/recover", new Dictionary<string, string> { ["Username"] = email })).Content.ReadAsStringAsync();
            // Registration has already mailed a welcome, so two mails are awaited and the one
            // mentioning the verification code is picked.
            var mail = (await _site.MailsTo(email, 2)).First(m => m.Contains("verification code"));
            // Group 1 of each match is returned; a failed match yields an empty string, which the
            // caller's six-digit length check would expose.
            return (form, Regex.Match(form, "name=\"token\" value=\"([^\"]+)\"").Groups[1].Value, Regex.Match(mail, "<strong>(\\d{6})</strong>").Groups[1].Value);
        }

        [Fact]
        public async Task RegisteringSignsInAndMailsAWelcome()
        {
            // Redirects are not followed so that the register response's Location header can be
            // asserted.
            var client = _site.Browser(followRedirects: false);

            var response = await SiteFixture.PostFormAsync(client, "/account/register", "/account/register", Registration("welcome@account.test", "7100001"));

            Assert.Equal("/", response.Headers.Location.OriginalString);
            // Reading the home page with the same client shows that registering also signed the
            // customer in.
            Assert.Contains("Hello, Ada", await client.GetStringAsync("/"));
            var mail = Assert.Single(await _site.MailsTo("welcome@account.test"));
            Assert.Contains("Welcome to NorlaRa, Ada Account", mail);
            // The welcome mail must not echo the chosen password.
            Assert.DoesNotContain("secret1", mail);
        }

        [Fact]
        public async Task RegistrationIsRefusedForInvalidFieldsAndAnAccountThatExists()
        {
            var client = _site.Browser();
            // A separate client registers the existing account, so the refused attempt later runs
            // on a client that never registered.
            await SiteFixture.PostFormAsync(_site.Browser(), "/account/register", "/account/register", Registration("exists@account.test", "7200001"));

            // Two rules fail at once: "abc" is under five characters and "72x" holds a letter, so
            // one response carries both messages.
            var invalid = await SiteFixture.PostFormAsync(client, "/account/register", "/account/register", Registration("short@account.test", "72x", "abc"));
            var html = await invalid.Content.ReadAsStringAsync();
            Assert.Contains("The Password must be at least 5 characters long.", html);
            Assert.Contains("Please enter valid Number", html);

            // The same email with a new mobile still counts as existing, since the message covers
            // either field.
            var exists = await SiteFixture.PostFormAsync(client, "/account/register", "/account/register", Registration("exists@account.test", "7200002"));
            Assert.Contains("alert-error\">An account with this email address or mobile number exists already.", await exists.Content.ReadAsStringAsync());
            // The refused registration must leave the client signed out.
            Assert.DoesNotContain("Hello, Ada", await client.GetStringAsync("/"));
        }

        [Fact]
        public async Task LogInRefusesAWrongPasswordOrAnEmptyFieldAndSendsOnToTheReturnUrl()
        {
            await SiteFixture.PostFormAsync(_site.Browser(), "/account/register", "/account/register", Registration("login@account.test", "7300001"));
            var client = _site.Browser(followRedirects: false);

            var wrong = await LogIn(client, "login@account.test", "wrong-password");
            Assert.Contains("Invalid email address/username or password.", await wrong.Content.ReadAsStringAsync());
            // An empty password is caught by the required-field rule, not reported as a wrong
            // password.
            var empty = await LogIn(client, "login@account.test", "");
            Assert.Contains("Password field is required.", await empty.Content.ReadAsStringAsync());

            // Logs in by mobile number rather than email, and the decoded return URL decides where
            // the redirect goes.
            var right = await LogIn(client, "7300001", "secret1", "?ReturnUrl=%2Fapplication%2Ftrack");
            Assert.Equal("/application/track", right.Headers.Location.OriginalString);
            Assert.Contains("Hello, Ada", await client.GetStringAsync("/"));
        }

        [Fact]
        public async Task LogOutSignsTheCustomerOut()
        {
            var client = _site.Browser();
            await SiteFixture.PostFormAsync(client, "/account/register", "/account/register", Registration("logout@account.test", "7400001"));
            Assert.Contains("Hello, Ada", await client.GetStringAsync("/"));

            // The form is read from the home page and posted to /account/logout with no fields of
            // its own.
            await SiteFixture.PostFormAsync(client, "/", "/account/logout", new Dictionary<string, string>());

            // Signed out, the home page links to the login page instead of greeting the customer.
            Assert.Contains("href=\"/account/login\"", await client.GetStringAsync("/"));
        }

        [Fact]
        public async Task RecoverMailsACodeThatAloneChangesThePassword()
        {
            var client = _site.Browser();
            var (form, token, code) = await Recover(client, "recover@account.test", "7500001");
            // Proves the regex matched a six-digit code; an empty match would have length zero.
            Assert.Equal(6, code.Length);

            // Picks a code that surely differs from the real one: 000000, or 111111 when the real
            // code happens to be 000000.
            var change = new Dictionary<string, string> { ["token"] = token, ["VerificationCode"] = code == "000000" ? "111111" : "000000", ["NewPassword"] = "renewed1" };
            var refused = await (await client.PostAsync("/account/changepassword", SiteFixture.Form(form, change))).Content.ReadAsStringAsync();
            Assert.Contains("Invalid verification code.", refused);
            // Asks the customer service directly, so the refusal is proven in storage and not only
            // on the page.
            Assert.Null(await _site.Get<NorlaRa.Infrastructure.Site.Customer.ICustomerService>().CustomerLogin("recover@account.test", "renewed1"));

            change["VerificationCode"] = code;
            change["NewPassword"] = "abc";
            // Correct code but a three-character password; the post is built from the page that
            // refused the wrong code.
            var tooShort = await (await client.PostAsync("/account/changepassword", SiteFixture.Form(refused, change))).Content.ReadAsStringAsync();
            Assert.Contains("The Password must be at least 5 characters long.", tooShort);

            // The page that refused the password carries the token on.
            change["token"] = Regex.Match(tooShort, "name=\"token\" value=\"([^\"]+)\"").Groups[1].Value;
            change["NewPassword"] = "renewed1";
            // With the latest token, the real code and a valid password the change goes through.
            var changed = await (await client.PostAsync("/account/changepassword", SiteFixture.Form(tooShort, change))).Content.ReadAsStringAsync();
            Assert.Contains("Your password has been changed.", changed);

            // The code is spent: an empty code no longer matches.
            change["VerificationCode"] = "";
            change["NewPassword"] = "stolen1";
            Assert.Contains("Invalid verification code.", await (await client.PostAsync("/account/changepassword", SiteFixture.Form(changed, change))).Content.ReadAsStringAsync());

            // A fresh client logging in with the new password is redirected to "/", so the change
            // persisted.
            var login = await LogIn(_site.Browser(followRedirects: false), "recover@account.test", "renewed1");
            Assert.Equal("/", login.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task FiveWrongCodesVoidTheCode()
        {
            var client = _site.Browser();
            var (page, token, code) = await Recover(client, "guess@account.test", "7600001");

            // Five wrong guesses are made, each posted from the page the previous attempt returned
            // and always with the original token.
            for (int i = 0; i < 5; i++)
            {
                var change = new Dictionary<string, string> { ["token"] = token, ["VerificationCode"] = code == "000000" ? "111111" : "000000", ["NewPassword"] = "guessed1" };
                page = await (await client.PostAsync("/account/changepassword", SiteFixture.Form(page, change))).Content.ReadAsStringAsync();
            }
            // After the fifth wrong guess the page reports the lockout.
            Assert.Contains("Too many wrong codes", page);

            var right = new Dictionary<string, string> { ["token"] = token, ["VerificationCode"] = code, ["NewPassword"] = "guessed1" };
            // The right code is now refused as well, so the lockout voids the code rather than
            // only slowing guesses.
            Assert.Contains("Invalid verification code.", await (await client.PostAsync("/account/changepassword", SiteFixture.Form(page, right))).Content.ReadAsStringAsync());
            // The password is also unchanged in storage.
            Assert.Null(await _site.Get<NorlaRa.Infrastructure.Site.Customer.ICustomerService>().CustomerLogin("guess@account.test", "guessed1"));
        }
    }
}
