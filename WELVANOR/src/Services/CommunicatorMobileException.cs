/*
 * Holds a backend error's message, detail, numeric status code and status text, all set by the
 * constructor; it does not derive from Exception, so it is carried rather than thrown.
 */
namespace WELVANOR.Services
{
    public class CommunicatorMobileException
    {
        public string Error { get; set; }
        public string ErrorDetail { get; set; }
        public int ErrorStatusCode { get; set; }
        public string ErrorStatus { get; set; }

        public CommunicatorMobileException(string error, string errorDetail, int errorStatusCode, string errorStatus)
        {
            Error = error;
            ErrorDetail = errorDetail;
            ErrorStatusCode = errorStatusCode;
            ErrorStatus = errorStatus;
        }
    }
}
