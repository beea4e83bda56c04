/*
 * Checks that GeneralUtility.WriteToLogExceptionInfo appends to the exception log rather than
 * replacing it, and checks the text it writes for an exception that has an inner one.
 */
using System;
using System.IO;
using Xunit;

namespace CRETV2_AntShare_Configuration.Tests
{
    public class GeneralUtilityTests
    {
        [Fact]
        public void ExceptionLogAppendsPreambleMessageAndInnerMessage()
        {
            string dataHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "data");
            Directory.CreateDirectory(dataHome);
            // Pointing XDG_DATA_HOME at a fresh temp folder moves LocalApplicationData there on
            // Unix-like systems, so the test writes its own log.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            string logFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\AntShareConfig_ExcepInfo.log";
            File.WriteAllText(logFile, "earlier record\n");

            GeneralUtility.WriteToLogExceptionInfo("Open Annotation ", new Exception("outer failure", new Exception("inner cause")));

            string log = File.ReadAllText(logFile);
            Assert.StartsWith("earlier record\n", log);
            Assert.Contains("Open Annotation  Error Message: outer failure", log);
            Assert.Contains("Innerexception Information: \ninner cause", log);
        }
    }
}
