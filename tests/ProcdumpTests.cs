using System.Diagnostics;
using System.IO;
using System.Threading;
using utils;
using Xunit;

namespace Tests
{
    // Job 3: the dump mode rule of TakeDump, and a dump that fails.
    public class ProcdumpTests
    {
        /// <summary>
        /// The rows show that mini wins when both flags are set, and that with neither flag no dump
        /// is made.
        /// </summary>
        [Theory]
        [InlineData(false, true, 0x1826UL)]
        [InlineData(true, true, 0x1025UL)]
        [InlineData(false, false, 0UL)]
        public void TakeDump_FlagsFollowTheMode(bool mini, bool full, ulong flags)
        {
            Directory.CreateDirectory(Utilityfunctions.tempOutputDirPath);
            Helpers.WithHost(host =>
            {
                Utilityfunctions.procdumpmini = mini;
                Utilityfunctions.procdumpFull = full;
                // Only log text written after this length is checked, so earlier tests' entries do
                // not count.
                int logged = Helpers.ReadLog().Length;

                ProcdumpNative.TakeDump();

                if (flags != 0)
                {
                    Assert.Equal(flags, Helpers.DumpFlags(Utilityfunctions.tempOutputDirPath, host));
                }
                else
                {
                    Assert.Empty(Directory.GetFiles(Utilityfunctions.tempOutputDirPath, "*_" + host.Id + "_*.dmp"));
                    Assert.Contains("Check Debug mode value", Helpers.ReadLog().Substring(logged));
                }
            });
        }

        [Fact]
        public void TakeDump_LeavesNoFileWhenTheDumpFails()
        {
            Directory.CreateDirectory(Utilityfunctions.tempOutputDirPath);
            // procdumpFull keeps whatever an earlier test left; since mini wins when both are set,
            // the expected flags hold either way.
            Utilityfunctions.procdumpmini = true;
            Helpers.WithHost(host =>
            {
                // A host whose parent never waits for it stays listed after it exits, and its dump fails.
                var start = new ProcessStartInfo("perl", "-e '$|=1; print fork || exec(@ARGV), $/; sleep 60' \"" + host.StartInfo.FileName + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true };
                using (Process parent = Process.Start(start))
                {
                    string exited = parent.StandardOutput.ReadLine();
                    // Waits up to five seconds until the child's state in /proc shows Z.
                    SpinWait.SpinUntil(() => File.ReadAllText("/proc/" + exited + "/stat").Contains(") Z "), 5000);
                    int logged = Helpers.ReadLog().Length;

                    ProcdumpNative.TakeDump();
                    parent.Kill();

                    Assert.Empty(Directory.GetFiles(Utilityfunctions.tempOutputDirPath, "*_" + exited + "_*.dmp"));
                    // The pid follows the message text with no space between them.
                    Assert.Contains("Error on running dump for pid" + exited, Helpers.ReadLog().Substring(logged));
                    // The failure of one dump does not stop the dump of the other running host.
                    Assert.Equal(0x1025UL, Helpers.DumpFlags(Utilityfunctions.tempOutputDirPath, host));
                }
            });
        }
    }
}
