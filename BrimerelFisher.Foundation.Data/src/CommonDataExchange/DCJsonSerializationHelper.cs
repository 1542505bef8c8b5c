using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace BrimerelFisher.Foundation.Data.CommonDataExchange
{
    /// <summary>
    /// Turns data contracts into JSON text and back, as the audit sink and its clients exchange them.
    /// </summary>
    public static class DCJsonSerializationHelper
    {
        public static string ToJson<T>(T dataContract)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, dataContract);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
