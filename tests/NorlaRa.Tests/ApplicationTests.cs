/*
 * Drives the visa application flow over HTTP. A guest selects the seeded package and adds
 * travellers as multipart posts whose JSON reply lists the application's travellers. The guest
 * then previews the order, pays on the gateway the fixture exposes, returns to the site to see the
 * completed or failed result, and tracks the application. StartApplication, Pay and
 * ReturnFromGateway must run in that order on one client, since the later requests carry no
 * application ID of their own. Uploaded photos are stored under the customer document folder, and
 * the test deletes the ones it reads.
 */
using NorlaRa.Core.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace NorlaRa.Tests
{
    /// <summary>
    /// Travellers, preview, payment through the gateway stand-in, completion and tracking, over HTTP.
    /// </summary>
    [Collection("site")]
    public class ApplicationTests
    {
        // The seeded 60 days UAE package: 650 an adult, 450 a child.
        private const string PackageID = "2";

        /// <summary>
        /// Shared with the other classes in the site collection, so each test uses its own emails
        /// and passport numbers.
        /// </summary>
        private readonly SiteFixture _site;

        public ApplicationTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// The reply's result array lists every traveller of the application with applicationID,
        /// touristID, passportNumber and photograph, while isError and message report refusals; the
        /// last name repeats the passport so preview rows can be told apart.
        /// </summary>
        private static async Task<JsonElement> AddTraveller(HttpClient client, string email, string passport, int applicationID, bool isChild = false, string file = null)
        {
            var form = new MultipartFormDataContent();
            // ApplicationID 0 starts a new application; later calls pass the ID the first reply
            // returned.
            var fields = new Dictionary<string, string> { ["VisaPackageID"] = PackageID, ["ApplicationID"] = applicationID.ToString(), ["SubmitType"] = "1", ["FirstName"] = "Tia", ["LastName"] = passport, ["EmailId"] = email, ["DialCode"] = "971", ["MobileNumber"] = "509990000", ["PassportNumber"] = passport, ["IsChild"] = isChild ? "true" : "false" };
            foreach (var field in fields)
            {
                form.Add(new StringContent(field.Value), field.Key);
            }
            if (file != null)
            {
                // The file's bytes read "photo of" plus the passport, so a stored file can be
                // matched back to its traveller.
                form.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("photo of " + passport)), "FilePhotograph", file);
            }
            var response = await client.PostAsync("/application/addtraveler", form);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// A guest picks the package and adds the travellers; returns the application's ID.
        /// </summary>
        private static async Task<int> StartApplication(HttpClient client, string email, params string[] passports)
        {
            await client.PostAsync("/application/selectpackage", new FormUrlEncodedContent(new Dictionary<string, string> { ["packageID"] = PackageID }));
            int applicationID = 0;
            for (int i = 0; i < passports.Length; i++)
            {
                // Every traveller after the first is marked a child, and each reply's
                // applicationID feeds the next call; with no passports the method returns 0.
                applicationID = (await AddTraveller(client, email, passports[i], applicationID, isChild: i > 0)).GetProperty("result")[0].GetProperty("applicationID").GetInt32();
            }
            return applicationID;
        }

        /// <summary>
        /// Preview, then Pay now: returns the gateway page the browser is sent to.
        /// </summary>
        private static async Task<Uri> Pay(HttpClient client)
        {
            var preview = await client.GetStringAsync("/application/preview");
            // The preview carries a requesttoken hidden field that makepayment is posted with.
            var token = Regex.Match(preview, "name=\"requesttoken\" value=\"([^\"]+)\"").Groups[1].Value;
            var response = await client.PostAsync("/application/makepayment", new FormUrlEncodedContent(new Dictionary<string, string> { ["requesttoken"] = token }));
            // Callers use a client that does not follow redirects, so the gateway address is read
            // from the Location header.
            return response.Headers.Location;
        }

        private static async Task<string> ReturnFromGateway(HttpClient client, Uri paymentPage)
        {
            // A separate plain HttpClient fetches the gateway page, since it lives at the
            // fixture's gateway address rather than on the site.
            var page = await new HttpClient().GetStringAsync(paymentPage);
            // The return link is HTML-encoded, so &amp; is turned back into & before parsing; only
            // its path and query are sent on through the customer's client.
            var back = new Uri(Regex.Match(page, "id=\"return\" href=\"([^\"]+)\"").Groups[1].Value.Replace("&amp;", "&"));
            var capture = await client.GetAsync(back.PathAndQuery);
            // The return request answers with a redirect, and the completion page it points to is
            // what gets returned.
            return await client.GetStringAsync(capture.Headers.Location);
        }

        [Fact]
        public async Task AGuestAddsTravellersWithTheirFilesAndDeletesOne()
        {
            var client = _site.Browser();
            await client.PostAsync("/application/selectpackage", new FormUrlEncodedContent(new Dictionary<string, string> { ["packageID"] = PackageID }));
            // This page is read while the client is still a guest, and the delete at the end is
            // posted from it.
            var pageBeforeSignIn = await client.GetStringAsync("/application/travelerinfo");

            var first = await AddTraveller(client, "guest@travellers.test", "GST-1", 0, file: "photo.jpg");
            Assert.False(first.GetProperty("isError").GetBoolean());
            var applicationID = first.GetProperty("result")[0].GetProperty("applicationID").GetInt32();
            Assert.Contains("Hello, Tia", await client.GetStringAsync("/"));

            // A file of the same name is kept apart; a file that is no image is refused.
            var second = await AddTraveller(client, "guest@travellers.test", "GST-2", applicationID, isChild: true, file: "photo.jpg");
            // Both travellers come back with the same uploaded file name; the loop proves each
            // stored photo holds its own traveller's bytes, so the files were kept apart, and then
            // deletes them.
            Assert.Equal(2, second.GetProperty("result").GetArrayLength());
            foreach (var tourist in second.GetProperty("result").EnumerateArray())
            {
                var path = Path.Combine(Utility.RootPath, ApplicationFolders.CustomerDocument, tourist.GetProperty("photograph").GetString());
                Assert.Equal("photo of " + tourist.GetProperty("passportNumber").GetString(), File.ReadAllText(path));
                File.Delete(path);
            }
            // An .html upload makes the whole add fail.
            var page = await AddTraveller(client, "guest@travellers.test", "GST-3", applicationID, file: "photo.html");
            Assert.True(page.GetProperty("isError").GetBoolean());

            // GST-1 is already on this application, so adding it again is refused; the message is
            // matched exactly as the site returns it.
            var duplicate = await AddTraveller(client, "guest@travellers.test", "GST-1", applicationID);
            Assert.True(duplicate.GetProperty("isError").GetBoolean());
            Assert.Contains("Passport Number alredy added.", duplicate.GetProperty("message").GetString());

            // Another customer neither deletes these travellers nor adds to this application.
            var touristID = second.GetProperty("result")[1].GetProperty("touristID").ToString();
            var stranger = _site.Browser();
            await StartApplication(stranger, "stranger@travellers.test", "STR-1");
            var strangerPage = await stranger.GetStringAsync("/application/travelerinfo");
            var refused = await stranger.PostAsync("/application/deletetourist", SiteFixture.Form(strangerPage, new Dictionary<string, string> { ["touristID"] = touristID }));
            // The delete endpoint answers "0" when it refuses and "1" when it deletes.
            Assert.Equal("0", await refused.Content.ReadAsStringAsync());
            var added = await AddTraveller(stranger, "stranger@travellers.test", "STR-2", applicationID);
            // Passing the guest's applicationID does not add to it: the traveller joins the
            // stranger's own application, whose list holds only STR-1 and STR-2.
            Assert.Equal(new[] { "STR-1", "STR-2" }, added.GetProperty("result").EnumerateArray().Select(t => t.GetProperty("passportNumber").GetString()));

            var deleted = await client.PostAsync("/application/deletetourist", SiteFixture.Form(pageBeforeSignIn, new Dictionary<string, string> { ["touristID"] = touristID }));
            Assert.Equal("1", await deleted.Content.ReadAsStringAsync());
            var list = await client.GetStringAsync("/application/travelerinfo");
            // GST-1 remains while the deleted GST-2 is gone.
            Assert.Contains("<td>GST-1</td>", list);
            Assert.DoesNotContain("<td>GST-2</td>", list);
        }

        [Fact]
        public async Task PreviewPayCaptureAndCompleteWhenTheGatewayCaptured()
        {
            var client = _site.Browser(followRedirects: false);
            await StartApplication(client, "payer@travellers.test", "PAY-1", "PAY-2");

            var preview = await client.GetStringAsync("/application/preview");
            // The second traveller is a child, shown as Yes, and the total is 650 for the adult
            // plus 450 for the child, 1100.00.
            Assert.Contains("<td>Tia PAY-2</td><td>PAY-2</td><td>Yes</td>", preview);
            Assert.Contains("Total: 1100.00", preview);

            var paymentPage = await Pay(client);
            Assert.StartsWith(_site.GatewayUrl + "/payment/", paymentPage.ToString());
            // The last URL segment identifies the payment; marking it captured before returning
            // lets the site find a paid order.
            _site.Gateway.MarkCaptured(paymentPage.Segments[^1]);

            var complete = await ReturnFromGateway(client, paymentPage);
            Assert.Contains("Payment: Payment Seccess", complete);
            Assert.Contains("Status: Application in Process", complete);
            var mail = Assert.Single(await _site.MailsTo("payer@travellers.test"));
            Assert.Contains("Total amount: 1100", mail);
        }

        [Fact]
        public async Task AnOrderLeftUnpaidShowsAsFailed()
        {
            var client = _site.Browser(followRedirects: false);
            await StartApplication(client, "unpaid@travellers.test", "UNP-1");

            // Nothing is marked captured, so on return the order is found unpaid and the
            // application keeps its filled status.
            var complete = await ReturnFromGateway(client, await Pay(client));

            Assert.Contains("Payment: Payment Failed", complete);
            Assert.Contains("Status: Visa application filled", complete);
        }

        [Fact]
        public async Task TrackFindsAnApplicationByNumberAndEmailOnly()
        {
            var client = _site.Browser(followRedirects: false);
            await StartApplication(client, "tracker@travellers.test", "TRA-1");
            // The application number is read from the completion page; \w+ matches letters, digits
            // and underscores.
            var number = Regex.Match(await ReturnFromGateway(client, await Pay(client)), "Application number: <strong>(\\w+)</strong>").Groups[1].Value;

            var found = await SiteFixture.PostFormAsync(client, "/application/track", "/application/track", new Dictionary<string, string> { ["ApplicationNumber"] = number, ["EmailID"] = "tracker@travellers.test" });
            Assert.Contains($"Application number: <strong>{number}</strong>", await found.Content.ReadAsStringAsync());

            // The right number with another customer's email is refused, so tracking needs both to
            // match.
            var refused = await SiteFixture.PostFormAsync(client, "/application/track", "/application/track", new Dictionary<string, string> { ["ApplicationNumber"] = number, ["EmailID"] = "payer@travellers.test" });
            Assert.Contains("find the application record please recheck", await refused.Content.ReadAsStringAsync());
        }
    }
}
