// Stand-in for the COM interop of Windows' Performance Logs and Alerts (pla.dll), which does not exist here.
// It holds the types and members that LORRILIA's DataCollectorBusiness calls. A committed data collector set is
// kept as one XML file, <name>.xml, under LORRILIA_PLA_PATH (default: <CommonApplicationData>/PLA), holding its
// properties, its alert collectors and its status; Query reads the status, start and Stop change it, Delete removes
// the file.
// A name may carry PLA's "service\" namespace, the default one. Querying a set that is not there throws
// COMException 0x80300002 (PLA_E_DCS_NOT_FOUND), as PLA does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace PlaLibrary
{
    public enum DataCollectorType
    {
        plaAlert = 3
    }

    public enum CommitMode
    {
        plaCreateOrModify = 3,
        plaValidateOnly = 4096
    }

    public enum DataCollectorSetStatus
    {
        plaStopped = 0,
        plaRunning = 1
    }

    public interface IDataCollector
    {
        string name { get; set; }
    }

    public interface IAlertDataCollector : IDataCollector
    {
        bool EventLog { get; set; }
        string[] AlertThresholds { get; set; }
        string TriggerDataCollectorSet { get; set; }
        uint SampleInterval { get; set; }
    }

    public interface IDataCollectorSet
    {
        DataCollectorCollection DataCollectors { get; }
        string DisplayName { get; set; }
        string Description { get; set; }
        string SubdirectoryFormatPattern { get; set; }
        string[] Keywords { get; set; }
        string Security { get; set; }
        DataCollectorSetStatus Status { get; }
        void Commit(string name, string server, CommitMode mode);
        void Query(string name, string server);
        void start(bool synchronous);
        void Stop(bool synchronous);
        void Delete();
    }

    internal class AlertDataCollector : IAlertDataCollector
    {
        public string name { get; set; }
        public bool EventLog { get; set; }
        public string[] AlertThresholds { get; set; } = new string[0];
        public string TriggerDataCollectorSet { get; set; }
        public uint SampleInterval { get; set; }
    }

    public class DataCollectorCollection : List<IDataCollector>
    {
        public IDataCollector CreateDataCollector(DataCollectorType type)
        {
            return new AlertDataCollector();
        }
    }

    public class DataCollectorSet : IDataCollectorSet
    {
        private const int PLA_E_DCS_NOT_FOUND = unchecked((int)0x80300002);

        private string file;

        public DataCollectorCollection DataCollectors { get; } = new DataCollectorCollection();
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string SubdirectoryFormatPattern { get; set; }
        public string[] Keywords { get; set; } = new string[0];
        public string Security { get; set; }
        public DataCollectorSetStatus Status { get; private set; }

        public void Commit(string name, string server, CommitMode mode)
        {
            string path = FileOf(name);
            if (mode == CommitMode.plaValidateOnly)
            {
                return;
            }

            file = path;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            Save();
        }

        public void Query(string name, string server)
        {
            string path = FileOf(name);
            if (!File.Exists(path))
            {
                throw new COMException("The data collector set was not found.", PLA_E_DCS_NOT_FOUND);
            }

            file = path;
            Status = (DataCollectorSetStatus)Enum.Parse(typeof(DataCollectorSetStatus), (string)XElement.Load(file).Element("Status"));
        }

        public void start(bool synchronous)
        {
            ChangeStatus(DataCollectorSetStatus.plaRunning);
        }

        public void Stop(bool synchronous)
        {
            ChangeStatus(DataCollectorSetStatus.plaStopped);
        }

        public void Delete()
        {
            File.Delete(Committed());
            file = null;
        }

        private void ChangeStatus(DataCollectorSetStatus status)
        {
            XElement set = XElement.Load(Committed());
            set.SetElementValue("Status", status);
            set.Save(file);
            Status = status;
        }

        private string Committed()
        {
            if (file == null || !File.Exists(file))
            {
                throw new COMException("The data collector set was not found.", PLA_E_DCS_NOT_FOUND);
            }
            return file;
        }

        private void Save()
        {
            new XElement("DataCollectorSet",
                new XElement("DisplayName", DisplayName),
                new XElement("Description", Description),
                new XElement("SubdirectoryFormatPattern", SubdirectoryFormatPattern),
                Keywords.Select(k => new XElement("Keyword", k)),
                new XElement("Security", Security),
                new XElement("Status", Status),
                DataCollectors.OfType<IAlertDataCollector>().Select(a => new XElement("AlertDataCollector",
                    new XElement("Name", a.name),
                    new XElement("EventLog", a.EventLog),
                    a.AlertThresholds.Select(t => new XElement("Alert", t)),
                    new XElement("TriggerDataCollectorSet", a.TriggerDataCollectorSet),
                    new XElement("SampleInterval", a.SampleInterval)))).Save(file);
        }

        private static string FileOf(string name)
        {
            if (name.StartsWith(@"service\", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(8);
            }
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new COMException("The data collector set name is not valid.", unchecked((int)0x80070057));
            }

            string folder = Environment.GetEnvironmentVariable("LORRILIA_PLA_PATH");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PLA");
            }
            return Path.Combine(folder, name + ".xml");
        }
    }

    public class DataCollectorSetClass : DataCollectorSet
    {
    }
}
