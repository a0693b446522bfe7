/*
 * Plain data holder that pairs a module id and display label with its status text; the
 * parameterless constructor leaves all three null.
 */
namespace LORRILIA.Core.Status
{
    internal class StatusInfo
    {
        public StatusInfo() { }
        public StatusInfo(string id, string label, string status)
        {
            Id = id;
            Label = label;
            Status = status;
        }

        public string Status { get; set; }
        public string Id { get; set; }
        public string Label { get; set; }
    }
}
