/*
 * Routes the program's log messages through one shared TraceSource to a file in a temp subfolder
 * and to the console. LoggerInitialize must run first to attach those listeners and open the
 * switch. The log methods then tag each event with a type and id, and flush or shutDown push out
 * or close the output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace utils
{
    class Logging
    {
        public static readonly string logFilePath = Path.GetTempPath() + "AcroMon" + Path.DirectorySeparatorChar +"AcroMonDebugOutput.log";
        public static TraceSource mySource = new TraceSource("TraceSourceApp");
        
        public static void LoggerInitialize()
        {
            string folderPath= Path.GetDirectoryName(logFilePath);
            if (!Directory.Exists(logFilePath))
            {
                Directory.CreateDirectory(folderPath);
            }
            mySource.Switch = new SourceSwitch("sourceSwitch", "Error");
            // Removing the Default listener keeps events off the debugger output, leaving only the
            // file and console listeners added below.
            mySource.Listeners.Remove("Default");

            TextWriterTraceListener textListener = new TextWriterTraceListener(logFilePath);

            // Passing true sends console output to standard error.
            ConsoleTraceListener consoleListener = new ConsoleTraceListener(true);

            mySource.Listeners.Add(textListener);

            mySource.Listeners.Add(consoleListener);

            textListener.TraceOutputOptions = TraceOptions.DateTime;
            // Replaces the Error level set above, so every event type is written.
            mySource.Switch.Level = SourceLevels.All;
        }
        
        public static void shutDown()
        {
            mySource.Close();
        }

        public static void flush()
        {
            mySource.Flush();
        }

        public static void logInfo(string message)
        {
            mySource.TraceEvent(TraceEventType.Information, 0, message);
        }

        public static void logError(string message)
        {
            // The first error raises this shared flag; nothing here clears it.
            if(!Utilityfunctions.CopyDebugLogFile)
            {
                Utilityfunctions.CopyDebugLogFile = true;
            }
            mySource.TraceEvent(TraceEventType.Error, 1, message);
            


        }
        public static void logWarning(string message)
        {
            mySource.TraceEvent(TraceEventType.Warning, 2, message);
        }

    }



}
