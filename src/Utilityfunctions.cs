using System.Diagnostics;
using System.IO;

namespace utils
{
    /// <summary>
    /// Settings and helpers shared by the collector: the dump mode, the output folder and the flag
    /// that asks for the debug log to be copied.
    /// </summary>
    static class Utilityfunctions
    {
        #region Fields

        // Set by Logging.logError; the start copies the debug log into the output folder when true.
        public static bool CopyDebugLogFile = false;

        // Dump modes read by ProcdumpNative.TakeDump; the start sets one from its argument.
        public static bool procdumpmini = false;
        public static bool procdumpFull = false;

        /// <summary>
        /// The output folder. Callers join file names to it by plain concatenation, so it ends with
        /// a separator; for example, a temp path of "C:\Temp\" gives "C:\Temp\AcroMonOutput\".
        /// </summary>
        public static readonly string tempOutputDirPath = Path.GetTempPath() + "AcroMonOutput" + Path.DirectorySeparatorChar;

        #endregion

        #region Methods

        /// <summary>
        /// The running processes for an exe file name, for example "AcroRd32.exe".
        /// </summary>
        public static Process[] getProcessByName(string exename)
        {
            // GetProcessesByName takes the name without its ".exe".
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exename));
        }

        #endregion
    }
}
