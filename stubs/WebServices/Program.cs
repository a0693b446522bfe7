// Stand-in for the maker's web services that LORRILIA calls, as a local HTTP server on 127.0.0.1 (lorriliaUrls.xml
// points there). Start: mono LORRILIA.WebServices.exe <data file> [port]; the port is the argument, else the
// environment variable LORRILIA_WEBSERVICES_PORT, else 8765. It prints "Listening on <prefix>" once it accepts
// requests, and serves until it is killed. It answers from the data file, read again for each request:
// <webServices>
//   <warranty><machine serial="…" BatteryBarcode="…" BaseSystemWarrantyEndDate="2025-01-31" … /></warranty>
//   <registration><machine serial="…" date="…" /></registration>
//   <predictive><storage><mtmList type="white|black"><mtm>20L5*</mtm></mtmList></storage></predictive>
// </webServices>
// GET /warranty?product=&serial=  (WarrantyServiceURL): 200, <IBaseInfo> with one element per attribute of the machine
//     of that serial number (other than serial), or <IBaseInfo><ErrorMsg>…</ErrorMsg></IBaseInfo> for an unknown one.
// GET /registration?serial=  (ProductRegistrationServerAdress, "{0}" = serial): 200 with the registration date as
//     text, or 404 when the serial number is not registered.
// GET /predictive  (PredictiveCheckURL): 200 with the <predictive> element; 304 when If-Modified-Since is not older
//     than the data file; 404 when the data has no list.
// Any other path: 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace WebServices
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: LORRILIA.WebServices.exe <data file> [port]");
                return 2;
            }
            string dataFile = Path.GetFullPath(args[0]);
            string port = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("LORRILIA_WEBSERVICES_PORT") ?? "8765";
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context.Request, context.Response, dataFile);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerRequest request, HttpListenerResponse response, string dataFile)
        {
            XElement data = XElement.Load(dataFile);
            string serial = request.QueryString["serial"];
            string body = null;
            switch (request.Url.AbsolutePath.TrimEnd('/'))
            {
                case "/warranty":
                    XElement machine = FindMachine(data.Element("warranty"), serial);
                    XElement info = machine == null
                        ? new XElement("IBaseInfo", new XElement("ErrorMsg", "Serial number " + serial + " not found"))
                        : new XElement("IBaseInfo", machine.Attributes().Where(a => a.Name != "serial").Select(a => new XElement(a.Name, a.Value)));
                    body = info.ToString();
                    response.ContentType = "text/xml; charset=utf-8";
                    break;
                case "/registration":
                    XElement registered = FindMachine(data.Element("registration"), serial);
                    body = registered == null ? null : (string)registered.Attribute("date");
                    response.ContentType = "text/plain; charset=utf-8";
                    break;
                case "/predictive":
                    XElement list = data.Element("predictive");
                    string since = request.Headers["If-Modified-Since"];
                    DateTime lastModified = File.GetLastWriteTimeUtc(dataFile);
                    if (list != null && since != null && DateTime.Parse(since, null, System.Globalization.DateTimeStyles.AdjustToUniversal) >= lastModified.AddTicks(-(lastModified.Ticks % TimeSpan.TicksPerSecond)))
                    {
                        response.StatusCode = 304;
                        return;
                    }
                    body = list == null ? null : list.ToString();
                    response.ContentType = "text/xml; charset=utf-8";
                    break;
            }
            if (body == null)
            {
                response.StatusCode = 404;
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static XElement FindMachine(XElement section, string serial)
        {
            return section == null ? null : section.Elements("machine")
                .FirstOrDefault(m => string.Equals((string)m.Attribute("serial"), serial, StringComparison.OrdinalIgnoreCase));
        }
    }
}
