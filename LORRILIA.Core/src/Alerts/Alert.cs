namespace LORRILIA.Core.Alerts
{
    public class Alert
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Menu { get; set; }
        public string Category { get; set; }
        public string Module { get; set; }
        public string TargetPipe { get; set; }
        public string ImgToken { get; set; }
        public string RemindMeDate { get; set; }
        public int RemindMeType { get; set; } = Helper.AlertRemindMe.ALWAYS;
        public bool Visible { get; set; }
        public bool Ignored { get; set; }
        public bool IsNewAlert { get; set; }
    }
}
