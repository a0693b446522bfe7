using System.Xml;

namespace LORRILIA.Modules.Security.DataInterface
{
    /// <summary>
    /// Exposes the debug XML as an already parsed document.
    /// </summary>
    internal interface IDebugData
    {
        /// <summary>
        /// retrieve the debug XML reference for this class
        /// </summary>
        XmlDocument GetDebugXml();
    }
}
