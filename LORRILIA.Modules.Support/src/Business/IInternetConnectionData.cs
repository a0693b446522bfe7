/*
 * Contract for network data: the connection list, a connectivity check and an access connection
 * path.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Support.Entity;

namespace LORRILIA.Modules.Support.Business
{
    interface IInternetConnectionData : IData 
    {
        List<InternetConnection> GetInternetConnections();
        bool IsConnectedToInternet();
        string GetAccessConnectionPath();
    }
}
