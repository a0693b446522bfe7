/*
 * Id, label and status string triple. The parameterless constructor leaves all three null, while
 * the three-argument one sets them in a single step.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class StatusInfo
    {
        #region Constructors
        public StatusInfo() { }
        public StatusInfo(string id, string label, string status)
        {
            Id = id;
            Label = label;
            Status = status;
        }
        #endregion
        #region Properties
        public string Status { get; set; }
        public string Id { get; set; }
        public string Label { get; set; }
        #endregion
    }
}
