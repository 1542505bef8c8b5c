/*
 * Holds two well-known queue names as static data; the private constructor blocks creating
 * instances.
 */
namespace BrimerelFisher.Foundation.SyncLaunch
{
   internal class Definitions
   {
      private Definitions()
      { }

      public static string[] WellKnownQueues =
         new string[] { "LAUNCH_REQ", "LAUNCH_ACQ" };
   }
}
