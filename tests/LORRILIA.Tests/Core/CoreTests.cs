using System;
using System.Collections.Generic;
using System.IO;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.LargeEnterprise;
using LORRILIA.Core.Validation;
using LORRILIA.Core.Windows.Registry;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.Core
{
    public class CoreTests
    {
        private const string POLICIES = @"SOFTWARE\Policies\Evritra\EvritraSolutionCenter";

        [Fact]
        public void PolicyTableReadsEnabledDisabledAndUndefinedValues()
        {
            using (RegistryKey support = TestEnvironment.LocalMachineKey(POLICIES + @"\Support"))
            using (RegistryKey systemMonitor = TestEnvironment.LocalMachineKey(POLICIES + @"\SystemMonitor"))
            {
                support.SetValue("ShowSupport", 1, RegistryValueKind.DWord);
                support.SetValue("ShowSubmitServiceRequest", 0, RegistryValueKind.DWord);
                systemMonitor.SetValue("ShowSystemMonitor", 0, RegistryValueKind.DWord);
            }
            try
            {
                JObject policies = Hierarchy.GetConfigurations();

                Assert.True((bool?)policies["Support"]["ShowSupport"]);
                Assert.False((bool?)policies["Support"]["ShowSubmitServiceRequest"]);
                Assert.Null((bool?)policies["Support"]["ShowCheckRepairStatus"]);
                // A disabled parent disables its children; an undefined feature that allows no undefined state is off.
                Assert.False((bool?)policies["SystemMonitor"]["ShowSystemMonitorAlerts"]);
                Assert.False((bool?)policies["CustomActions"]["ShowCustomActions"]);
                Assert.True(ValidationHelper.UserHasAccess("NoSuchModule", "NoSuchPolicy", new[] { PolicyState.Enabled, PolicyState.Undefined }));
                Assert.False(ValidationHelper.UserHasAccess("NoSuchModule", "NoSuchPolicy", new[] { PolicyState.Enabled }));
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(POLICIES);
            }
        }

        [Fact]
        public void AlertFileIsWrittenAndReadBack()
        {
            string alertsFile = Path.Combine(Util.ProgramDataLORRILIAPath, "alerts.xml");
            string former = File.Exists(alertsFile) ? File.ReadAllText(alertsFile) : null;
            try
            {
                AlertFileWriter.CreateAlertFile(new List<Alert>
                {
                    new Alert { Id = "HDFreeSpace", Type = "Critical", Title = "t1", Description = "d1", Menu = "checkup", Category = "HardDrive", Module = "checkup", ImgToken = "hd", RemindMeType = -1, Visible = true, TargetPipe = "pipe1" },
                    new Alert { Id = "Memory", Type = "NonCritical", Title = "t2", Description = "d2", Menu = "system", Category = "Memory", ImgToken = "mem", RemindMeType = 2, Ignored = true }
                });

                List<Alert> alerts = AlertFileWriter.GetAlertList();

                Assert.Equal(2, alerts.Count);
                Assert.Equal(new[] { "HDFreeSpace", "Memory" }, alerts.ConvertAll(alert => alert.Id));
                Assert.True(alerts[0].Visible);
                Assert.Equal("pipe1", alerts[0].TargetPipe);
                Assert.True(alerts[1].Ignored);
                Assert.Equal(2, alerts[1].RemindMeType);
            }
            finally
            {
                TestEnvironment.RestoreFile(alertsFile, former);
            }
        }

        [Fact]
        public void RegistryKeyThrowsOnAnAbsentValueAndCallersFallBack()
        {
            TestEnvironment.DeleteLocalMachineKey(POLICIES);
            Assert.ThrowsAny<Exception>(() => GenericKey<LORRILIA.Core.LargeEnterprise.Registry.Key>.LocalMachine.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationTitle);
            Assert.Equal(string.Empty, RegistryHelper.GetApplicationTitle());

            using (RegistryKey customizations = TestEnvironment.LocalMachineKey(POLICIES + @"\Customizations"))
            {
                customizations.SetValue("ApplicationTitle", "Contoso Health");
            }
            try
            {
                Assert.Equal("Contoso Health", RegistryHelper.GetApplicationTitle());
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(POLICIES);
            }
        }
    }
}
