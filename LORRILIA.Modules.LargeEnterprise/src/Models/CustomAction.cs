using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LORRILIA.Modules.LargeEnterprise.Models
{
    public class CustomAction
    {
        #region Fields

        private const string prefixMappedFile = "file:///";
        private const string prefixRemoteFile = "file://";
        private const string prefixUrlNormal = "http://";
        private const string prefixUrlSafe = "https://";

        private string _command;
        private ActionType _type;
        private bool isMapped;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the ID of this CustomAction
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the label of this CustomAction
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// Gets the icon name of this CustomAction
        /// </summary>
        public string Icon { get; private set; }

        /// <summary>
        /// The command that will be executed
        /// </summary>
        public string Command
        {
            get
            {
                var value = _command;

                switch (_type)
                {
                    case ActionType.file:
                    case ActionType.folder:
                        {
                            var prefix = (isMapped ? prefixMappedFile : prefixRemoteFile);

                            if (!value.StartsWith(prefix))
                            {
                                value = prefix + value;
                            }
                        }
                        break;

                    case ActionType.url:
                        {
                            if (!value.StartsWith(prefixUrlNormal) && !value.StartsWith(prefixUrlSafe))
                            {
                                value = prefixUrlNormal + value;
                            }
                        }
                        break;

                    default:
                        // no transformation here
                        break;
                }

                return value;
            }
            private set
            {
                _command = value;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="CustomAction"/> class.
        /// </summary>
        /// <param name="label">text to be shown</param>
        /// <param name="icon">a custom icon to be displayed</param>
        /// <param name="command">the command to be executed</param>
        /// <param name="type">command Type: file, folder or url</param>
        [JsonConstructor]
        public CustomAction(string label, string icon, string command, string type)
        {
            Id = Guid.NewGuid().ToString("N");
            Label = label.Trim();
            Icon = icon;
            _command = command.Trim();
            _type = (ActionType)Enum.Parse(typeof(ActionType), type);

            if (_type == ActionType.file || _type == ActionType.folder)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(command);
                isMapped = DriveInfo.GetDrives().Any(drive => drive.Name == dirInfo.Root.Name);
            }
        }

        /// <summary>
        /// Creates a XML element for this custom action
        /// </summary>
        public XElement ToXml()
        {
            return new XElement("action",
                new XAttribute("id", Id),
                new XAttribute("label", Label),
                new XAttribute("icon", Icon),
                new XAttribute("command", Command));
        }

        /// <summary>
        /// Creates a JSON object for this custom action
        /// </summary>
        public JObject ToJson()
        {
            JObject jsonItem = new JObject();
            jsonItem.Add("id", Id);
            jsonItem.Add("label", Label);
            jsonItem.Add("icon", Icon);
            jsonItem.Add("command", Command);
            return jsonItem;
        }

        #endregion Constructors
    }
}
