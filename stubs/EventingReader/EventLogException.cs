// Stand-in for System.Diagnostics.Eventing.Reader.EventLogException and EventLogNotFoundException,
// which Mono's runtime lacks; the callers catch them around EventLogReader.
namespace System.Diagnostics.Eventing.Reader
{
    internal class EventLogException : Exception
    {
        public EventLogException(string message)
            : base(message)
        {
        }
    }

    internal class EventLogNotFoundException : EventLogException
    {
        public EventLogNotFoundException(string message)
            : base(message)
        {
        }
    }
}
