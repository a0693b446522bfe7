/*
 * Looks up a machine's registration date on a server by putting a serial number into a configured
 * URL template, sending the request with a 30-second timeout, and reformatting the reply body as a
 * date. The HTTP status of the last lookup, or a substitute code when the call failed, is kept in
 * a field. A caller reads that status with GetOnlineRegisterResponseStatus after
 * GetMachineRegistrationDate returns. The class also reports whether Windows sees an Internet
 * connection and whether a registry class key with an expected default value exists.
 */
#region Namespaces

using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using Microsoft.Win32;

#endregion

namespace LORRILIA.Modules.SystemInformation.Business
{
    internal class ProductRegistrationData : Data.Data, IProductRegistrationData
    {
        #region Declarations

        #region Imports

        /// <summary>
        /// Returns true when the system reports a connection; the caller ignores the flags written
        /// to Description.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        #endregion Imports

        /// <summary>
        /// Every GetMachineRegistrationDate call sets this, whether it succeeds or fails. Before
        /// the first lookup it holds default(HttpStatusCode), which is 0.
        /// </summary>
        private HttpStatusCode statusCode;

        #endregion

        #region Public Functions

        /// <summary>
        /// Retrieves the machine registration date
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public string GetMachineRegistrationDate(string serialNumber)
        {
			string result = string.Empty;
			StreamReader reader = null;
			WebResponse response = null;

			try
			{
				response = GetOnlineRegisterResponse(serialNumber);
				statusCode = ((HttpWebResponse) response).StatusCode;

				if (statusCode == HttpStatusCode.OK)
				{
					response.GetResponseStream();
					// The body is decoded as ISO-8859-1, and Util.GetFormattedDate turns it into
					// the date string that is returned.
					reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("ISO-8859-1"));
					result = Util.GetFormattedDate(reader.ReadToEnd());
				}
				else
				{
					result = string.Empty;
				}
			}
			catch (Exception e)
			{
				result = string.Empty;
				// An HTTP error reply keeps its real status, such as 404. A timeout becomes
				// ServiceUnavailable (503). Any other failure, including a bad URL or a non-HTTP
				// response, becomes 0.
				WebException webException = e as WebException;
				if (webException != null && webException.Response is HttpWebResponse)
				{
					statusCode = ((HttpWebResponse) webException.Response).StatusCode;
				}
				else if (webException != null && webException.Status == WebExceptionStatus.Timeout)
				{
					statusCode = HttpStatusCode.ServiceUnavailable;
				}
				else
				{
					statusCode = default(HttpStatusCode);
				}
			}

			// The response is closed whether the lookup succeeded or failed after a response
			// arrived. When GetResponse itself throws, response is still null.
			if (response != null)
			{
				response.Close();
			}

			return result;
        }

        /// <summary>
        /// Retrieves the Product Registration State from the server
        /// </summary>
        /// <returns></returns>
        private WebResponse GetOnlineRegisterResponse(string serialNumber)
        {
            string webAddress = "";
            WebResponse response;
            WebRequest request = null;
            webAddress = GetWebAddress();
            // The configured address is a format string whose {0} receives the serial number. If
            // GetWebAddress returned "", Create throws, and the caller's catch sets the status to
            // 0.
            request = WebRequest.Create(String.Format(webAddress, serialNumber));
            // The timeout is in milliseconds. When it expires, a WebException with Timeout status
            // is thrown, and the caller maps it to 503.
            request.Timeout = 30000;
            response = request.GetResponse();

            return response;
        }

        /// <summary>
        /// Return the status code of the HttpResponse
        /// </summary>
        /// <returns></returns>
        public HttpStatusCode GetOnlineRegisterResponseStatus()
        {
            return statusCode;
        }

        /// <summary>
        /// Checks if the machine is connected to Internet or not
        /// </summary>
        /// <returns></returns>
        public bool IsConnectedToInternet()
        {
            int Desc;
            bool result = InternetGetConnectedState(out Desc, 0);
            return result;
        }

        public bool MetroAppInstaled()
        {
            bool installed = false;
            try
            {

                using (RegistryKey aKey = Registry.ClassesRoot.OpenSubKey("evritra-metro-support"))
                {
                    // This returns true only when the key exists and its default value matches. If
                    // the key has no default value, GetValue returns null and ToString throws; the
                    // handler logs the error and the method returns false.
                    if (aKey != null && StringHelper.Equals(aKey.GetValue("").ToString(), "URL:evritra-metro-support"))
                    {
                        installed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return installed;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Gets the web page address
        /// </summary>
        /// <returns>Web page address</returns>
        private string GetWebAddress()
        {
            try
            {
                // Any failure to read the setting yields an empty string.
                return LORRILIA.Core.Util.GetUrl("ProductRegistrationServerAdress");
            }
            catch (Exception)
            {
                return "";
            }
        }

        #endregion
    }
}
