/*
 * Drives the home page, package listing, package choice, contact form and newsletter over HTTP
 * clients of the shared site, then reads the database directly to confirm what the forms stored.
 * Form posts go through SiteFixture.PostFormAsync, which first loads a page for its antiforgery
 * token. Each test uses its own email addresses, so the row counts see only rows that the test
 * itself wrote.
 */
using Dapper;
using NorlaRa.Persistence.Site.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace NorlaRa.Tests
{
    /// <summary>
    /// Home page pickers, packages, choosing a package, contact form and newsletter, over HTTP.
    /// </summary>
    [Collection("site")]
    public class HomeTests
    {
        private readonly SiteFixture _site;

        public HomeTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Borrows the site's own ISqlConnectionProvider, runs a scalar query through Dapper and
        /// disposes the connection afterwards.
        /// </summary>
        private int Count(string sql, object parameters)
        {
            using (IDbConnection db = _site.Get<ISqlConnectionProvider>().GetConnection)
            {
                return db.ExecuteScalar<int>(sql, parameters);
            }
        }

        [Fact]
        public async Task HomePageListsTheDestinationsAndCountriesToLiveIn()
        {
            var html = await _site.Browser().GetStringAsync("/");

            // Destination options carry a -visa suffix in their values, and the UAE one is
            // preselected.
            Assert.Contains("<option value=\"uae-visa\" selected=\"selected\">United Arab Emirates</option>", html);
            Assert.Contains("<option value=\"singapore-visa\">Singapore</option>", html);
            // India is offered only as a country to live in, so no destination option may use
            // india-visa.
            Assert.Contains("<option value=\"india\">India</option>", html);
            Assert.DoesNotContain("value=\"india-visa\"", html);
        }

        [Fact]
        public async Task PackagesOfADestinationAreListedAndAnUnknownOneHasNone()
        {
            var client = _site.Browser();

            var html = await client.GetStringAsync("/application/packages?destination=singapore-visa");
            Assert.Contains("Singapore visa packages", html);
            Assert.Contains("Multiple Entry Tourist Visa", html);
            Assert.Contains("Fee: 420.00", html);
            // A package title missing from Singapore's list must not show, which proves the page
            // filters by destination.
            Assert.DoesNotContain("60 Days Tourist Visa", html);

            // An unknown destination slug gives the empty-list message, not an error page.
            Assert.Contains("There are no packages for this destination.", await client.GetStringAsync("/application/packages?destination=atlantis"));
        }

        [Fact]
        public async Task ChoosingAPackageOpensTheTravellerFormForIt()
        {
            // Redirects are not followed, so the Location of the post's redirect can be read;
            // cookies are still kept, and since the later GET names no package, the choice reaches
            // the traveller form through them.
            var client = _site.Browser(followRedirects: false);
            await client.GetStringAsync("/");

            var response = await client.PostAsync("/application/selectpackage", new FormUrlEncodedContent(new Dictionary<string, string> { ["packageID"] = "5" }));

            Assert.Equal("/application/travelerinfo", response.Headers.Location.OriginalString);
            var html = await client.GetStringAsync("/application/travelerinfo");
            Assert.Contains("Singapore visa: Multiple Entry", html);
            // The traveller form carries the chosen package in its VisaPackageID field.
            Assert.Contains("name=\"VisaPackageID\" value=\"5\"", html);
        }

        [Fact]
        public async Task AContactMessageIsStoredAndRefusedWithAFieldMissing()
        {
            var client = _site.Browser();
            var fields = new Dictionary<string, string> { ["ContactName"] = "Contact Tester", ["ContactEmail"] = "contact@jobs.test", ["DialCode"] = "971", ["MobileNumber"] = "501234567", ["Message"] = "When is my visa ready?" };

            var thanks = await (await SiteFixture.PostFormAsync(client, "/contactus", "/contactus", fields)).Content.ReadAsStringAsync();
            Assert.Contains("alert-success\">Thanks For Contacting Us.", thanks);

            // The refused post reuses the dictionary without Message and with a new email, so the
            // counts below can tell the two posts apart; Form writes a fresh token into it each
            // time.
            fields.Remove("Message");
            fields["ContactEmail"] = "no-message@jobs.test";
            var refused = await (await SiteFixture.PostFormAsync(client, "/contactus", "/contactus", fields)).Content.ReadAsStringAsync();
            Assert.Contains("alert-error", refused);

            Assert.Equal(1, Count("SELECT COUNT(1) FROM ContactUs WHERE ContactEmail = @email AND Message = @message", new { email = "contact@jobs.test", message = "When is my visa ready?" }));
            Assert.Equal(0, Count("SELECT COUNT(1) FROM ContactUs WHERE ContactEmail = @email", new { email = "no-message@jobs.test" }));
        }

        [Fact]
        public async Task TheNewsletterStoresAnAddressOnce()
        {
            var client = _site.Browser();
            var fields = new Dictionary<string, string> { ["email"] = "reader@jobs.test" };

            // The newsletter form is posted from two different pages, each supplying its own
            // antiforgery token.
            var first = await SiteFixture.PostFormAsync(client, "/aboutus", "/contactus/newsletter", fields);
            var second = await SiteFixture.PostFormAsync(client, "/faqs", "/contactus/newsletter", fields);

            Assert.Equal(HttpStatusCode.OK, first.StatusCode);
            // The action answers 1 when it stores the address; the repeat answers something else
            // and adds no second row.
            Assert.Equal("1", await first.Content.ReadAsStringAsync());
            Assert.NotEqual("1", await second.Content.ReadAsStringAsync());
            Assert.Equal(1, Count("SELECT COUNT(1) FROM Newsletter WHERE EmailID = @email", new { email = "reader@jobs.test" }));
        }
    }
}
