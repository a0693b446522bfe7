/*
 * Data source for product registration: the registration date for a serial number, the HTTP status
 * of the online register call, connectivity and whether the app is installed.
 */
using System.Net;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IProductRegistrationData : IData
    {
        string GetMachineRegistrationDate(string serialNumber);
        HttpStatusCode GetOnlineRegisterResponseStatus();
        bool IsConnectedToInternet();
        bool MetroAppInstaled();
    }
}
