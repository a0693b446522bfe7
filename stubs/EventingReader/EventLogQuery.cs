// Stand-in for System.Diagnostics.Eventing.Reader.PathType and EventLogQuery, which Mono's runtime lacks.
// Linked as source into the modules that read event logs; see EventLogReader.cs for what a query reads.
namespace System.Diagnostics.Eventing.Reader
{
    internal enum PathType
    {
        LogName = 1
    }

    internal class EventLogQuery
    {
        public EventLogQuery(string path, PathType pathType)
            : this(path, pathType, null)
        {
        }

        public EventLogQuery(string path, PathType pathType, string query)
        {
            Path = path;
            Query = query;
        }

        internal string Path { get; }

        internal string Query { get; }
    }
}
