/*
 * Configures and starts the MVC site. Autofac replaces the default container, and
 * ApplicationModule registers services from configuration into it. In-memory sessions, cookie
 * sign-in and the email and payment settings are added to the built-in services. Each request then
 * passes through exception handling, static files, routing, session, authentication and
 * authorization before reaching the conventional controller route.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NorlaRa.Core.Email;
using NorlaRa.Core.Helper;
using NorlaRa.Domain.Site.Models.AppSettings;
using NorlaRa.WebUtility.Modules;

var builder = WebApplication.CreateBuilder(args);

builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Host.ConfigureContainer<ContainerBuilder>(container => container.RegisterModule(new ApplicationModule(builder.Configuration)));

builder.Services.AddControllersWithViews();
builder.Services.AddHttpContextAccessor();
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddAuthentication("Cookies").AddCookie("Cookies", options =>
{
    options.LoginPath = "/account/login";
    options.LogoutPath = "/account/logout";
});
builder.Services.Configure<EmailConfiguration>(builder.Configuration.GetSection("EmailConfiguration"));
builder.Services.Configure<PaymentGatewayConfiguration>(builder.Configuration.GetSection("PaymentGateway"));

var app = builder.Build();

Utility.RootPath = app.Environment.WebRootPath;

app.UseExceptionHandler("/Home/Error");
app.UseStaticFiles();
app.UseRouting();
app.UseSession();
app.UseAuthentication();
app.UseAuthorization();

app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program
{
}
