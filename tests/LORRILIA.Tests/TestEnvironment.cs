using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORRILIA.Tests
{
    /// <summary>
    /// Gives the test run a registry of its own (Mono keeps HKEY_LOCAL_MACHINE under MONO_REGISTRY_PATH).
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "lorrilia-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        public static RegistryKey LocalMachineKey(string path)
        {
            return Registry.LocalMachine.CreateSubKey(path);
        }

        public static void DeleteLocalMachineKey(string path)
        {
            Registry.LocalMachine.DeleteSubKeyTree(path, false);
        }

        /// <summary>
        /// Puts a file of the shared program data back as a test found it: its former text, or no file when it had none.
        /// </summary>
        public static void RestoreFile(string path, string formerText)
        {
            if (formerText == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllText(path, formerText);
            }
        }
    }
}
