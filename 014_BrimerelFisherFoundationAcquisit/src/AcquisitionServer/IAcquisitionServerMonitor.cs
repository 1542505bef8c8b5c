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
      /// OneWay lets the server return without waiting for the monitor to finish, so any exception
      /// the monitor throws never reaches the server.
      /// </summary>
      void DisplayMessage(AdapterMonitorDisplayMessage message);         
      void Event(AdapterMonitorEventMessage message);                   
      void MethodCheckFail(AdapterMonitorCheckFailMessage message);    
   }
}
