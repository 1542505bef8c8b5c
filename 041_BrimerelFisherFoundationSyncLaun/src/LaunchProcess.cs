/*
 * Starts a program in another process by exchanging ProcessParam messages over two queues. The
 * client side, LaunchRequest, sends a request labelled with a fresh job id to the first well-known
 * queue. It then polls the second well-known queue for a reply with that label and turns the
 * returned process id into a Process object. The server side, LaunchResponse, subscribes to the
 * first queue, starts the requested file, and sends the same ProcessParam back as a response
 * carrying the new process id or -1. Each step logs errors and returns null rather than throwing.
 */
using System;
using System.Diagnostics;
using BrimerelFisher.Foundation.QueueManager;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.SyncLaunch
{
   //
   // Summary:
   //     The wrapper for launching a process using MSMQ.
   public class ProcessLauncher
   {
      //
      // Summary:
      //     Helper functions to subscribe an event to a queue.
      //
      // Parameter:
      //     queueName -
      //     The queue to subcribe
      //
      //     callback -
      //     The callback when there is new event coming.
      protected void Subscribe(string queueName, ClientMessage.SerializationEventHandler callback)
      {
         try
         {
            // Only subscribes when no session is held yet, so a second call on the same instance
            // is ignored and the first subscription stays in place.
            if (_session != new Guid(QueueManager.Definitions.NullSession))
            {
               return;
            }
            _session = ClientMessage.Subscribe(queueName, callback);
         }
         catch (Exception exception)
         {
            Tracing.WriteLine(Tracing.Severity.Error, "ProcessLauncher.Subscribe", exception.Message);
         }
      }

      //
      // Summary:
      //     Helper functions to unsubscribe an event to a queue.
      public void Unsubscribe()
      {
         try
         {
            if (_session != new Guid(QueueManager.Definitions.NullSession))
            {
               // _session is left unchanged afterwards, so a later Subscribe on the same instance
               // still sees a session and returns early.
               ClientMessage.Unsubscribe(_session);
            }
         }
         catch (Exception exception)
         {
            Tracing.WriteLine(Tracing.Severity.Error, "ProcessLauncher.Unsubscribe", exception.Message);
         }
      }
      /// <summary>
      /// Holds the subscription handle; it equals the null-session Guid until Subscribe succeeds.
      /// </summary>
      protected Guid _session = new Guid(QueueManager.Definitions.NullSession);
   }

   //
   // Summary:
   //     The wrapper for launching a process using MSMQ for client
   public class LaunchRequest : ProcessLauncher
   {
      /// <summary>
      /// Upper bound on how long StartProcess keeps polling for the reply.
      /// </summary>
      private const int TimeOutinSecs = 60;
      /// <summary>
      /// Used both as the message label and inside the payload, so the reply can be matched to this
      /// request alone.
      /// </summary>
      private Guid _jobId = Guid.NewGuid();
      private LaunchRequest(string fileName, string argument)
      {
         try
         {
            // A send failure is only logged, and no exception reaches the caller. StartProcess
            // then waits the full timeout and returns null.
            ClientMessage.Send(MsgType.Request, Definitions.WellKnownQueues[0], _jobId.ToString(),
               new ProcessParam(DateTime.Now, _jobId, fileName, argument));
         }
         catch (Exception exception)
         {
            Tracing.WriteLine(Tracing.Severity.Error, "LaunchRequest.LaunchRequest", exception.Message);
         }
      }

      //
      // Summary:
      //     Specify whether the process was successfully launched
      //
      //
      // Returns:
      //     process object, or null if fails
      internal Process StartProcess()
      {
         int processId = -1;

         try
         {
            DateTime requestTime = DateTime.Now;
            Tracing.WriteLine(Tracing.Severity.Info, "LaunchRequest.StartProcess", "Wait for Request");
            Object launchResult = null;
            // Repeats until a reply arrives or 60 seconds pass since requestTime. For example, if
            // nothing arrives by 60 s after the request, the loop ends with launchResult still
            // null.
            do
            {
               // only this request's reply (labelled with its job id); others stay for their owners
               launchResult = ClientMessage.Receive(MsgType.Request,
                     MsmqWrapper.GetPrivatePath(Definitions.WellKnownQueues[1]), _jobId.ToString());
            } while (null == launchResult && new TimeSpan(0, 0, TimeOutinSecs) > DateTime.Now - requestTime);

            if (null != launchResult)
            {
               ProcessParam pp = launchResult as ProcessParam;
               if (null != pp)
               {
                  // A reply with another job id or still marked Request is dropped without a
                  // warning, leaving processId at -1.
                  if (_jobId.Equals(pp.JobId) && ProcessParam.Is.Response == pp.Action)
                  {
                     if (-1 != pp.ProcessId)
                     {
                        processId = pp.ProcessId;
                     }
                     else
                     {
                        Tracing.WriteLine(Tracing.Severity.Warning, "LaunchRequest.StartProcess", "invalid processId");
                     }
                  }
               }
               else
               {
                  Tracing.WriteLine(Tracing.Severity.Warning, "LaunchRequest.StartProcess", "null processParam");
               }
            }
            else
            {
               Tracing.WriteLine(Tracing.Severity.Warning, "LaunchRequest.StartProcess", "null launchResult");
            }
         }
         catch (Exception e)
         {
            Tracing.WriteLine(Tracing.Severity.Error, "LaunchRequest.StartProcess", e.Message);
         }

         if (-1 == processId)
         {
            return null;
         }
         else
         {
            // If the process has already exited, GetProcessById throws. That exception is caught
            // in Start, which then returns null.
            return Process.GetProcessById(processId);
         }
      }

      public static Process Start(string fileName, string argument)
      {
         Process process = null;

         try
         {
            Tracing.WriteLine(Tracing.Severity.Info, "LaunchRequest.Start", "fileName = " + fileName);

            // Rejects null or empty names before anything is sent, so no queue traffic happens for
            // them.
            if (string.IsNullOrEmpty(fileName))
            {
               Tracing.WriteLine(Tracing.Severity.Warning, "LaunchRequest.Start", "null or empty fileName");
               return process;
            }
            // The constructor sends the request immediately, so polling in StartProcess starts
            // only after the message is queued.
            LaunchRequest lr = new LaunchRequest(fileName, argument);
            // give the response process sometime to be ready to receive the reply
            System.Threading.Thread.Sleep(10);

            process = lr.StartProcess();
         }
         catch (Exception e)
         {
            Tracing.WriteLine(Tracing.Severity.Error, "ProcessLauncher.Start", e.Message);
         }

         return process;
      }
   }

   //
   // Summary:
   //     The wrapper for launching a process using MSMQ for server
   public class LaunchResponse : ProcessLauncher
   {
      /// <summary>
      /// Requests older than this are ignored by the handler, so stale queued requests never launch
      /// a process.
      /// </summary>
      const int ValidWindowInSeconds = 60;
      //
      // Summary:
      //     Helper functions to launch the process and indicate back to the requester
      public LaunchResponse()
      {
         try
         {
            // Registers the handler on the request queue; replies go out on the second queue,
            // which this instance does not read.
            Subscribe(Definitions.WellKnownQueues[0], OnMessageEventHandler);
         }
         catch (Exception exception)
         {
            Tracing.WriteLine(Tracing.Severity.Error, "LaunchResponse.LaunchResponse", exception.Message);
         }
      }

      private static void OnMessageEventHandler(Object source, SerializationEventArgs e)
      {
         try
         {
            // The time check compares now with the sender's RequestTime. A request stamped 45 s
            // ago is launched; one stamped 65 s ago is dropped silently and never answered.
            ProcessParam pp = e.ClientObject as ProcessParam;
            // only interested in the request action, and valid time window available
            if (null != pp && ProcessParam.Is.Request == pp.Action && new TimeSpan(0, 0, ValidWindowInSeconds) > DateTime.Now - pp.RequestTime)
            {
               try
               {
                  // If Start throws, the inner catch logs it and no reply is sent, so the
                  // requester waits out its 60-second timeout.
                  Process process = Process.Start(pp.FileName, pp.Argument);
                  // set the process Id to active indicator the sent process has been launched successfully
                  pp.ProcessId = (null != process) ? process.Id : -1;

                  // Must come after ProcessId is assigned, because the ProcessId setter ignores
                  // writes once Action is Response.
                  pp.Action = ProcessParam.Is.Response;
                  // The reply is labelled with the job id, which is what
                  // LaunchRequest.StartProcess filters on.
                  ClientMessage.Send(MsgType.Request, Definitions.WellKnownQueues[1], 
                     pp.JobId.ToString(), pp);
               }
               catch(Exception ex)
               {
                  Tracing.WriteLine(Tracing.Severity.Error, "LaunchResponse.OnMessageEventHandler", ex.Message);
               }
            }
         }
         catch (Exception exception)
         {
            Tracing.WriteLine(Tracing.Severity.Error, "LaunchResponse.OnMessageEventHandler", exception.Message);
         }
      }
   }

   [Serializable]
   class ProcessParam
   {
      /// <summary>
      /// -1 marks "no process", which both sides treat as a failed launch.
      /// </summary>
      int _processId = -1;

      // default constructor is used by MSMQ
      public ProcessParam()
      {
         Action = Is.Request;
      }

      public ProcessParam(DateTime timeStamp, Guid jobId,
         string fileName, string argument)
      {
         RequestTime = timeStamp;
         JobId = jobId;
         FileName = fileName;
         Argument = argument;
         Action = Is.Request;
      }

      public enum Is { Request, Response };
      // request or response
      public Is Action { get; set; }

      // The timestamp when the launch is requested
      public DateTime RequestTime { get; private set; }

      // job Id for ease of telling requests and response
      public Guid JobId { get; private set; }

      // file name
      public string FileName { get; private set; }

      // file argument
      public string Argument { get; private set; }

      //
      // Property: ProcessId
      //     Processid of the process just launched
      public int ProcessId
      {
         get { return _processId; }
         // Writes are accepted only while the message is a Request. This freezes the id once the
         // handler has turned it into a Response.
         set { if (Is.Request == Action) { _processId = value; } }
      }
   }
}
