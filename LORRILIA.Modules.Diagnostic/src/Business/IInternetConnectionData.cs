/*
 * Data source for network checks: it returns the list of connections, reports whether the Internet
 * is reachable and gives a path string for access connection.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IInternetConnectionData : IData
    {
        List<InternetConnection> GetInternetConnections();
        bool IsConnectedToInternet();
        string GetAccessConnectionPath();
    }
}
