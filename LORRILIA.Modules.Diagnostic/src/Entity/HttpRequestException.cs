/*
 * An exception that carries an HTTP status code as an integer property, optionally wrapping a
 * cause.
 */
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class HttpRequestException: Exception
    {
        public HttpRequestException(int statusCode)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// Passing a null message makes Exception fall back to its default message, so the status
        /// code lives only in StatusCode.
        /// </summary>
        public HttpRequestException(int statusCode, Exception innerException)
            : base(null, innerException)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; private set; }
    }
}
