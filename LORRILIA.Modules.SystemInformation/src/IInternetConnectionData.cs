using System.Collections.Generic;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation
{
    internal interface IInternetConnectionData : IData
    {
        List<InternetConnection> GetInternetConnections();
        bool IsConnectedToInternet();
        string GetAccessConnectionPath();
    }
}
