/*
 * Writes diagnostic lines to the console, a per-run log file, or both, and remembers the last line
 * written. The static constructor decides once whether file logging is on by reading a
 * machine-wide registry value. If it is on, the constructor picks a log file name in a Logs folder
 * beside the executing assembly. Every WriteLine overload formats its arguments and ends in the
 * single-string version, which appends a timestamped line to that file.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.VisualBasic.FileIO;

namespace PelmeDor
{
    class DebugUtil
    {
        const string RootKey = @"Software\Brimerel Instruments\MessageDispatcher";
        const string LogLabel = @"DispatcherLogging";

        internal static bool ConsoleOutput { get; set; }

        private static string m_LastMessage = "";

        internal static string LastMessage
        {
            get
            {
                return m_LastMessage;
            }
        }

        /// <summary>
        /// Null leaves file logging off, and only the static constructor assigns it.
        /// </summary>
        private static readonly string m_LogFileName = null;

        static DebugUtil()
        {
            ConsoleOutput = false;
            // CreateSubKey opens the key, creating it when absent, so GetValue reads from an
            // existing key.
            RegistryKey baseKey = Registry.LocalMachine.CreateSubKey(RootKey);
            object val = baseKey.GetValue(LogLabel);
            // ToUpper makes the match case-insensitive, so yes or Yes also enables logging, while
            // non-string values leave it off.
            if (val != null && val is string && ((string)val).ToUpper() == "YES")
            {
                FileInfo file = null;
                int runID = 1;
                // The run number counts up until a name is free: if Run1 and Run2 already exist
                // for today, the loop ends on Run3.
                do
                {
                    m_LogFileName = string.Format("{0}DRANONODispatcherLog-{1}-Run{2}.txt", GetLogDirectory(), System.DateTime.Now.ToString(@"yyyy.MM.dd", CultureInfo.InvariantCulture), runID++);
                    file = new FileInfo(m_LogFileName);
                } while (file.Exists == true); // skip over any existing log, the user may want to keep it
            }
        }

        public static string GetLogDirectory()
        {
            return CreateSystemSubDirectory("Logs");
        }
        
        private static string CreateSystemSubDirectory(string subDirectory)
        {
            try
            {
                string exchangeRuntimeDir = GetSystemPath() + subDirectory;
                if (!FileSystem.DirectoryExists(exchangeRuntimeDir))
                {
                    FileSystem.CreateDirectory(exchangeRuntimeDir);
                }
                // The trailing separator lets callers append a file name directly, and any failure
                // yields null after tracing.
                return exchangeRuntimeDir + Path.DirectorySeparatorChar;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            return null;
        }
        
        private static string GetSystemPath()
        {
            try
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            return null;
        }

        internal static void WriteLine(string str)
        {
            if (ConsoleOutput)
            {
                Console.WriteLine(str);
            }
            if (m_LogFileName != null)
            {
                try
                {
                    // Append mode reopens the file on every call, so the file is not held open
                    // between lines.
                    using (StreamWriter sw = new StreamWriter(m_LogFileName, true))
                    {
                        // The hh:mm:ss tt format gives a 12-hour time with a designator, e.g.
                        // "03:07:09 PM: message".
                        sw.WriteLine(string.Format("{0}: {1}", DateTime.Now.ToString("hh:mm:ss tt"), str));
                        sw.Close();
                    }
                }
                catch (Exception e)
                {
                    // File errors are only traced, so the caller sees no exception and the line
                    // still becomes LastMessage.
                    Trace.WriteLine(e.Message);
                }
            }
            m_LastMessage = str;
        }

        internal static void WriteLine(string str, object o1)
        {
            WriteLine(string.Format(str, o1));
        }

        internal static void WriteLine(string str, object o1, object o2)
        {
            WriteLine(string.Format(str, o1, o2));
        }

        internal static void WriteLine(string str, object o1, object o2, object o3)
        {
            WriteLine(string.Format(str, o1, o2, o3));
        }
    }
}
