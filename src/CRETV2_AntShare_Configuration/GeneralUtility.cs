/*
 * Appends a timestamped exception report to a fixed log file in the user's local application data
 * folder, tracing the file path first.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CRETV2_AntShare_Configuration
{
    public class GeneralUtility
    {
        public static void WriteToLogExceptionInfo(string preambStr, Exception exp)
        {
            string logFilePath = string.Format("{0}\\{1}_ExcepInfo.log", Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "AntShareConfig");
            Trace.WriteLine(@"   ->WriteToLogExceptionInfo: FilePath: " + logFilePath);

            // Only the inner exception's message is recorded, not its stack trace.
            string errStr = string.Format("{0} {1} Error Message: {2} \nAdditional Info:\nStackTrace: \n{3} \nInnerexception Information: \n{4} \n", System.DateTime.Now.ToString("yyy/MM/dd HH:mm:ss"), preambStr
                , exp.Message, exp.StackTrace, exp.InnerException != null ? exp.InnerException.Message : string.Empty);

            System.IO.StreamWriter infologFileSw = null;
            System.IO.FileInfo logFileInfo = new System.IO.FileInfo(logFilePath);
            if (logFileInfo != null)
            {
                // AppendText creates the file when it is missing and otherwise appends to its end.
                infologFileSw = logFileInfo.AppendText();
            }
            if (infologFileSw != null)
            {
                infologFileSw.WriteLine(errStr);
                // Closing the writer flushes the entry to disk.
                infologFileSw.Close();
                infologFileSw = null;
            }
        }
    }
}
