/*
 * Data source that lists device manager entries and inherits the machine-family checks of IData.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IDeviceManagerData : IData
    {
        List<DeviceManagerInfo> GetDeviceManager();
    }
}
