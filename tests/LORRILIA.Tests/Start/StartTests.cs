using System.IO;
using Xunit;

namespace LORRILIA.Tests.Start
{
    public class StartTests
    {
        [Fact]
        public void StartRefusesToRunWhenAListedFileOrFolderIsMissing()
        {
            Install install = new Install();
            string output, error;

            Assert.Equal(2, install.Run("NoSuchModule GetInformation", out output, out error));
            Assert.Equal("Unknown module: NoSuchModule", error.Trim());

            File.Delete(Path.Combine(install.Root, "App", "LORRILIA.Modules.Snapshot.dll"));

            Assert.Equal(3, install.Run("LargeEnterprise GetLargeEnterprise {}", out output, out error));
            Assert.Equal("", output);
            Assert.Equal("The installation of LORRILIA could not be verified.", error.Trim());

            // The install root's folders are listed too: the status words (resources/).
            install = new Install();
            Directory.Delete(Path.Combine(install.Root, "resources"), true);
            Assert.Equal(3, install.Run("LargeEnterprise GetLargeEnterprise {}", out output, out error));
        }
    }
}
