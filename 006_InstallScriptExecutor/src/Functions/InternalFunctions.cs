/*
 * Helpers for Program: appending text to one log file in the temp folder, reading an integer from
 * a section of an INI-style file, logging the description of a known exit code, and rebuilding
 * arguments so the file switches carry quoted paths. Program calls SeparateProcessArguments first,
 * writes progress through WriteMessageToLog, reads the setup result with GetIntValueFromFile and
 * ends with ProcessExitCode.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using InstallScriptExecutor.Core;

namespace InstallScriptExecutor.Functions
{
    internal static class InternalFunctions
    {
        /// <summary>
        /// Computed once from the temp path; every message written by these helpers and by Program
        /// goes to this one file.
        /// </summary>
        private static readonly string SzLogFile = Path.Combine(Path.GetTempPath(), "InstallScriptExecutor.log");

        internal static void WriteMessageToLog(string message)
        {
            // Append mode keeps text from earlier runs, and the file is closed again after each
            // message.
            using (var writer = new StreamWriter(SzLogFile, true))
            {
                writer.Write(message);
                writer.Flush();
            }
        }

        /// <summary>
        /// Returns 0 when the file ends, or the loop stops, before a matching key is seen; for
        /// example '[ResponseResult]' followed by 'ResultCode=-3' returns -3.
        /// </summary>
        internal static int GetIntValueFromFile(string filename, string sectionname, string valuename)
        {
            var result = "0";
            using (var reader = new StreamReader(filename))
            {
                var found = false;
                var valueFound = false;
                var line = reader.ReadLine();
                // Empty lines are skipped; reading stops at a line with neither '[' nor '=',
                // even when the section has not been found.
                while ((line != null && (line.Length == 0 || line.StartsWith("[") || line.Contains("=")) && !valueFound))
                {
                    if (!found && line.StartsWith("[") && line.Replace("[", "").Replace("]", "").Equals(sectionname))
                        //find section
                        found = true;
                    else if (found && line.StartsWith("[") && !line.Replace("[", "").Replace("]", "").Equals(sectionname))
                        //if we are in a section and find a new one, break out because we didn't find the value_name
                        return int.Parse(string.Empty);

                    else if (line.Contains("="))
                    {
                        // The key is the text before the first '=' and the value is the text up to
                        // the next one; the key must equal valuename exactly, spaces included.
                        var lineSplit = line.Split('=');
                        if (valuename.Equals(lineSplit[0]))
                        {
                            valueFound = true;
                            result = lineSplit[1];
                        }
                    }
                    line = reader.ReadLine();
                }
            }
            // A value that is not an integer, such as 'ResultCode=abc', makes int.Parse throw.
            return int.Parse(result);
        }

        internal static void ProcessExitCode(int exitCode)
        {
            string exitDescription;
            if (Constants.ProcessExitCodes.TryGetValue(exitCode, out exitDescription))
                WriteMessageToLog(exitDescription);
        }

        /// <summary>
        /// Returns the rebuilt argument string and the last -f2 path, or an empty path if there is
        /// none; for example {'-s', '-f2C:\a.log'} gives ' -s -f2"C:\a.log"' and 'C:\a.log'.
        /// </summary>
        internal static Tuple<string, string> SeparateProcessArguments(int argsStartingIndex, string[] args)
        {
            var processedArgs = new StringBuilder();
            var logFile = "";
            for (var i = argsStartingIndex; i < args.Length; i++)
            {
                if (args[i].StartsWith(Constants.ProcessLogFileArgument))
                {
                    // Substring(3) drops the three-character switch, so the path follows it
                    // directly with no space between them.
                    logFile = args[i].Substring(3);
                    processedArgs.Append(" " + Constants.ProcessLogFileArgument + "\"" + logFile + "\"");
                    continue;
                }
                if (args[i].StartsWith(Constants.ProcessSourceFileArgument))
                {
                    processedArgs.Append(" " + Constants.ProcessSourceFileArgument + "\"" + args[i].Substring(3) + "\"");
                    continue;
                }
                
                // Other arguments are added without quotes, so an argument containing spaces
                // reaches the setup as several arguments.
                processedArgs.Append(" " + args[i]);
            }
            
            return Tuple.Create(processedArgs.ToString(), logFile);
        }
    }
}
