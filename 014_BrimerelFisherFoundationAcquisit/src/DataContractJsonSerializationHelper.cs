/*
 * Converts data contract objects to and from JSON text through memory streams, with no state
 * shared between the two calls.
 */
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;

namespace BrimerelFisher.Foundation.Acquisition
{
    public class DataContractJsonSerializationHelper
    {
        public static string ToJson<T>(T dataContractToBeSerialized)
        {
            // Uses the runtime type, so derived instances write their own members; a null argument
            // fails here.
            var serializer = new DataContractJsonSerializer(dataContractToBeSerialized.GetType());
            using (var memoryStream = new MemoryStream())
            {
                serializer.WriteObject(memoryStream, dataContractToBeSerialized);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

         public static T FromJson<T>(string jsonDataContract)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            // Feeds the text as UTF-16 bytes, an encoding the JSON reader accepts alongside UTF-8.
            using (var memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(jsonDataContract)))
            {
                return (T)serializer.ReadObject(memoryStream);
            }
        }
    }

}
