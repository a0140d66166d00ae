/*
 * Writes Windows memory dumps through DbgHelp's MiniDumpWriteDump for each process returned for
 * the executable named by AcrobatVersionInfo.exename. TakeDump picks a small or full dump type
 * from two shared flags and builds one timestamped path per process. It then hands each to
 * takeMiniDumpNative, which opens the file, calls the native function and removes the file if the
 * call fails. Errors are logged per process, so one failed dump does not stop the rest.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace utils
{
    class ProcdumpNative
    {
        #region Internal DLL winapi calls

        /// <summary>
        /// Bit flags combined with |; for example the mini set below is 0x1 | 0x4 | 0x20 | 0x1000 =
        /// 0x1025, and the full set is 0x1826.
        /// </summary>
        internal enum MINIDUMP_TYPE
        {
            Normal = 0x00000000,
            WithDataSegs = 0x00000001, //safe
            WithFullMemory = 0x00000002, //safe
            WithHandleData = 0x00000004,//unsafe
            FilterMemory = 0x00000008,//unsafe
            ScanMemory = 0x00000010,//unsafe
            WithUnloadedModules = 0x00000020,
            WithIndirectlyReferencedMemory = 0x00000040,//med
            FilterModulePaths = 0x00000080,
            WithProcessThreadData = 0x00000100,
            WithPrivateReadWriteMemory = 0x00000200,
            WithoutOptionalData = 0x00000400,
            WithFullMemoryInfo = 0x00000800,
            WithThreadInfo = 0x00001000,//safe
            WithCodeSegs = 0x00002000,//safe
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the native failure code; the three
        /// trailing pointers are passed as zero, so no exception record, user streams or callback
        /// are used.
        /// </summary>
        [DllImport("DbgHelp.dll", EntryPoint = "MiniDumpWriteDump", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, IntPtr hFile, MINIDUMP_TYPE dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        #endregion

        #region Method declaration

        public static void TakeDump()
        {

            MINIDUMP_TYPE dumpType;
            // The mini flag is checked first, so it wins when both flags are set; with neither, no
            // process is looked up.
            if (Utilityfunctions.procdumpmini)
            {
                dumpType = MINIDUMP_TYPE.WithDataSegs |
                             MINIDUMP_TYPE.WithHandleData |
                        MINIDUMP_TYPE.WithUnloadedModules |
                        MINIDUMP_TYPE.WithThreadInfo;
            }
            else if (Utilityfunctions.procdumpFull)
            {
                dumpType = MINIDUMP_TYPE.WithFullMemory |
                             MINIDUMP_TYPE.WithHandleData |
                        MINIDUMP_TYPE.WithUnloadedModules |
                        MINIDUMP_TYPE.WithFullMemoryInfo |
                        MINIDUMP_TYPE.WithThreadInfo;
            }
            else
            {
                Logging.logError("Check Debug mode value");
                return;
            }
          
           var dumpprocess = Utilityfunctions.getProcessByName(AcrobatVersionInfo.exename);
            foreach (Process curentproc in dumpprocess)
            {
                try
                {
                    // The name is timestamped only to the minute, so a second dump of the same pid
                    // within one minute reuses the name and FileMode.Create overwrites the first.
                    string fileDate = DateTime.Now.ToString("yyMMdd_HHmm");
                    string dumpFile = AcrobatVersionInfo.exename + "_" + curentproc.Id + "_" + fileDate + ".dmp";
                    // tempOutputDirPath is joined by plain concatenation, so it must already end
                    // with a directory separator.
                    string outfilenamepath = Utilityfunctions.tempOutputDirPath + dumpFile;
                    takeMiniDumpNative(dumpType, curentproc, outfilenamepath);
                }

                catch (Exception ex)
                {
                    Logging.logError(ex.ToString());
                    Console.WriteLine("Error on running dump for pid" + curentproc.Id);
                    Console.WriteLine("Error capturing process dump: " + ex.Message);

                }
                finally
                {
                    // Each Process object is disposed whether or not its dump succeeded.
                    curentproc.Dispose();
                }

            }


        }

        #endregion

        #region callMiniDUmp function

        private static void takeMiniDumpNative(MINIDUMP_TYPE dumpType, Process curentproc, String dumpFilePath)
        {
           
            try
            {
                // Assigned inside the using block so the stream is closed before File.Delete runs
                // on a failed dump.
                bool dumped;
                //Create and open the File for Writing
                using (var dumpFile = new FileStream(dumpFilePath, FileMode.Create))
                {

                    //Write the dump
                    dumped = MiniDumpWriteDump(curentproc.Handle,
                                                  curentproc.Id,
                                                  dumpFile.SafeFileHandle.DangerousGetHandle(),
                                                  dumpType,
                                                  IntPtr.Zero,
                                                  IntPtr.Zero,
                                                  IntPtr.Zero);

                }
                // A failed call leaves an empty or partial file, which is removed.
                if (!dumped)
                {
                    File.Delete(dumpFilePath);
                    // This exception is caught below and logged, so a failed dump is reported here
                    // rather than passed back to TakeDump.
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                Console.WriteLine("Process dump captured successfully.");
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
                Logging.logError("Error on running dump for pid" + curentproc.Id);
            }

        }
        #endregion
    }
}
