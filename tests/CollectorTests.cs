/*
 * Each test runs the built collector as its own mono process and checks what it leaves in the
 * output folder it prints: the copied debug log when no mode is given, a dump of a running host
 * process, and the exported HKCU Adobe branch.
 */
using Microsoft.Win32;
using System.IO;
using utils;
using Xunit;

namespace Tests
{
    // Job 1 and the dump and export jobs, from the start as a user runs it.
    public class CollectorTests
    {
        [Fact]
        public void WithoutMode_CopiesTheDebugLogWithItsError()
        {
            string output = Helpers.RunCollector("");

            // With an empty mode neither dump flag is set, so the logged error sets the copy flag
            // and the start copies the log into the output folder.
            Assert.Contains("Check Debug mode value", File.ReadAllText(output + "AcroMonDebugOutput.log"));
        }

        [Fact]
        public void Mini_DumpsTheHostsProcess()
        {
            // The mini flags here match those ProcdumpTests expects when TakeDump runs with
            // procdumpmini set.
            Helpers.WithHost(host => Assert.Equal(0x1025UL, Helpers.DumpFlags(Helpers.RunCollector("mini"), host)));
        }

        [Fact]
        public void Mini_ExportsTheHostsRegistryBranch()
        {
            const string key = @"Software\Adobe\collectortests";
            try
            {
                RegistryUtil.CreateRegistryKey(RegistryUtil.WinRegistry.HKEY_CURRENT_USER, key, "Name", "text", RegistryValueKind.String);
                RegistryUtil.CreateRegistryKey(RegistryUtil.WinRegistry.HKEY_CURRENT_USER, key, "Count", 10, RegistryValueKind.DWord);
                // Mono's registry saves values lazily; flushing lets the collector's reg.exe see them.
                Registry.CurrentUser.OpenSubKey(key).Flush();

                // The export lands in a Registries subfolder of the output folder.
                string export = File.ReadAllText(Helpers.RunCollector("mini") + "Registries/HKCU_Adobe.reg");

                Assert.StartsWith("Windows Registry Editor Version 5.00", export);
                Assert.Contains("[HKEY_CURRENT_USER\\Software\\Adobe\\collectortests]", export);
                Assert.Contains("\"Name\"=\"text\"", export);
                // The DWord 10 comes out as eight lowercase hex digits.
                Assert.Contains("\"Count\"=dword:0000000a", export);
            }
            finally
            {
                // Passing false lets cleanup run even when the key was never made.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }
}
