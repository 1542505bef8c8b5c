namespace BrimerelFisher.Foundation.Acquisition.AcquisitionServer
{
   using System.Runtime.Remoting;
   using System.Runtime.Remoting.Messaging;
   using BrimerelFisher.Foundation.AdapterMonitorMessages;
   
   /// <summary>
   /// Callback contract for status monitors; Id is what IsMonitorRegistered matches against.
   /// </summary>
   public interface IAcquisitionServerMonitor {   
      string Id { get; set; }                      
      string ExitNotificationPath { get; set; }       

      /// <summary>
      /// Two-way calls: Mono's TCP remoting breaks the connection that carried a one-way call for
      /// the next call on it (the monitor's Id check), and the server then drops the monitor.
      /// </summary>
      void DisplayMessage(AdapterMonitorDisplayMessage message);         
      void Event(AdapterMonitorEventMessage message);                   
      void MethodCheckFail(AdapterMonitorCheckFailMessage message);    
   }
}
