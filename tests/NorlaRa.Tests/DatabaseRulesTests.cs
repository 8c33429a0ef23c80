/*
 * Calls the customer and visa services straight from the site's container, with no HTTP, to check
 * the rules they keep: duplicate registration, guest reuse, guest login, per-traveller totals and
 * tracking. Every test uses its own emails and passports, so tests stay independent on the one
 * shared database. AddTraveller with application ID 0 opens a new application, and later
 * travellers join it by passing the ApplicationID it returned.
 */
using NorlaRa.Domain.Site.Enums;
using NorlaRa.Domain.Site.Models.Customer;
using NorlaRa.Domain.Site.Models.Visa;
using NorlaRa.Infrastructure.Site.Customer;
using NorlaRa.Infrastructure.Site.Visa;
using System;
using System.Threading.Tasks;
using Xunit;

namespace NorlaRa.Tests
{
    /// <summary>
    /// The rules of Database/'s procedures, through the services as ApplicationModule joins them.
    /// </summary>
    [Collection("site")]
    public class DatabaseRulesTests
    {
        // The seeded 30 days UAE package: 350 an adult, 250 a child.
        private const int PackageID = 1;

        private readonly ICustomerService _customers;
        private readonly IVisaService _visas;

        public DatabaseRulesTests(SiteFixture site)
        {
            _customers = site.Get<ICustomerService>();
            _visas = site.Get<IVisaService>();
        }

        private static RegisterModel Registration(string email, string mobile)
        {
            // Callers vary only email and mobile; the duplicate test changes just the mobile, so
            // the refusal it sees rests on the email alone.
            return new RegisterModel { FirstName = "Rule", LastName = "Tester", EmailId = email, Password = "secret1", DialCode = 971, MobileNumber = mobile };
        }

        private Task<int> Guest(string email)
        {
            // Every guest shares this dial code and mobile, so only the email tells guests apart;
            // the returned int is the guest's customer ID.
            return _customers.GuestLogin(new CustomerModel { FirstName = "Guest", LastName = "Tester", EmailId = email, DialCode = 65, MobileNumber = "6000" });
        }

        private async Task<TouristModel> AddTraveller(int customerID, int applicationID, string passport, bool isChild)
        {
            // The service returns every tourist of the application; the passport, also used as
            // first name, picks out the one just added, and Find gives null if it is absent.
            var tourists = await _visas.InsertApplicationDetails(new TouristModel { ApplicationID = applicationID, VisaPackageID = PackageID, FirstName = passport, LastName = "Traveller", PassportNumber = passport, IsChild = isChild }, customerID);
            return tourists.Find(t => t.PassportNumber == passport);
        }

        [Fact]
        public async Task RegistrationRefusesAnEmailRegisteredAlready()
        {
            var first = await _customers.CustomerRegistration(Registration("twice@rules.test", "5100001"));
            var second = await _customers.CustomerRegistration(Registration("twice@rules.test", "5100002"));

            Assert.Equal(ResponseStatus.SUCCESS, first.StatusCode);
            Assert.True(Convert.ToInt32(first.ResponseData) > 0);
            Assert.Equal(ResponseStatus.ALREADYEXISTS, second.StatusCode);
        }

        [Fact]
        public async Task GuestLoginReusesAGuestOfTheEmailButNeverARegisteredCustomer()
        {
            var registered = Convert.ToInt32((await _customers.CustomerRegistration(Registration("owner@rules.test", "5200001"))).ResponseData);

            var guest = await Guest("owner@rules.test");

            // A guest with a registered customer's email gets a new ID, so guest login never takes
            // over a registered account; the same guest email returns the same ID and a new email
            // gets a new one.
            Assert.NotEqual(registered, guest);
            Assert.Equal(guest, await Guest("owner@rules.test"));
            Assert.NotEqual(guest, await Guest("other@rules.test"));
        }

        [Fact]
        public async Task AGuestCannotLogIn()
        {
            await Guest("guest-only@rules.test");

            // The guest was created without a password, so both an empty and a null password must
            // give null rather than a customer.
            Assert.Null(await _customers.CustomerLogin("guest-only@rules.test", ""));
            Assert.Null(await _customers.CustomerLogin("guest-only@rules.test", null));
        }

        [Fact]
        public async Task TotalsCountAdultsAndChildrenAndCheckoutCountsOnlyTheTravellersLeft()
        {
            var customerID = await Guest("family@rules.test");
            var first = await AddTraveller(customerID, 0, "FAM-1", false);
            var child = await AddTraveller(customerID, first.ApplicationID, "FAM-2", true);
            await AddTraveller(customerID, first.ApplicationID, "FAM-3", false);

            var application = await _visas.GetApplicationStatusDetails(first.ApplicationID);
            // Two adults at 350 and one child at 250 give 2 × 350 + 250 = 950, and checkout
            // reports the same total.
            Assert.Equal((2, 1, 950m), (application.NumberOfAdults, application.NumberOfChilds, application.TotalAmount));
            Assert.Equal(950m, (await _visas.GetCheckoutDetails(first.ApplicationID)).TotalAmount);

            // Deleting reports one affected row; checkout then sums only the travellers left: 2 ×
            // 350 = 700.
            Assert.Equal(1, await _visas.DeleteTourist(child.TouristID));
            var checkout = await _visas.GetCheckoutDetails(first.ApplicationID);
            Assert.Equal(700m, checkout.TotalAmount);
            Assert.Equal("family@rules.test", checkout.EmailId);
        }

        [Fact]
        public async Task TrackingNeedsTheApplicationNumberWithItsCustomersEmail()
        {
            var customerID = await Guest("track@rules.test");
            var traveller = await AddTraveller(customerID, 0, "TRK-1", false);
            var number = (await _visas.GetCheckoutDetails(traveller.ApplicationID)).ApplicationNumber;

            // The number comes from checkout, and it finds the application only together with its
            // own customer's email; any other email gives null.
            Assert.Equal(traveller.ApplicationID, (await _visas.ApplicationTrack(number, "track@rules.test")).ApplicationID);
            Assert.Null(await _visas.ApplicationTrack(number, "owner@rules.test"));
        }
    }
}
