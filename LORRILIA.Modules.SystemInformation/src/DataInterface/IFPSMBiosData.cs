namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IFPSMBiosData
    {
        string GetFPSMBiosInfo();
    }
}
