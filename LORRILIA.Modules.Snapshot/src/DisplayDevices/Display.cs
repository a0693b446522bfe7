using System.Collections.Generic;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Core.SystemInfo.Display;
using LORRILIA.Modules.Snapshot.Driver;

namespace LORRILIA.Modules.Snapshot.DisplayDevices
{
    internal class Display
    {

        public static List<Dictionary<string, string>> GetDisplays()
        {
            return ToDictionary(Win32DisplayInformation.LoadDisplays());
        }

        private static List<Dictionary<string, string>> ToDictionary(Dictionary<string, DisplayInformation> objDictionary)
        {
            var list = new List<Dictionary<string, string>>();
            foreach (KeyValuePair<string, DisplayInformation> entry in objDictionary)
            {
                DisplayInformation objdisplay = entry.Value;

                var dictionary = new Dictionary<string, string>();
                foreach (var i in objdisplay.GetType().GetProperties())
                {
                    var val = i.GetValue(objdisplay, null);
                    dictionary.Add(i.Name, val != null? val.ToString(): "");
                }
                dictionary.Add("ID", objdisplay.Id);

                dictionary.Add("DIV", "DIV");
                list.Add(dictionary); 
            }
            return list;
        
        }

    }
}
