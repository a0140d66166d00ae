using System;
using System.IO;

namespace utils
{
    /// <summary>
    /// The start: collects dumps of the host's processes and its registry branches into the output
    /// folder, with the debug log when an error was logged.
    /// </summary>
    class Program
    {
        // Usage: Collector.exe mini|full
        static void Main(string[] args)
        {
            Logging.LoggerInitialize();

            // Any other mode sets neither flag, and TakeDump logs that.
            string mode = args.Length > 0 ? args[0] : "";
            Utilityfunctions.procdumpmini = mode == "mini";
            Utilityfunctions.procdumpFull = mode == "full";

            Directory.CreateDirectory(Utilityfunctions.tempOutputDirPath);
            ProcdumpNative.TakeDump();
            RegistryUtil.ExportRegistry(@"HKEY_CURRENT_USER\Software\Adobe", "HKCU_Adobe.reg");
            RegistryUtil.ExportRegistry(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe", "HKLM_Adobe.reg");

            Logging.shutDown();
            if (Utilityfunctions.CopyDebugLogFile)
            {
                File.Copy(Logging.logFilePath, Utilityfunctions.tempOutputDirPath + Path.GetFileName(Logging.logFilePath), true);
            }
            Console.WriteLine(Utilityfunctions.tempOutputDirPath);
        }
    }
}
