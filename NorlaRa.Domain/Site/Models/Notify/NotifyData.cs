/*
 * Pairs a message with its kind: Success, Error or Warning.
 */
using System;

namespace NorlaRa.Domain.Site.Models.Notify
{
    public class NotifyData
    {
        public NorlaRa.Domain.Site.Enums.NotifyType Type { get; set; }

        public string Message { get; set; }
    }
}
