/*
 * Exception that carries an integer HTTP status code. The inner-exception constructor passes a
 * null message, so Exception's default message applies. Inside this namespace, this type is found
 * before any imported type of the same name.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class HttpRequestException : Exception
    {
        public HttpRequestException(int statusCode) : base() => StatusCode = statusCode;
        public HttpRequestException(int statusCode, Exception innerException) : base(null, innerException) => StatusCode = statusCode;
        public int StatusCode { get; private set; }
    }
}
