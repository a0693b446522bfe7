/*
 * Contract for product registration: the registration date for a serial number, the online
 * register response status, a connectivity check and whether MetroAppInstaled holds.
 */
using LORRILIA.Modules.Support.Entity;
using System.Net;

namespace LORRILIA.Modules.Support.Business
{
    interface IProductRegistrationData : IData
    {
        string GetMachineRegistrationDate(string serialNumber);
        HttpStatusCode GetOnlineRegisterResponseStatus();
        bool IsConnectedToInternet();

        bool MetroAppInstaled();        
    }
}
