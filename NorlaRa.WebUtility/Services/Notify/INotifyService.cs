/*
 * Contract for queuing user-facing messages of a given NotifyType, with shortcuts for success,
 * warning and error, including one that takes an exception.
 */
using Microsoft.AspNetCore.Http;
using NorlaRa.Domain.Site.Enums;
using System;

namespace NorlaRa.WebUtility.Services.Notify
{
    public interface INotifyService
    {
        void Notification(NotifyType type, string message);
        void SuccessNotification(string message);
        void WarningNotification(string message);
        void ErrorNotification(string message);
        void ErrorNotification(Exception exception);
    }
}
