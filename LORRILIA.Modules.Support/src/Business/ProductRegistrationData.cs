/*
 * Looks up a machine's registration date by serial number from a web server, remembers the HTTP
 * status of the latest lookup, and also checks internet connectivity and a registry entry.
 * GetMachineRegistrationDate builds the request URL through GetWebAddress and
 * GetOnlineRegisterResponse, reads the body as ISO-8859-1 and formats it with Util. Any failure
 * yields an empty string. The status is kept in a field, so GetOnlineRegisterResponseStatus
 * reports on the most recent lookup and is only meaningful after one.
 */
using System;
using System.Linq;
using System.Text;
using LORRILIA.Modules.Support.DataInterface;
using System.Runtime.InteropServices;
using LORRILIA.Core.Helper;
using LORRILIA.Core;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace LORRILIA.Modules.Support.Business {
    class ProductRegistrationData : Data, IProductRegistrationData {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int desc, int reserved);

        /// <summary>
        /// Shared between the lookup and the status getter; it stays at default (0) until the first
        /// lookup.
        /// </summary>
        private System.Net.HttpStatusCode statusCode;

        public String GetMachineRegistrationDate(String serialNumber) {
            String dateResult = String.Empty;
            StreamReader responseReader = null;
            WebResponse response = null;

            try {
                response = GetOnlineRegisterResponse(serialNumber);
                statusCode = ((HttpWebResponse)response).StatusCode;

                if (statusCode == HttpStatusCode.OK) {
                    response.GetResponseStream();
                    responseReader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("ISO-8859-1"));
                    dateResult = Util.GetFormattedDate(responseReader.ReadToEnd());
                } else {
                    dateResult = String.Empty;
                }
            } catch (Exception e) {
                dateResult = String.Empty;
                WebException webException = e as WebException;

                if (webException != null && webException.Response is HttpWebResponse) {
                    statusCode = ((HttpWebResponse)webException.Response).StatusCode;
                } else if (webException != null && webException.Status == WebExceptionStatus.Timeout) {
                    statusCode = HttpStatusCode.RequestTimeout;
                } else {
                    statusCode = default(HttpStatusCode);
                }
            }

            // Response is still null when GetResponse threw, so only a received response is
            // closed.
            if (response != null) {
                response.Close();
            }
            return dateResult;
        }

        private WebResponse GetOnlineRegisterResponse(String serialNumber) {
            String serverAddress = "";
            WebResponse serverResponse;
            WebRequest requestForm = null;
            serverAddress = GetWebAddress();

            // The configured address is a format string whose {0} receives the serial number; an
            // empty address makes Create throw, which the caller maps to status 0.
            requestForm = WebRequest.Create(String.Format(serverAddress, serialNumber));
            // Milliseconds, so 30 seconds; expiry surfaces as a Timeout WebException.
            requestForm.Timeout = 30000;
            serverResponse = requestForm.GetResponse();
            return serverResponse;
        }
        public System.Net.HttpStatusCode GetOnlineRegisterResponseStatus() {
            return statusCode;
        }

        public Boolean IsConnectedToInternet() {
            int desc;
            // The reserved argument must be 0; the returned connection flags are ignored.
            bool result = InternetGetConnectedState(out desc, 0);
            return result;
        }

        public bool MetroAppInstaled() {
            bool result = false;
            try {
                using (RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey("evritra-metro-support")) {
                    // A missing default value makes ToString throw, which is handled below and
                    // leaves the result false.
                    if (registryKey != null && StringHelper.Equals(registryKey.GetValue("").ToString(), "URL:evritra-metro-support")) {
                        result = true;
                    }
                }
            } catch (Exception e) {
                ErrorHandler.getInstance().Handle(e);
            }
            return result;
        }

        private String GetWebAddress() {
            try {
                return Util.GetUrl("ProductRegistrationServerAdress");
            } catch (Exception) {
                // An unreadable setting becomes an empty address rather than an exception.
                return "";
            }
        }
    }
}
