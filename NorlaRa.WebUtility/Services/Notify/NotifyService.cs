/*
 * Queues user-facing alerts in TempData so they last until a later request reads them. Every
 * public method goes through PrepareTempData, which loads the existing list, appends one entry and
 * writes the whole list back, so several alerts raised in one request accumulate in call order.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using NorlaRa.Domain.Site.Models.Notify;
using NorlaRa.Core.Helper;
using NorlaRa.Domain.Site.Enums;

namespace NorlaRa.WebUtility.Services.Notify
{
    public class NotifyService : INotifyService
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ITempDataDictionaryFactory _tempDataDictionaryFactory;

        public NotifyService(IHttpContextAccessor httpContextAccessor, ITempDataDictionaryFactory tempDataDictionaryFactory)
        {
            _httpContextAccessor = httpContextAccessor;
            _tempDataDictionaryFactory = tempDataDictionaryFactory;
        }

        protected void PrepareTempData(NotifyType type, string message)
        {
            HttpContext httpContext = _httpContextAccessor.HttpContext;
            var tempData = _tempDataDictionaryFactory.GetTempData(httpContext);

            // The list is kept as a JSON string under a single key; if the key is absent, an empty
            // list is started.
            var alerts = tempData.ContainsKey(NotificationKeys.AlertNotification) ?
                JsonConvert.DeserializeObject<IList<NotifyData>>(tempData[NotificationKeys.AlertNotification].ToString()) :
                new List<NotifyData>();

            alerts.Add(new NotifyData { Message = message, Type = type });
            // Writing back is required because the list was deserialized into a new object rather
            // than referenced from TempData.
            tempData[NotificationKeys.AlertNotification] = JsonConvert.SerializeObject(alerts);
        }

        public void Notification(NotifyType type, string message)
        {
            PrepareTempData(type, message);
        }

        public void SuccessNotification(string message)
        {
            PrepareTempData(NotifyType.Success, message);
        }

        public void WarningNotification(string message)
        {
            PrepareTempData(NotifyType.Warning, message);
        }

        public void ErrorNotification(string message)
        {
            PrepareTempData(NotifyType.Error, message);
        }

        public void ErrorNotification(Exception exception)
        {
            // A null exception is ignored; otherwise only its Message is shown.
            if (exception == null) return;
            ErrorNotification(exception.Message);
        }
    }
}
