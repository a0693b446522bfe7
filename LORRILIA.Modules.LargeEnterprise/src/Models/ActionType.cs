/*
 * Command kinds a custom action can hold: file, folder, url.
 */
namespace LORRILIA.Modules.LargeEnterprise.Models
{
    public enum ActionType
    {
        file,
        folder,
        url
    }
}
