namespace BrimerelFisher.Foundation.Acquisition
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// A class to help convert object to XML and vice versa.
    /// </summary>
    public class XmlSerializationHelper
    {
        /// <summary>
        /// Deserialize the XML string to object
        /// </summary>
        /// <param name="xmlString">XML string</param>
        /// <param name="objType">Object type</param>
        /// <returns>Return the new object de-serialized from the XML string.</returns>
        public static object FromXml(string xmlString, Type objType)
        {
            // Unlike ToXml, this method catches nothing, so serializer and XML exceptions reach
            // the caller.
            object result;

            StringReader reader = null;
            XmlTextReader xmlReader = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(objType);

                reader = new StringReader(xmlString);
                xmlReader = new XmlTextReader(reader);

                result = serializer.Deserialize(xmlReader);
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                }

                if (null != xmlReader)
                {
                    xmlReader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Serialize the object to string in XML format
        /// </summary>
        /// <param name="obj">Object to be converted</param>
        /// <param name="objType">Type of the object to be converted.</param>
        /// <returns>Return object in XML string format </returns>
        public static string ToXml(object obj, Type objType)
        {
            string returnXmlString;

            MemoryStream memoryStream = null;
            XmlTextWriter xmlTextWriter = null;

            try
            {
                // Any failure from here on, including the trimming below, makes the method return
                // an empty string.
                XmlSerializer serializer = new XmlSerializer(objType);
                memoryStream = new MemoryStream();
                xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

                xmlTextWriter.Namespaces = true;
                serializer.Serialize(xmlTextWriter, obj);
                // GetBuffer returns the whole internal array, including unused bytes past Length.
                // The decoded text can therefore begin with the byte-order mark written for
                // Encoding.UTF8 and end with NUL characters.
                returnXmlString = Encoding.UTF8.GetString(memoryStream.GetBuffer());
                // Drops everything before the first character with code 60. If that character is
                // absent, IndexOf gives -1, Substring throws, and the result is empty.
                returnXmlString = returnXmlString.Substring(returnXmlString.IndexOf(Convert.ToChar(60)));
                // Drops everything after the last character with code 62. For example, a 256-byte
                // buffer holding 200 written bytes loses the 56 trailing NUL characters here.
                returnXmlString = returnXmlString.Substring(0, returnXmlString.LastIndexOf(Convert.ToChar(62)) + 1);
            }
            catch (Exception)
            {
                returnXmlString = string.Empty;
            }
            finally
            {
                if (xmlTextWriter != null) xmlTextWriter.Close();

                if (null != memoryStream)
                {
                    memoryStream.Close();
                }
            }

            return returnXmlString;
        }
    }
}
