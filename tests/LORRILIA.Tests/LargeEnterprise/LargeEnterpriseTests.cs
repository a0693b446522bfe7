using System.IO;
using LORRILIA.Modules.LargeEnterprise;
using LORRILIA.Tests.Start;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.LargeEnterprise
{
    public class LargeEnterpriseTests
    {
        private const string POLICIES = @"SOFTWARE\Policies\Evritra\EvritraSolutionCenter";
        private static readonly string Data = Path.Combine(Install.RepositoryRoot, "tests", "LORRILIA.Tests", "LargeEnterprise");

        [Fact]
        public void GetLargeEnterpriseReadsLogoTitleAndItemsFromThePolicies()
        {
            using (RegistryKey customizations = TestEnvironment.LocalMachineKey(POLICIES + @"\Customizations"))
            using (RegistryKey support = TestEnvironment.LocalMachineKey(POLICIES + @"\Support"))
            {
                customizations.SetValue("ApplicationTitle", "  Contoso Very Long Corporation  ");
                customizations.SetValue("ApplicationLogoNormal", Path.Combine(Data, "logo.svg"));
                customizations.SetValue("ApplicationLogoHighContrastWhite", Path.Combine(Data, "missing.png"));
                support.SetValue("ShowSupport", 1, RegistryValueKind.DWord);
            }
            try
            {
                string output;
                Assert.True(new ModuleInterface().GetMethods()["GetLargeEnterprise"]("{}", out output));

                JObject result = JObject.Parse(output);
                Assert.Equal(new JObject { { "Normal", Path.Combine(Data, "logo.svg") } }, result["customLogo"]);
                Assert.Equal("Contoso Very Long Corp", (string)result["customTitle"]["title"]);
                Assert.True((bool?)result["availableItems"]["Support"]["ShowSupport"]);
                Assert.Null((bool?)result["availableItems"]["Support"]["ShowPremiumSupport"]);
                Assert.Null((bool?)result["availableItems"]["Footer"]["ShowWarranty"]);
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(POLICIES);
            }
        }

        // The policy table is cached once per process (ValidationHelper), so each call runs the start as a process.
        [Fact]
        public void GetCustomActionsListsTheActionsOfCustomXmlOnlyWhenThePolicyAllows()
        {
            Install install = new Install();
            File.Copy(Path.Combine(Data, "CUSTOM.xml"), Path.Combine(install.Root, "CUSTOM.xml"));
            string output, error;
            try
            {
                SetShowCustomActions(1);
                Assert.Equal(0, install.Run("LargeEnterprise GetCustomActions {}", out output, out error));
                JObject actions = (JObject)JObject.Parse(output)["leActions"];
                Assert.Equal(2, actions.Count);
                Assert.Equal("Keyboard", (string)actions["2A77A34D-58DF-4FD5-84A1-F42B8A2D3356"]["label"]);
                Assert.Equal("compmgt.msc", (string)actions["B1B0DF35-7EC7-472F-BA4C-CB563F5E3EA3"]["file"]);

                SetShowCustomActions(0);
                Assert.Equal(1, install.Run("LargeEnterprise GetCustomActions {}", out output, out error));
                Assert.Equal(new JObject { { "Message", "Disabled by administrator" } }, JObject.Parse(output));
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(POLICIES);
            }
        }

        private static void SetShowCustomActions(int value)
        {
            using (RegistryKey customActions = TestEnvironment.LocalMachineKey(POLICIES + @"\CustomActions"))
            {
                customActions.SetValue("ShowCustomActions", value, RegistryValueKind.DWord);
            }
        }
    }
}
