using System;
using System.IO;
using System.Text;
using LORRILIA.Core;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Snapshot
{
    /// <summary>
    /// The snapshot's baselines: baseline.json files of SnapshotInfo (older form: SnapshotMonitorBusiness and SnapshotData
    /// of Checkup and SystemInformation). The user's baseline lies under the current user's LORRILIA app-data folder; the administrator's,
    /// for the whole machine, under ProgramData's LORRILIA folder. A baseline is made by reading every category.
    /// The screen compares against the user's baseline; a user without one starts from the administrator's, when
    /// there is one (as the older form took over the baseline of its former ProgramData location).
    /// </summary>
    internal class BaselineManager
    {
        private const string SNAPSHOT_FOLDER = "Snapshot";
        private const string BASELINE_FILE = "baseline.json";

        // The user's baseline as last read in this process (the older form kept it in its cache).
        private static string cachedFile;
        private static string cachedBaseline;

        public void AssertBaselineUserExists()
        {
            string userBaseline = UserBaselineFile();
            if (!File.Exists(userBaseline))
            {
                string adminBaseline = AdminBaselineFile();
                Write(userBaseline, File.Exists(adminBaseline) ? File.ReadAllText(adminBaseline, Encoding.UTF8) : ReadMachine());
            }
        }

        public void AssertBaselineAdminExists()
        {
            if (!File.Exists(AdminBaselineFile()))
            {
                UpdateBaselineAdmin();
            }
        }

        public void UpdateBaselineUser()
        {
            Write(UserBaselineFile(), ReadMachine());
        }

        public void UpdateBaselineAdmin()
        {
            Write(AdminBaselineFile(), ReadMachine());
        }

        public SnapshotInfo GetFromBaseline()
        {
            return GetFromBaseline(false);
        }

        /// <param name="resetCache">read the baseline file again, not this process's copy of it</param>
        public SnapshotInfo GetFromBaseline(bool resetCache)
        {
            AssertBaselineUserExists();
            string userBaseline = UserBaselineFile();
            if (resetCache || cachedFile != userBaseline)
            {
                cachedBaseline = File.ReadAllText(userBaseline, Encoding.UTF8);
                cachedFile = userBaseline;
            }
            return JsonHelper.FromJson<SnapshotInfo>(cachedBaseline);
        }

        private static string UserBaselineFile()
        {
            if (string.IsNullOrEmpty(PathHelper.GetCurrentUserAppDataPath()))
            {
                throw new InvalidOperationException("The current user's application data folder is unknown");
            }
            return Path.Combine(PathHelper.GetCurrentUserAppDataLorriliaPath(), SNAPSHOT_FOLDER, BASELINE_FILE);
        }

        private static string AdminBaselineFile()
        {
            return Path.Combine(PathHelper.GetProgramDataLorriliaPath(), SNAPSHOT_FOLDER, BASELINE_FILE);
        }

        private static void Write(string file, string json)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json, Encoding.UTF8);
            cachedFile = null;
        }

        // Every category with its base values; a category that cannot be read stays empty.
        private static string ReadMachine()
        {
            SnapshotInfo info = new SnapshotInfo { DateOfCreation = Util.GetFormattedDate(DateTime.Now) };
            Read(() => new StorageDevices.Loader().LoadInformation(info.HardDrives, true));
            Read(() => new InstalledPrograms.Loader().LoadInformation(info.Programs, true));
            Read(() => new VideoCards.Loader().LoadInformation(info.VideoCards, true));
            Read(() => new Processors.Loader().LoadInformation(info.Processors, true));
            Read(() => new MemoryDevices.Loader().LoadInformation(info.Memory, true));
            Read(() => new Motherboards.Loader().LoadInformation(info.Motherboard, true));
            Read(() => new NetworkDevices.Loader(null).LoadInformation(info.Network, true));
            Read(() => new SoundCards.Loader().LoadInformation(info.SoundCards, true));
            Read(() => new StartupPrograms.Loader().LoadInformation(info.StartupPrograms, true));
            Read(() => new DisplayDevices.Loader().LoadInformation(info.DisplayDevices, true));
            Read(() => new Keyboards.Loader().LoadInformation(info.Keyboards, true));
            Read(() => new Printers.Loader().LoadInformation(info.Printers, true));
            Read(() => new Mouse.Loader().LoadInformation(info.MouseDevices, true));
            Read(() => new WebBrowsers.Loader().LoadInformation(info.WebBrowsers, true));
            Read(() => new CdRomDrives.Loader().LoadInformation(info.CdRomDrives, true));
            Read(() => new OperatingSystem.Loader().LoadInformation(info.OperatingSystems, true));
            return JsonHelper.ToJson(info);
        }

        private static void Read(Action readCategory)
        {
            try
            {
                readCategory();
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }
        }
    }
}
