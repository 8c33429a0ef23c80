/*
 * Runs the site in memory through WebApplicationFactory, with three local services beside it on
 * loopback ports: a TdsServer loaded with every script under Database, an SMTP server and the
 * GatewayApp. The constructor starts them, and ConfigureWebHost then points the site's connection
 * string, mail port and gateway URLs at them. Helpers hand out cookie-keeping clients, post forms
 * with their antiforgery token, resolve services and poll for mails. Dispose stops the site and
 * then the services.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using netDumbster.smtp;
using PaymentGatewayStub;
using SqlServerStub;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace NorlaRa.Tests
{
    /// <summary>
    /// The real site under TestServer, with the SQL Server stand-in loaded from Database/, the
    /// payment gateway stand-in and netDumbster as its SMTP server. Shared by every test, which keep apart by their own data.
    /// </summary>
    public class SiteFixture : WebApplicationFactory<Program>
    {
        public static readonly string Root = FindRoot();

        public TdsServer SqlServer { get; }
        public SimpleSmtpServer Smtp { get; }
        public GatewayApp Gateway { get; }
        public string GatewayUrl { get; }

        public SiteFixture()
        {
            // Port 0 leaves the choice of port to TdsServer; the port it ends up on is read back
            // through SqlServer.Port for the connection string.
            SqlServer = new TdsServer(0, Directory.GetFiles(Path.Combine(Root, "Database"), "*.sql"));
            SqlServer.Start();
            Smtp = SimpleSmtpServer.Start(FreePort());
            GatewayUrl = $"http://127.0.0.1:{FreePort()}";
            Gateway = new GatewayApp(new[] { "--urls", GatewayUrl });
            // Started synchronously because a constructor cannot await, so the gateway is
            // listening before any test runs.
            Gateway.App.StartAsync().GetAwaiter().GetResult();
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // WebApplicationFactory builds the host lazily, on the first client or Services
            // access, and by then the constructor has started every server, so these ports are
            // known.
            builder.UseSetting("ConnectionStrings:NorlaRaConnection", $"Server=127.0.0.1,{SqlServer.Port};Database=NorlaRa;User Id=test;Password=test;Encrypt=False");
            builder.UseSetting("EmailConfiguration:Port", Smtp.Configuration.Port.ToString());
            builder.UseSetting("PaymentGateway:AccessTokenURL", GatewayUrl + "/identity/auth/access-token");
            builder.UseSetting("PaymentGateway:CreateOrderURL", GatewayUrl + "/transactions/outlets/{0}/orders");
            builder.UseSetting("PaymentGateway:CaptureOrderURL", GatewayUrl + "/transactions/outlets/{0}/orders/{1}");
            // TestServer gives a request no RemoteIpAddress; a browser's request has one.
            builder.ConfigureServices(services => services.AddSingleton<IStartupFilter>(new RemoteAddressFilter()));
        }

        public T Get<T>()
        {
            return Services.GetRequiredService<T>();
        }

        public HttpClient Browser(bool followRedirects = true)
        {
            // Each call gives a new client with its own cookie store, so session state never
            // carries over between clients.
            return CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = followRedirects, HandleCookies = true });
        }

        /// <summary>
        /// Opens the form page, then posts the fields with the page's antiforgery token.
        /// </summary>
        public static async Task<HttpResponseMessage> PostFormAsync(HttpClient client, string page, string action, Dictionary<string, string> fields)
        {
            return await client.PostAsync(action, Form(await client.GetStringAsync(page), fields));
        }

        /// <summary>
        /// The fields with the antiforgery token of the page they are posted from.
        /// </summary>
        public static FormUrlEncodedContent Form(string page, Dictionary<string, string> fields)
        {
            // Writes the token into the caller's dictionary, so a reused dictionary always carries
            // the latest page's token; a page without a token leaves the field empty.
            fields["__RequestVerificationToken"] = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return new FormUrlEncodedContent(fields);
        }

        /// <summary>
        /// The mails sent to an address so far; mails go out without being awaited, so it waits a while.
        /// </summary>
        public async Task<List<string>> MailsTo(string address, int atLeast = 1)
        {
            // Fifty tries 100 ms apart wait about five seconds; if fewer than atLeast mails have
            // arrived by then, the result is empty rather than partial.
            for (int i = 0; i < 50; i++)
            {
                // Each mail becomes its Subject header, a newline, and the body of its first part.
                var mails = Smtp.ReceivedEmail.Where(m => m.ToAddresses.Any(a => a.Address == address)).Select(m => m.Headers["Subject"] + "\n" + m.MessageParts[0].BodyData).ToList();
                if (mails.Count >= atLeast)
                {
                    return mails;
                }
                await Task.Delay(100);
            }
            return new List<string>();
        }

        protected override void Dispose(bool disposing)
        {
            // The site host stops first, so nothing in it still talks to the services stopped
            // after it.
            base.Dispose(disposing);
            SqlServer.Stop();
            Smtp.Stop();
            Gateway.App.StopAsync().GetAwaiter().GetResult();
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free port, which is read and then released for the
            // service to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRoot()
        {
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output folder to the one that holds NorlaRa.slnx; if no
            // ancestor holds it, Parent becomes null and the next check throws.
            while (!File.Exists(Path.Combine(directory.FullName, "NorlaRa.slnx")))
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }

        private class RemoteAddressFilter : IStartupFilter
        {
            public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
            {
                return app =>
                {
                    // Registered before next(app), so this middleware runs ahead of all the site's
                    // own middleware and every request sees a loopback address.
                    app.Use((context, nextMiddleware) =>
                    {
                        context.Connection.RemoteIpAddress = IPAddress.Loopback;
                        return nextMiddleware(context);
                    });
                    next(app);
                };
            }
        }
    }

    /// <summary>
    /// xUnit gives every class marked with the site collection this one SiteFixture and runs those
    /// classes one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
