/*
 * Validates an XML string against one or more XSD schema texts and returns true only when
 * validation raises no events.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;


namespace BrimerelFisher.Foundation.Acquisition
{
    public class XmlSchemaValidator
    {
        public static bool IsValid(string xmlString, params string[] schemas)
        {
            XElement xmlToBeValidated = XElement.Parse(xmlString);

            XmlSchemaSet schemaSet = new XmlSchemaSet();

            schemas.Select(s => XmlReader.Create(new MemoryStream(Encoding.Default.GetBytes(s)))).ToList().ForEach(
                    xmlReader => schemaSet.Add(null, xmlReader));

            var xmlDoc = new XDocument(xmlToBeValidated);

            bool isErrored = false;
            // The handler receives warnings as well as errors, so either one makes the result
            // false.
            xmlDoc.Validate(schemaSet, (o, e) => { isErrored = true; });
            return !isErrored;
        }
    }
}
