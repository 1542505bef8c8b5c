/*
 * Runs a setup program elevated in a hidden window, logs its progress, waits for it and returns
 * the result code that the setup wrote to its response log. RunSetup needs at least seven
 * arguments: args[0] is the wait in seconds, args[1] is the executable and the rest are passed to
 * it. RunSetup stores the -f2 log path in _logFile before it calls StartProcessLogWriter, because
 * that method reads the field after the wait to fetch ResultCode from the [ResponseResult]
 * section. Any exception is logged and gives -100.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using InstallScriptExecutor.Core;
using InstallScriptExecutor.Functions;

namespace InstallScriptExecutor
{
    public class Program
    {
        /// <summary>
        /// Stays empty when no -f2 argument is given, and the returned code then stays 0.
        /// </summary>
        private static string _logFile = string.Empty;

        public static int Main(string[] args)
        {
            new Program();
            return RunSetup(args);
        }

        /// <summary>
        /// Quote the '-f1' and '-f2' file arguments, remember the '-f2' log file
        /// and start the process with elevated priviledges
        /// </summary>
        private static int RunSetup(string[] args)
        {
            // -100 is also the code for any exception later on; it has no entry in
            // ProcessExitCodes, so it adds no description to the log.
            var writerExitCode = -100;
            
            if (args.Length < 7)
                return writerExitCode;
            
            // Index 2 skips the delay at args[0] and the executable at args[1].
            var argStrings = InternalFunctions.SeparateProcessArguments(2, args);
            _logFile = argStrings.Item2;
            writerExitCode = StartProcessLogWriter(ProcessToStartProperties(args[1], argStrings.Item1), args[0]);

            return writerExitCode;
        }

        /// <summary>
        /// The 'runas' verb asks for elevation and is only honoured when UseShellExecute is true.
        /// </summary>
        private static ProcessStartInfo ProcessToStartProperties(string fileName, string argument)
        {
            return new ProcessStartInfo
            {
                CreateNoWindow = true,
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = fileName,
                Verb = "runas",
                Arguments = argument
            };
        }

        
        /// <summary>
        /// delay is in seconds: zero or less waits until the process ends, while a positive value
        /// waits at most that long; for example '30' gives WaitForExit(30000).
        /// </summary>
        private static int StartProcessLogWriter(ProcessStartInfo startInfo, string delay)
        {
            string writeOutMessage;
            var exitCode = 0;
            try
            {
                int processedDelay;
                // When parsing fails processedDelay is 0, so after the error is logged the run
                // goes on with an unlimited wait.
                if (!int.TryParse(delay, NumberStyles.Number, null, out processedDelay))
                {
                    writeOutMessage = "\r\nERROR: Could not parse '" + delay + "' to an integer value.";
                    InternalFunctions.WriteMessageToLog(writeOutMessage);
                }
             
                // Cancelling the elevation prompt throws Win32Exception, which the outer catch
                // turns into -100; a null process skips all waiting and leaves the code at 0.
                using (var process = Process.Start(startInfo))
                {
                    writeOutMessage = string.Format("{0} : Executing: '{1}' with Parameters '{2}'\r\n",
                        DateTime.Now.ToLocalTime(), startInfo.FileName, startInfo.Arguments);
                    InternalFunctions.WriteMessageToLog(writeOutMessage);
                    
                    if (process != null)
                    {
                        // Reading MainModule of an elevated or already exited process can throw;
                        // both cases are ignored, and the 'Executing' text is then logged a second
                        // time.
                        try
                        {
                            if (process.MainModule != null)
                            {
                                writeOutMessage = string.Format("\r\n{0}: Process '{1}-{2}' running...'{3}'",
                                    DateTime.Now.ToShortTimeString(), 
                                    process.Id, process.ProcessName, process.MainModule.FileName);
                            }
                        }
                        catch (Win32Exception)
                        {
                        }
                        catch (InvalidOperationException)
                        {
                        }
                        InternalFunctions.WriteMessageToLog(writeOutMessage);

                        // Without a delay this polling loop blocks until the process exits, so the
                        // WaitForExit call below returns at once.
                        while (processedDelay <= 0 && !process.HasExited)
                        {
                            process.Refresh();
                            Thread.Sleep(500);
                        }

                        writeOutMessage = string.Format("\r\nDelay value:{0}\r\n", processedDelay);
                        InternalFunctions.WriteMessageToLog(writeOutMessage);
                        
                        process.Refresh();
                        if (processedDelay <= 0)
                        {
                            writeOutMessage = "\r\n" + DateTime.Now.ToShortTimeString() + ": calling WaitForExit()...";
                            InternalFunctions.WriteMessageToLog(writeOutMessage);
                            process.WaitForExit();
                        }
                        else
                        {
                            var delayMilliSeconds = processedDelay * 1000;
                            writeOutMessage = string.Format("\r\n{0}: calling WaitForExit({1})...",
                                DateTime.Now.ToShortTimeString(), delayMilliSeconds);
                            InternalFunctions.WriteMessageToLog(writeOutMessage);
                            // If the timeout elapses first, the process is left running and the
                            // response log is read as it stands at that moment.
                            process.WaitForExit(delayMilliSeconds);
                        }

                        writeOutMessage = "\r\n" + DateTime.Now.ToShortTimeString() + ": Process has exited";
                        InternalFunctions.WriteMessageToLog(writeOutMessage);


                        if (!string.IsNullOrEmpty(_logFile))
                        {
                            writeOutMessage = "\r\n" + DateTime.Now.ToShortTimeString() + ": Getting Result from " + _logFile;
                            InternalFunctions.WriteMessageToLog(writeOutMessage);
                            // Any error while opening or parsing the response log lands in the
                            // catch below and turns the result into -100.
                            exitCode = InternalFunctions.GetIntValueFromFile(_logFile, "ResponseResult", "ResultCode");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                writeOutMessage = string.Format("{0} : ERROR:\r\n\tAttempted to execute '{1}' with Parameters '{2}'\r\n\tProduced the following error: {3}\r\n{4}\r\n",
                    DateTime.Now.ToLocalTime(), startInfo.FileName, startInfo.Arguments, e.Message,e.StackTrace);
                InternalFunctions.WriteMessageToLog(writeOutMessage);
                
                exitCode = -100;
            }
            finally
            {
                // Runs on success and on failure alike, logging the description for 0 or for a
                // known setup code.
                InternalFunctions.ProcessExitCode(exitCode);
            }
            
            return exitCode;
        }
    }
}
