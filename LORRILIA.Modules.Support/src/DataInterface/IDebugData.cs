/*
 * Contract that supplies debug information as one XmlDocument.
 */
using LORRILIA.Modules.Support.Entity;
using System.Xml;

namespace LORRILIA.Modules.Support.DataInterface
{
    interface IDebugData
    {
        XmlDocument GetDebugXml();
    }
}
