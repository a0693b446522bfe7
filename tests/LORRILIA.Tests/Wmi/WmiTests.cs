using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LORRILIA.Core.Windows;
using Xunit;

namespace LORRILIA.Tests.Wmi
{
    /// <summary>
    /// Core's WMI helper over the WMI stand-in (stubs/Wmi), with a repository of three processors.
    /// </summary>
    public class WmiTests
    {
        private const string REPOSITORY = @"{
  ""root\\CIMV2"": {
    ""Win32_Processor"": [
      { ""DeviceID"": ""CPU0"", ""Name"": ""Intel(R) Core(TM) i5-8350U"", ""Manufacturer"": ""GenuineIntel"", ""NumberOfCores"": 4 },
      { ""DeviceID"": ""CPU1"", ""Name"": ""Intel(R) Xeon(R) W-2145"", ""Manufacturer"": ""GenuineIntel"", ""NumberOfCores"": 8 },
      { ""DeviceID"": ""CPU2"", ""Name"": ""AMD Ryzen 7 PRO 4750U"", ""Manufacturer"": ""AuthenticAMD"", ""NumberOfCores"": 8 }
    ]
  }
}";

        public WmiTests()
        {
            string path = Path.Combine(TestEnvironment.Root, "wmi-repository.json");
            File.WriteAllText(path, REPOSITORY);
            Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", path);
        }

        [Fact]
        public void QueryReturnsTheAskedPropertiesOfEveryInstance()
        {
            List<Dictionary<string, object>> rows = new WMI("Win32_Processor").Query(new[] { "DeviceID", "Name" });

            Assert.Equal(3, rows.Count);
            Assert.All(rows, row => Assert.Equal(new[] { "DeviceID", "Name" }, row.Keys.ToArray()));
            Assert.Equal("CPU2", rows[2]["DeviceID"]);
            Assert.Equal("AMD Ryzen 7 PRO 4750U", rows[2]["Name"]);
        }

        [Fact]
        public void WhereFiltersWithAndOrAndLike()
        {
            List<Dictionary<string, object>> rows = new WMI("Win32_Processor").Query(new[] { "DeviceID" },
                "Manufacturer = 'genuineintel' AND NumberOfCores > 4 OR Name LIKE '%Ryzen_7%'");

            Assert.Equal(new object[] { "CPU1", "CPU2" }, rows.Select(row => row["DeviceID"]).ToArray());
        }

        [Fact]
        public void UnknownClassReturnsAnEmptyList()
        {
            Assert.Empty(new WMI("Win32_NoSuchClass").Query(new[] { "DeviceID" }));
        }
    }
}
