using System.Net;

namespace LORRILIA.Modules.SystemInformation
{
    internal interface IProductRegistrationData : IData
    {
        string GetMachineRegistrationDate(string serialNumber);
        HttpStatusCode GetOnlineRegisterResponseStatus();
        bool IsConnectedToInternet();
        bool MetroAppInstaled();
    }
}
