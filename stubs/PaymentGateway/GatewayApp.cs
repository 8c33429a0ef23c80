// Stand-in for the card payment gateway that PaymentGatewayHelper calls, written from those calls:
// an access token for the configured API key, create order (its payment page link), the payment
// page that sends the customer back to the redirect URL with ?ref=<order reference>, and read
// order. It is a billing stand-in: no card is charged and an order stays unpaid; only a test, in
// the same process, can mark an order captured (MarkCaptured).
// Usage: PaymentGateway [--urls http://127.0.0.1:5081] [--APIKey key]
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PaymentGatewayStub
{
    public class GatewayApp
    {
        private readonly ConcurrentDictionary<string, JsonObject> _orders = new ConcurrentDictionary<string, JsonObject>();
        private readonly ConcurrentDictionary<string, bool> _tokens = new ConcurrentDictionary<string, bool>();

        public WebApplication App { get; }

        public GatewayApp(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            App = builder.Build();
            var apiKey = builder.Configuration["APIKey"] ?? "norlara-api-key";

            App.MapPost("/identity/auth/access-token", (HttpRequest request) =>
            {
                if (request.Headers.Authorization.ToString() != "Basic " + apiKey)
                {
                    return Results.Unauthorized();
                }
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = true;
                return Results.Json(new { access_token = token, expires_in = 300 });
            });

            App.MapPost("/transactions/outlets/{outlet}/orders", async (HttpRequest request, string outlet) =>
            {
                if (!Authorized(request))
                {
                    return Results.Unauthorized();
                }
                var body = JsonNode.Parse(await new System.IO.StreamReader(request.Body).ReadToEndAsync()).AsObject();
                var reference = Guid.NewGuid().ToString();
                var order = new JsonObject
                {
                    ["reference"] = reference,
                    ["outletId"] = outlet,
                    ["amount"] = body["amount"]?.DeepClone(),
                    ["merchantDefinedData"] = body["merchantDefinedData"]?.DeepClone(),
                    ["redirectUrl"] = body["merchantAttributes"]?["redirectUrl"]?.GetValue<string>(),
                    ["_links"] = new JsonObject { ["payment"] = new JsonObject { ["href"] = $"{request.Scheme}://{request.Host}/payment/{reference}" } },
                    ["_embedded"] = new JsonObject { ["payment"] = new JsonArray(new JsonObject { ["state"] = "STARTED" }) }
                };
                _orders[reference] = order;
                return Results.Content(order.ToJsonString(), "application/vnd.ni-payment.v2+json", null, StatusCodes.Status201Created);
            });

            App.MapGet("/transactions/outlets/{outlet}/orders/{reference}", (HttpRequest request, string reference) =>
            {
                if (!Authorized(request))
                {
                    return Results.Unauthorized();
                }
                return _orders.TryGetValue(reference, out var order) ? Results.Content(order.ToJsonString(), "application/vnd.ni-payment.v2+json") : Results.NotFound();
            });

            App.MapGet("/payment/{reference}", (string reference) =>
            {
                if (!_orders.TryGetValue(reference, out var order))
                {
                    return Results.NotFound();
                }
                var back = WebUtility.HtmlEncode($"{order["redirectUrl"]}?ref={reference}");
                var amount = order["amount"];
                return Results.Content($"<!DOCTYPE html><html><body><h1>Payment gateway stand-in</h1><p>Order {reference}: {amount?["value"]} (minor units) {WebUtility.HtmlEncode(amount?["currencyCode"]?.ToString())}.</p><p>This stand-in charges no card; the order stays unpaid.</p><p><a id=\"return\" href=\"{back}\">Return to the merchant</a></p></body></html>", "text/html");
            });
        }

        /// <summary>
        /// For tests only: marks an order captured, as if the customer had paid.
        /// </summary>
        public void MarkCaptured(string reference)
        {
            _orders[reference]["_embedded"]["payment"][0]["state"] = "CAPTURED";
        }

        private bool Authorized(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && _tokens.ContainsKey(header.Substring(7));
        }

        public static Task Main(string[] args)
        {
            return new GatewayApp(args).App.RunAsync();
        }
    }
}
