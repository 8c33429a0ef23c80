/*
 * Wraps an operation's outcome with a status, message, ID and untyped payload.
 */
using NorlaRa.Domain.Site.Enums;

namespace NorlaRa.Domain.Models.Common
{
    public class ResponseModel
    {
        /// <summary>
        /// Defaults to FAILD, so callers must set SUCCESS explicitly.
        /// </summary>
        public ResponseModel()
        {
            StatusCode = ResponseStatus.FAILD;
        }
        public string ResponseMessage { get; set; }
        public ResponseStatus StatusCode { get; set; }
        public int ResponseID { get; set; }
        public object ResponseData { get; set; }
    }
}
