/*
 * Checks that logError writes its message with a timestamp to the debug log and raises the flag
 * that makes the start copy that log.
 */
using System;
using utils;
using Xunit;

namespace Tests
{
    // Job 2: the debug log.
    public class LoggingTests
    {
        [Fact]
        public void LogError_WritesTheFileWithTimeAndSetsTheCopyFlag()
        {
            string message = "error " + Guid.NewGuid();
            // The first ReadLog runs Helpers' static constructor, so the logger is set up before
            // logError is called.
            Helpers.ReadLog();
            Utilityfunctions.CopyDebugLogFile = false;

            Logging.logError(message);

            string log = Helpers.ReadLog();
            Assert.Contains("Error: 1 : " + message, log);
            // Searching only after this message keeps an earlier entry's DateTime from passing the
            // test.
            Assert.Contains("DateTime=", log.Substring(log.IndexOf(message)));
            Assert.True(Utilityfunctions.CopyDebugLogFile);
        }
    }
}
