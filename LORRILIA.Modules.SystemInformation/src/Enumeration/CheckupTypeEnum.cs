namespace LORRILIA.Modules.SystemInformation.Enumeration
{
}
