using System;

using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation
{
    internal interface ISoftwareUpdateData : IData
    {
        SoftwareUpdatesInfo GetWindowsUpdateInformation();

        SoftwareUpdatesInfo GetTVSUInformation(SoftwareUpdatesInfo softwareUpdateInfo);

        DateTime GetWindowsLastUpdate();
    }
}
