using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.WebBrowsers
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> webBrowsers, bool isBaseValue = false)
        {
            webBrowsers.Load("WebBrowser", WebBrowser.GetWebBrowsers(), row => row["Key"], isBaseValue);
        }
    }
}
