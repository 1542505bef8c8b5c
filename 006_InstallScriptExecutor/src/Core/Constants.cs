/*
 * Holds the two switch prefixes that mark the setup's source and log file arguments, and a table
 * that maps setup result codes to log text. SeparateProcessArguments matches and re-quotes the
 * prefixes, and ProcessExitCode looks codes up in the table and appends the matching text to the
 * log.
 */
using System.Collections.Generic;

namespace InstallScriptExecutor.Core
{
    internal static class Constants
    {
        internal const string ProcessSourceFileArgument = "-f1";
        internal const string ProcessLogFileArgument = "-f2";
        
        /// <summary>
        /// Each text starts and ends with CRLF so it sits on its own lines in the appended log; a
        /// code missing from the table, such as -100, finds no entry and logs nothing.
        /// </summary>
        internal static Dictionary<int, string> ProcessExitCodes = new Dictionary<int, string>
        {
            {0,"\r\nSuccess!\r\n"},
            {-1,"\r\nError Code = -1 : General Error\r\n"},
            {-2,"\r\nError Code = -2 : Invalid Mode\r\n"},
            {-3,"\r\nError Code = -3 : Required Data not found in the Setup.iss file\r\n"},
            {-4,"\r\nError Code = -4 : Not enough memory available\r\n"},
            {-5,"\r\nError Code = -5 : File does not Exist\r\n"},
            {-6,"\r\nError Code = -6 : Cannot write to the response file\r\n"},
            {-7,"\r\nError Code = -7 : Unable to write to the log file\r\n"},
            {-8,"\r\nError Code = -8 : Invalid path to the InstallShield Silent response file\r\n"},
            {-9,"\r\nError Code = -9 : Not a valid list type(string or number)\r\n"},
            {-10,"\r\nError Code = -10 : Data type is invalid\r\n"},
            {-11,"\r\nError Code = -11 : Unknown error during setup\r\n"},
            {-12,"\r\nError Code = -12 : Dialogs are out of order\r\n"},
            {-51,"\r\nError Code = -51 : Cannot create the specified folder\r\n"},
            {-52,"\r\nError Code = -52 : Cannot access the specified file or folder\r\n"},
            {-53,"\r\nError Code = -53 : Invalid option selected\r\n"}
        };
    }
}
