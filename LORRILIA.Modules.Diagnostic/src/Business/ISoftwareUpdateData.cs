/*
 * Data source for software update checks. It gives Windows Update information, the date of the
 * last Windows update and TVSU details, which are read into an existing SoftwareUpdatesInfo passed
 * in and returned.
 */
using System;

using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface ISoftwareUpdateData : IData
    {
        SoftwareUpdatesInfo GetWindowsUpdateInformation();

        SoftwareUpdatesInfo GetTVSUInformation(SoftwareUpdatesInfo softwareUpdateInfo);

        DateTime GetWindowsLastUpdate();
    }
}
