/*
 * Declares a single method that supplies debug data as an XmlDocument.
 */
using System.Xml;

namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface IDebugData
    {
        XmlDocument GetDebugXml();
    }
}
