using System.IO;
using System.Xml;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Data
{
    internal class DebugData : IDebugData
    {
        public XmlDocument GetDebugXml()
        {
            string debugPath = Path.Combine(Util.LORRILIARootPath, "debug.xml");

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            if (File.Exists(debugPath))
            {
                xmlDoc.Load( debugPath );
                return xmlDoc;
            }

            return null;
        }
    }
}
