using System.Xml;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IDebugData
    {
        XmlDocument GetDebugXml();
    }
}
