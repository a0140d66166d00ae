using System;
using System.Diagnostics;
using System.IO;
using utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Helpers
    {
        // The tests' own temp folder.
        static readonly string folder = Path.Combine(Path.GetTempPath(), "CollectorTests") + Path.DirectorySeparatorChar;

        static Helpers()
        {
            Directory.CreateDirectory(folder);
            Logging.LoggerInitialize();
        }

        // This process's debug log so far.
        public static string ReadLog()
        {
            Logging.flush();
            using (var file = new FileStream(Logging.logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new StreamReader(file).ReadToEnd();
            }
        }

        // Runs "mono Collector.exe <mode>" as a user does, with a temp folder of its own, and
        // returns the output folder it prints.
        public static string RunCollector(string mode)
        {
            string temp = folder + "run" + Path.DirectorySeparatorChar;
            if (Directory.Exists(temp))
            {
                Directory.Delete(temp, true);
            }
            Directory.CreateDirectory(temp);
            var start = new ProcessStartInfo("mono", "Collector.exe " + mode)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            start.EnvironmentVariables["TMPDIR"] = temp;
            using (Process collector = Process.Start(start))
            {
                string[] lines = collector.StandardOutput.ReadToEnd().Trim().Split('\n');
                collector.WaitForExit();
                Assert.Equal(0, collector.ExitCode);
                Assert.True(Directory.Exists(lines[lines.Length - 1]));
                return lines[lines.Length - 1];
            }
        }

        // Runs the test while a process under the host's exe name, a copy of /bin/sleep, is running.
        public static void WithHost(Action<Process> test)
        {
            string exe = folder + Path.GetFileNameWithoutExtension(AcrobatVersionInfo.exename);
            if (!File.Exists(exe))
            {
                File.Copy("/bin/sleep", exe);
            }
            using (Process host = Process.Start(exe, "60"))
            {
                try
                {
                    test(host);
                }
                finally
                {
                    host.Kill();
                }
            }
        }

        // Flags of the header of the dump of this process in the output folder.
        public static ulong DumpFlags(string output, Process host)
        {
            string[] dumps = Directory.GetFiles(output, AcrobatVersionInfo.exename + "_" + host.Id + "_*.dmp");
            Assert.Single(dumps);
            Assert.Matches(@"_\d{6}_\d{4}\.dmp$", dumps[0]);
            return BitConverter.ToUInt64(File.ReadAllBytes(dumps[0]), 24);
        }
    }
}
