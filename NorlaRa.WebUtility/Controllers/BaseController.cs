/*
 * Gives derived controllers a logger and a notification service, both resolved lazily from the
 * request's services; the constraint on T makes the logger's category the concrete controller
 * type.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NorlaRa.WebUtility.Services.Notify;
using System.Net.Http;

namespace NorlaRa.WebUtility.Controllers
{
    public abstract class BaseController<T> : Controller where T : BaseController<T>
    {
        private ILogger<T> _logger;
        private INotifyService _notificationService;

        protected ILogger<T> Logger
        {
            get
            {
                // GetService returns null when nothing is registered, and ??= then tries again on
                // the next access.
                return _logger ??= HttpContext.RequestServices.GetService<ILogger<T>>();
            }
        }

        protected INotifyService NotificationService
        {
            get
            {
                return _notificationService ??= HttpContext.RequestServices.GetService<INotifyService>();
            }
        }
    }
}
