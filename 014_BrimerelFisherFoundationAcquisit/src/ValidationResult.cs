/*
 * Lists validation outcomes; members have no explicit values, so Valid is 0 and the default.
 */
namespace BrimerelFisher.Foundation.Acquisition
{
   using System.Runtime.Serialization;

   public enum ValidationResult {
      [EnumMember]
         Valid,

      [EnumMember]
         InvalidVial,

      [EnumMember]
         InvalidTray,

      [EnumMember]
         InvalidInjectionVolume,

      [EnumMember]
         UnknownError
   }
}
