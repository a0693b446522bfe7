// Stand-in for System.Management (WMI), which does not work under Mono. It holds the types and members
// that LORRILIA calls. Instances come from a repository file, JSON, named by the environment variable
// LORRILIA_WMI_REPOSITORY and read each time a query runs:
//   { "root\\CIMV2": { "Win32_Processor": [ { "DeviceID": "CPU0", "NumberOfCores": 4 } ] }, "root\\WMI": { ... } }
// (namespace, then class, then its instances, each a map of property to value). Namespace, class and property
// names compare case-insensitively. StdRegProv methods hand on to Microsoft.Win32.Registry (see StdRegProv.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public class ManagementException : Exception
    {
        internal ManagementException(string message) : base(message) { }
    }

    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!Values.TryGetValue(propertyName, out value))
                {
                    throw new ManagementException("Not found");
                }
                return value;
            }
            set { Values[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject { }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly Func<List<ManagementObject>> run;
        private List<ManagementObject> objects;

        // As in WMI, the query runs when the collection is first read, not when it is made.
        internal ManagementObjectCollection(Func<List<ManagementObject>> run)
        {
            this.run = run;
        }

        private List<ManagementObject> Objects { get { return objects ?? (objects = run()); } }

        public int Count { get { return Objects.Count; } }

        public IEnumerator GetEnumerator()
        {
            return Objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string scope;
        private readonly string query;

        public ManagementObjectSearcher(string queryString) : this(Repository.DEFAULT_SCOPE, queryString) { }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.scope = scope;
            this.query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(() => Repository.Run(scope, query));
        }
    }

    public class ManagementScope
    {
        internal readonly string Path;

        public ManagementScope(string path)
        {
            Path = path;
        }

        // The namespace is checked when a query runs or a class is bound.
        public void Connect() { }
    }

    public class ManagementPath
    {
        internal readonly string Path;

        public ManagementPath(string path)
        {
            Path = path;
        }
    }

    public class ObjectGetOptions { }

    public class InvokeMethodOptions { }

    public class MethodDataCollection
    {
        internal MethodDataCollection() { }
    }

    public class ManagementClass
    {
        private readonly string scope;
        private readonly string className;

        public ManagementClass(string path) : this(Repository.DEFAULT_SCOPE, path, null) { }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : this(scope.Path, path.Path, options) { }

        public ManagementClass(string scope, string path, ObjectGetOptions options)
        {
            this.scope = scope;
            this.className = path;
        }

        // Binding the class: throws ManagementException when the namespace or class is not in the repository.
        public MethodDataCollection Methods
        {
            get
            {
                Repository.GetInstances(scope, className);
                return new MethodDataCollection();
            }
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(() => Repository.Run(scope, "SELECT * FROM " + className));
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return StdRegProv.Invoke(className, methodName, inParameters);
        }

        // Positional form: args holds the in-parameters in order; out-parameters are written back into it.
        public object InvokeMethod(string methodName, object[] args)
        {
            string[] names = StdRegProv.ParameterNames(methodName);
            ManagementBaseObject inParameters = new ManagementBaseObject();
            for (int i = 0; i < args.Length && i < names.Length; i++)
            {
                inParameters[names[i]] = args[i];
            }
            ManagementBaseObject outParameters = InvokeMethod(methodName, inParameters, null);
            for (int i = 0; i < args.Length && i < names.Length; i++)
            {
                if (outParameters.Values.ContainsKey(names[i]))
                {
                    args[i] = outParameters[names[i]];
                }
            }
            return outParameters["ReturnValue"];
        }
    }

    internal static class Repository
    {
        internal const string DEFAULT_SCOPE = @"root\CIMV2";
        internal const string REPOSITORY_VARIABLE = "LORRILIA_WMI_REPOSITORY";

        internal static JArray GetInstances(string scope, string className)
        {
            string path = Environment.GetEnvironmentVariable(REPOSITORY_VARIABLE);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new ManagementException("Invalid namespace (no WMI repository at " + REPOSITORY_VARIABLE + "=" + path + ")");
            }
            JObject repository;
            using (JsonTextReader reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
            {
                repository = JObject.Load(reader);
            }
            JObject classes = Find(repository, Namespace(scope)) as JObject;
            if (classes == null)
            {
                throw new ManagementException("Invalid namespace");
            }
            JArray instances = Find(classes, className) as JArray;
            if (instances == null)
            {
                throw new ManagementException("Invalid class");
            }
            return instances;
        }

        internal static List<ManagementObject> Run(string scope, string queryText)
        {
            WqlQuery query = WqlQuery.Parse(queryText);
            JArray instances = GetInstances(scope, query.ClassName);
            // With SELECT *, every property the class's instances carry; a property an instance lacks is null.
            string[] selected = query.Properties ?? instances.OfType<JObject>().SelectMany(i => i.Properties().Select(p => p.Name))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            List<ManagementObject> result = new List<ManagementObject>();
            foreach (JObject instance in instances.OfType<JObject>())
            {
                Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (JProperty property in instance.Properties())
                {
                    values[property.Name] = ToValue(property.Value);
                }
                if (!query.Where(values))
                {
                    continue;
                }
                ManagementObject managementObject = new ManagementObject();
                foreach (string name in selected)
                {
                    object value;
                    values.TryGetValue(name, out value);
                    managementObject[name] = value;
                }
                result.Add(managementObject);
            }
            return result;
        }

        // "\\.\root\cimv2", "\\HOST\root\default" and "root/cimv2" name the local namespaces root\CIMV2, root\default.
        private static string Namespace(string scope)
        {
            string name = scope.Replace('/', '\\');
            if (name.StartsWith(@"\\"))
            {
                name = name.Substring(name.IndexOf('\\', 2) + 1);
            }
            return name;
        }

        private static JToken Find(JObject parent, string name)
        {
            JProperty property = parent.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            return property == null ? null : property.Value;
        }

        // Strings, booleans and null as they are; integers as long, decimals as double; an array of strings
        // as string[] (as callers cast, e.g. IPAddress), any other array as object[].
        private static object ToValue(JToken token)
        {
            JArray array = token as JArray;
            if (array == null)
            {
                return ((JValue)token).Value;
            }
            if (array.All(t => t.Type == JTokenType.String))
            {
                return array.Select(t => (string)t).ToArray();
            }
            return array.Select(ToValue).ToArray();
        }
    }
}
