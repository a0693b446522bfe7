/*
 * Pairs an event name with its variables, stored as a jagged array of string arrays.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    public class ClickDataInfo
    {
        public string EventName { get; set; }
        public string[][] Variables {get;set;} 
    }
}
