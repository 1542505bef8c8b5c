/*
 * Writes timestamped text lines to a per-run log file beside the executing assembly, but only when
 * a machine-wide registry value turns it on. The constructor checks that value under RootKey,
 * picks the first unused dated file name in a Logs subdirectory (creating the directory if needed)
 * and writes a header naming the queue. Every WriteLine call then opens the file in append mode,
 * writes one line and closes it, so an instance never holds an open handle. When logging is off,
 * the file name stays null and all writes do nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;
using Microsoft.VisualBasic.FileIO;

namespace Brimerel.LSMS.DevVI.DeviceMsgUtil
{
    /// <summary>
    /// This class defines a utility class used for very simple helper logging.
    /// </summary>
    internal class Log
    {
        // Constants
        const string RootKey = @"Software\Brimerel Instruments\MessageDispatcher";
        /// <summary>
        /// Name of the value read under RootKey in HKEY_LOCAL_MACHINE; only a string value equal to
        /// "YES" after upper-casing, such as "yes" or "Yes", turns logging on.
        /// </summary>
        const string LogLabel = @"MessageUtilLogging";

        // Variables
        readonly string m_logFileName;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="queueName"></param>
        internal Log(string queueName)
        {
            // Logging is off by default, unless feature is enabled by registry setting.
            var brimerelKey = Registry.LocalMachine.OpenSubKey(RootKey);
            // A missing key leaves logLabel null, which keeps logging off.
            var logLabel = brimerelKey != null ? brimerelKey.GetValue(LogLabel) : null;
            // A value that is not a string, such as a DWORD 1, also leaves logging off and
            // m_logFileName null.
            if (logLabel != null && logLabel is string && ((string)logLabel).ToUpper() == "YES")
            {
                // Filename is unique each time based on date and run.
                FileInfo fi = null;
                // Run numbers start at 1 and the post-increment advances them on each pass, so if
                // Run1 and Run2 already exist for today, the loop settles on Run3.
                int runNumber = 1;
                do
                {
                    m_logFileName = String.Format("{0}BrivaBex-{1}-Run{2}.txt", 
                        // directory,      Date,                                                   , Run
                        GetLogDirectory(), DateTime.Now.ToString("yyyy.MM.dd", CultureInfo.InvariantCulture), runNumber++);
                    // Only existence is checked; the file itself is first created by the first
                    // WriteLine call.
                    fi = new FileInfo(m_logFileName);
                } while ((fi.Exists));

                // Emit opening log message.
                if (queueName != null && queueName.Length > 0)
                {
                    // An empty or null queue name writes no header, so no file exists yet after
                    // construction.
                    WriteLine("/********Queue: {0} Message Logs:*********/ ", queueName);
                    WriteLine("");
                }
            }
        }

        /// <summary>
        /// Gets the directory to use for log files.
        /// </summary>
        /// <returns>The path.</returns>
        internal string GetLogDirectory()
        {
            // Returns the assembly directory plus "Logs" with a trailing separator, or null if
            // building or creating that path throws.
            return CreateSystemSubDirectory("Logs");
        }

        private string CreateSystemSubDirectory(string subDirectory)
        {
            try
            {
                // Plain concatenation works because GetSystemPath ends with a separator; for
                // example "C:\App\" + "Logs" gives "C:\App\Logs".
                string systemDirName = GetSystemPath() + subDirectory;

                if (!FileSystem.DirectoryExists(systemDirName))
                {
                    FileSystem.CreateDirectory(systemDirName);
                }

                // The trailing separator lets the constructor append the file name directly.
                return systemDirName + Path.DirectorySeparatorChar;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            // Reached only after an exception has been traced.
            return null;
        }

        private string GetSystemPath()
        {
            try
            {
                var path = Assembly.GetExecutingAssembly().Location;
                // The directory of the running assembly is used, not the process working
                // directory.
                return Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Writes a line to the log.
        /// </summary>
        /// <param name="str">String to write.</param>
        internal void WriteLine(string str)
        {
            // Null means logging was not enabled at construction, so every write is skipped.
            if (m_logFileName != null)
            {
                try
                {
                    // Append mode adds to an existing file and creates it on the first write.
                    using (StreamWriter logWriter = new StreamWriter(m_logFileName, true))
                    {
                        // The hh and tt specifiers give a 12-hour time with the current culture's
                        // AM/PM designator, for example "03:07:09 PM: text".
                        logWriter.WriteLine(String.Format("{0}: {1}", DateTime.Now.ToString("hh:mm:ss tt"), str));
                        logWriter.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Write failures are only traced, so logging never throws to the caller.
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Write a log line using a format string with one parameter.
        /// </summary>
        /// <param name="str">Format string.</param>
        /// <param name="o1">Item to insert into format string.</param>
        internal void WriteLine(string str, object o1)
        {
            // Formatting happens before the null check in WriteLine(string), so it runs even when
            // logging is off.
            WriteLine(String.Format(str, o1));
        }

        /// <summary>
        /// Write a log line using a format string with two parameters.
        /// </summary>
        /// <param name="str">Format string.</param>
        /// <param name="o1">Item to insert into format string.</param>
        /// <param name="o2">Item to insert into format string.</param>
        internal void WriteLine(string str, object o1, object o2)
        {
            WriteLine(String.Format(str, o1, o2));
        }

        /// <summary>
        /// Write a log line using a format string with three parameters.
        /// </summary>
        /// <param name="str">Format string.</param>
        /// <param name="o1">Item to insert into format string.</param>
        /// <param name="o2">Item to insert into format string.</param>
        /// <param name="o3">Item to insert into format string.</param>
        internal void WriteLine(string str, object o1, object o2, object o3)
        {
            WriteLine(String.Format(str, o1, o2, o3));
        }
    }
}
