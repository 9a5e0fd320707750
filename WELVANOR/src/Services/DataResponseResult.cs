/*
 * Bundles the outcome of one data request: raw JSON text, HTTP status, a success flag, extra and
 * exception messages, and any backend error object.
 */
using System.Net;

namespace WELVANOR.Services
{
    public class DataResponseResult
    {
        public string JsonDataString { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public bool IsSuccessDataRetrieved { get; set; }
        public string ExtraMessage { get; set; }
        public string ExceptionMessage { get; set; }
        public CommunicatorMobileException BackendException { get; set; }
    }
}
