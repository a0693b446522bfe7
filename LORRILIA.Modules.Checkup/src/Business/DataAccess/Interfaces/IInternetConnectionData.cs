/*
 * Declares reads of internet connection entries, a connected-or-not check and an access connection
 * path string, on top of the checks inherited from IData.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Checkup.Entity;

namespace LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces
{
    interface IInternetConnectionData : LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces.IData
    {
        List<InternetConnection> GetInternetConnections();

        bool IsConnectedToInternet();

        string GetAccessConnectionPath();
    }
}
