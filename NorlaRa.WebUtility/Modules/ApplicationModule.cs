/*
 * Registers the web layer's services with Autofac: one shared SQL connection provider built from
 * configuration, plus per-lifetime-scope helpers, the notification service, and paired country,
 * visa and customer repositories and services. Callers depend only on the interfaces, so a service
 * is swapped by changing its As<> line.
 */
using Autofac;
using Microsoft.Extensions.Configuration;
using NorlaRa.Infrastructure.Site.Country;
using NorlaRa.Infrastructure.Site.Visa;
using NorlaRa.Persistence.Site.Configuration;
using NorlaRa.Persistence.Site.Country;
using NorlaRa.Persistence.Site.Visa;
using NorlaRa.WebUtility.Services.Authentication;
using NorlaRa.WebUtility.Services.Session;
using NorlaRa.WebUtility.Services.Payment;
using NorlaRa.WebUtility.Services.Notification;
using NorlaRa.WebUtility.Services.Notify;
using NorlaRa.Persistence.Site.Customer;
using NorlaRa.Infrastructure.Site.Customer;

namespace NorlaRa.WebUtility.Modules
{
    public class ApplicationModule : Autofac.Module
    {

        private readonly IConfiguration _configuration;
        /// <summary>
        /// Holds the configuration passed in when the module is created; it is read only when the
        /// SQL provider is first resolved.
        /// </summary>
        public ApplicationModule(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        protected override void Load(ContainerBuilder builder)
        {

            // The lambda runs on first resolution and SingleInstance keeps that one provider, so
            // the NorlaRaConnection string is read once for the container's life.
            builder.Register(ctx =>
                new SqlConnectionProvider(_configuration.GetConnectionString("NorlaRaConnection"))
                ).As<ISqlConnectionProvider>().SingleInstance();


            // InstancePerLifetimeScope gives one instance per scope, so AuthenticationHelper's
            // cached customer is shared by everything resolved in that scope.
            builder.RegisterType<SessionHelper>().As<ISessionHelper>().InstancePerLifetimeScope();
            builder.RegisterType<AuthenticationHelper>().As<IAuthenticationHelper>().InstancePerLifetimeScope();
            builder.RegisterType<PaymentGatewayHelper>().As<IPaymentGatewayHelper>().InstancePerLifetimeScope();
            builder.RegisterType<NotificationHelper>().As<INotificationHelper>().InstancePerLifetimeScope();
            builder.RegisterType<NotifyService>().As<INotifyService>().InstancePerLifetimeScope();                 

            builder.RegisterType<CountryRepository>().As<ICountryRepository>().InstancePerLifetimeScope();
            builder.RegisterType<CountryService>().As<ICountryService>().InstancePerLifetimeScope();

            builder.RegisterType<VisaRepository>().As<IVisaRepository>().InstancePerLifetimeScope();
            builder.RegisterType<VisaService>().As<IVisaService>().InstancePerLifetimeScope();

            builder.RegisterType<CustomerRepository>().As<ICustomerRepository>().InstancePerLifetimeScope();
            builder.RegisterType<CustomerService>().As<ICustomerService>().InstancePerLifetimeScope();




        }
    }
}
