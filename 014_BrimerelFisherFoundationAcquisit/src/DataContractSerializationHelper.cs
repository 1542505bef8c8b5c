using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Helper used to serialize and de-serialize WCF data contract classes
    /// </summary>
    public class DataContractSerializationHelper
    {
        /// <summary>
        /// Method to serialize a WCF data contract class into an XML string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataContractToBeSerialized"></param>
        /// <returns></returns>
        public static string ToXml<T>(T dataContractToBeSerialized)
        {
            // The serializer uses the object's runtime type rather than T, so derived contracts
            // keep their own members. A null argument throws.
            var serializer = new DataContractSerializer(dataContractToBeSerialized.GetType());
            using (var stringWriter = new StringWriter())
            {
                using (var writer = new XmlTextWriter(stringWriter))
                {
                    serializer.WriteObject(writer, dataContractToBeSerialized);
                    // The XML is read before the writer is disposed. The XmlTextWriter does not
                    // buffer, so nothing is lost.
                    return stringWriter.ToString();
                }

            }
        }

        /// <summary>
        /// Method to de-serialize an XML string into planned output WCF data contract class.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlDataContract"></param>
        /// <returns></returns>
        public static T FromXml<T>(string xmlDataContract)
        {
            var serializer = new DataContractSerializer(typeof (T));
            using (var stringReader = new StringReader(xmlDataContract))
            {
                using (var reader = new XmlTextReader(stringReader))
                {
                    // DTDs are refused and external resources are not resolved, so input XML
                    // cannot pull in external entities.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;
                    return (T) serializer.ReadObject(reader);
                }
            }
        }
    }
}
