namespace LORRILIA.Modules.Support.Entity
{
    /// <summary>
    /// Defines posible warranty retrieval statuses
    /// </summary>
    internal static class WarrantyStatusCodeEnum {
        /// <summary>
        /// Active warranty found
        /// </summary>
        public const string OK = "OK";

        /// <summary>
        /// No warrants found (successfull retrives, no warrants present in database)
        /// </summary>
        public const string NO_WARRANTY = "NotFound";

        /// <summary>
        /// There's no connection to Warranty API. Occurs in networks without Internet access.
        /// </summary>
        public const string NOT_CONNECTED = "NotConnected";

        /// <summary>
        /// Connection couldn't be established because URL wasn't configured YET in alrilo.config
        /// </summary>
        public const string NOT_AVAILABLE = "NotAvailable";

        /// <summary>
        /// Response wasn't returned withing specified timeout send by the front-end
        /// </summary>
        public const string REQUEST_TIMEOUT = "RequestTimeout";

        /// <summary>
        /// <para>The expected result from the front-end because the front-end defines/calculates the request timeout
        /// that's sent to the API and it might be different than the API timeout set in the config file. The front-end
        /// always counts ALL exceptions as a failure during the post.</para>
        /// We actually don't print this value anywhere in the API -&gt; this doesn't exist for the API layer, but only
        /// for the front end.
        /// </summary>
        public const string REQUEST_TIMEOUT_FRONTEND_EXPECTED_RESULT = "TimedOut";
    }
}
