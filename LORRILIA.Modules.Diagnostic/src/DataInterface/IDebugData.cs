/*
 * Source of the debug settings as an XmlDocument.
 */
using System.Xml;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IDebugData
    {
        XmlDocument GetDebugXml();
    }
}
