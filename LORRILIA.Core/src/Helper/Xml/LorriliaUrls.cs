namespace LORRILIA.Core.Helper.Xml
{
    /// <summary>
    /// This class represents the xml of the urls configuration file. 
    /// </summary>
    public class LorriliaUrls : XmlHelper
    {
        private const string ROOT_NODE = "config";
        private const string FILE_PATH = "lorriliaUrls.xml";

        // Keys
        public const string LORRILIA_UPDATE_URL = "LORRILIAUpdateURL";

        /// <summary>
        /// Passes the fixed file path and root element name to the base helper.
        /// </summary>
        public LorriliaUrls() : base(FILE_PATH, ROOT_NODE)
        {
        }
    }

}
