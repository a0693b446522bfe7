/*
 * Warranty status codes held as string constants in a static class rather than as enum values.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal static class WarrantyStatusCodeEnum
    {
        public const string OK = "OK";
        public const string NO_WARRANTY = "NotFound";
        public const string NOT_CONNECTED = "NotConnected";
        public const string NOT_AVAILABLE = "NotAvailable";
        /// <summary>
        /// Two timeout texts exist: "RequestTimeout" here and "TimedOut" in the next constant,
        /// which the front end expects; they are not interchangeable.
        /// </summary>
        public const string REQUEST_TIMEOUT = "RequestTimeout";
        public const string REQUEST_TIMEOUT_FRONTEND_EXPECTED_RESULT = "TimedOut";
    }
}
