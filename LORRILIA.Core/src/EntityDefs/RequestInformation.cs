/*
 * Holds the details of one incoming request, such as target controller and method, arguments,
 * language, mode, session and timeout, and stamps its creation time.
 */
using System;

namespace LORRILIA.Core.EntityDefs
{
    public class RequestInformation
    {
        public RequestInformation()
        {
            // Local clock time taken at construction; the private setter stops outside code from
            // changing it.
            this.StartTime = DateTime.Now;
        }
        public string LorriliaRequestVersion { get; set; }
        public int RequestTimeout { get; set; }
        public string ControllerName { get; set; }
        public string MethodName { get; set; }
        public string[] Args { get; set; }
        public string Language { get; set; }
        public string Mode { get; set; }
        public string UserSession { get; set; }        
        public DateTime StartTime { get; private set; }
    }
}
