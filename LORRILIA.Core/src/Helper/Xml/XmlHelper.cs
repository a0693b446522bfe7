using System.IO;

namespace LORRILIA.Core.Helper.Xml
{
    /// <summary>
    /// A configuration file of LORRILIA's root folder: &lt;rootNode&gt;&lt;key&gt;value&lt;/key&gt;…&lt;/rootNode&gt;.
    /// </summary>
    public class XmlHelper
    {
        private readonly string filePath;
        private readonly string rootNode;

        public XmlHelper(string filePath, string rootNode)
        {
            this.filePath = Path.Combine(PathHelper.GetLorriliaPath(), filePath);
            this.rootNode = rootNode;
        }

        /// <summary>
        /// The value of a key, or null when the file or the key is absent.
        /// </summary>
        public string GetValue(string key)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            var document = new SafeXmlDocument();
            document.Load(filePath);
            var node = document[rootNode] == null ? null : document[rootNode][key];
            return node == null ? null : node.InnerText;
        }
    }
}
