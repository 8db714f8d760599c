/*
 * Carries the outcome of one REST call: status, success flag, error code, message, exception and
 * typed result. Its implicit conversion lets a typed response be returned where
 * ServiceResponse<object> is expected, as the task services do.
 */
using System;
using System.Net;

namespace Eldavel.Mobile.Shared.Api
{
    public class ServiceResponse<T>
    {
        public int HttpStatusCode { get; set; }
        public HttpStatusCode HttpStatus { get; set; }
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public T Result { get; set; }
        public string Message { get; set; }
        public Exception Error { get; set; }

        public override string ToString()
        {
            // Doubled braces are literal braces for string.Format; Result is written unquoted, and
            // null fields print as empty.
            var str = "{{ \"HttpStatusCode\":{0},\"HttpStatus\":{1},\"Success\":{2},\"ErrorCode\":{3},\"Message\":\"{4}\",\"Result\":{5},\"Error\":\"{6}\" }}";

            return string.Format(str, new object[] { this.HttpStatusCode, this.HttpStatus, this.Success, this.ErrorCode,
            this.Message, this.Result?.ToString(), this.Error?.Message });
        }

        /// <summary>
        /// Result is upcast to object, which boxes value types.
        /// </summary>
        public static implicit operator ServiceResponse<object>(ServiceResponse<T> x)
        {
            return new ServiceResponse<object>()
            {
                Error = x.Error,
                ErrorCode = x.ErrorCode,
                HttpStatus = x.HttpStatus,
                HttpStatusCode = x.HttpStatusCode,
                Message = x.Message,
                Success = x.Success,
                Result = x.Result
            };
        }
    }
}
