using System;
using System.IO;

namespace Syncfusion.Licensing
{
    /// <summary>
    /// Writes the program's log, LicenseManager.log in the current directory: the same file that
    /// FormMain's catch blocks append their error details to.
    /// </summary>
    public static class Logger
    {
        private const string LogFile = "LicenseManager.log";

        /// <summary>
        /// Deletes the log, so that a clean start begins a fresh one.
        /// </summary>
        public static void FileDelete()
        {
            if (File.Exists(LogFile))
                File.Delete(LogFile);
        }

        /// <summary>
        /// Appends one entry made by LogMessageFormat to the log.
        /// </summary>
        public static void LogWriter(string entry)
        {
            File.AppendAllText(LogFile, entry + "\r\n\r\n");
        }

        public static string LogMessageFormat(string operation, string message)
        {
            return "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nOperation : " + operation + "\r\n\r\nMessage : " + message + "\r\n\r\n" + new string('*', 65);
        }

        public static string LogMessageFormat(string operation, string stackTrace, string message)
        {
            return "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nOperation : " + operation + "\r\n\r\nMessage : " + message + "\r\n\r\nStack Trace : " + stackTrace + "\r\n\r\n" + new string('*', 65);
        }
    }
}
