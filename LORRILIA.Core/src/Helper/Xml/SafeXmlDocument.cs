using System;
using System.IO;
using System.Xml;

namespace LORRILIA.Core.Helper.Xml
{

    /// <summary>
    /// A subclass of XmlDocument that prevents XXE attacks
    /// </summary>
    public class SafeXmlDocument : XmlDocument
    {
        /// <summary>
        /// The document is loaded with a filepath
        /// </summary>
        /// <param name="filePath">The path of file</param>
        public override void Load(String filePath)
        {
            // Safe way to load the xmlDocument to prevent XXE attacks
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Ignore,
                MaxCharactersFromEntities = 0,
                XmlResolver = null
            };

            // The whole file is read into memory first, so a missing or unreadable file throws
            // here before any parsing starts.
            var xmlText = File.ReadAllText(filePath);

            using (var input = new StringReader(xmlText))
            using (XmlReader reader = XmlReader.Create(input, settings))
            {
                // This calls the XmlReader overload, so the settings above apply and this override
                // is not re-entered.
                Load(reader);
            }
        }
    }

}
