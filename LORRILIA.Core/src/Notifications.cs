namespace LORRILIA.Core
{
    /// <summary>
    /// Tells the front ends that the alert list changed. The program here answers one request
    /// per start and keeps no front end connected, so the change is only written to the log.
    /// </summary>
    public static class Notifications
    {
        public static void BroadcastAlertsChanged()
        {
            Logger.getInstance().info("Alerts changed");
        }
    }
}
