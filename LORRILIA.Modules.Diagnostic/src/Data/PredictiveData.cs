using System;
using System.Net;
using System.Text;
using System.Xml;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using System.Net.Cache;
using System.IO;

namespace LORRILIA.Modules.Diagnostic.Data
{
    class PredictiveData : IPredictiveData
    {
        private readonly string PREDICTIVE_LOG_PATH = Path.Combine(Util.ProgramDataLDiagPath, "predictive.log");
        private readonly string PREDICTIVE_DATA_LOG_PATH = Path.Combine(Util.ProgramDataLDiagPath, "predictive_data.log");

        public string ReadPredictiveLog()
        {
            string predictiveLog = null;
            
            if (File.Exists(PREDICTIVE_LOG_PATH))
            {
                using (var sr = new StreamReader(PREDICTIVE_LOG_PATH))
                {
                    predictiveLog = sr.ReadToEnd();
                }
            }

            return predictiveLog;
        }

        public string ReadPredictiveDataLog()
        {
            string predictiveDataLog = null;

            if (File.Exists(PREDICTIVE_DATA_LOG_PATH))
            {
                using (var sr = new StreamReader(PREDICTIVE_DATA_LOG_PATH))
                {
                    predictiveDataLog = sr.ReadToEnd();
                }
            }

            return predictiveDataLog;
        }

        public XmlDocument GetRemoteProductList(DateTime? lastCheckDate)
        {
            XmlDocument productListXml = new XmlDocument();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Util.GetUrl("PredictiveCheckURL"));
                request.Timeout = 30000;
                if (lastCheckDate != null)
                {
                    request.IfModifiedSince = (DateTime)lastCheckDate;
                }

                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                // Send the request and get back the response
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                // Now use the status code to see if the request is ok
                if (response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        String resultant = reader.ReadToEnd();
                        productListXml.LoadXml(resultant);
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    HttpRequestException httpException = new HttpRequestException((int)((HttpWebResponse)ex.Response).StatusCode, ex);
                    throw httpException;
                }
                else
                {
                    throw;
                }
            }
            return productListXml;
        }
    }
}
