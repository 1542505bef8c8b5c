/*
 * Builds and reads a small XML envelope that carries a compressed body with its originator,
 * timestamp, exchange pattern and a Guid message type. The field-taking constructors assemble the
 * XML once through ToXml and store it in XmlMessage. The string constructor accepts existing XML
 * only after it passes Schema. The read-only properties pull each value back out of XmlMessage on
 * every call through ExtractInfo. Writer and reader both address names by index into
 * _messageConstructTemplate, so that array fixes the layout for both.
 */
namespace BrimerelFisher.Foundation.Acquisition
{
    #region Using Directives
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.XPath;

    #endregion

    [Serializable]
    public class VIExtensionMessage
    {
        #region Fields
        private const int Version = 1;
        /// <summary>
        /// A round-trip format: seven fractional digits keep full tick precision and zzz records
        /// the UTC offset, such as +02:00. The DateTime getter parses this exact text back.
        /// </summary>
        private const string XmlDateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffffffzzz";
        /// <summary>
        /// Entry 0 is the XML declaration format wrapped around the serialized document, and
        /// entries 1 to 8 are element and attribute names. Reordering this array changes both what
        /// ToXml writes and which paths ExtractInfo looks up.
        /// </summary>
        private readonly string[] _messageConstructTemplate = new string[]{
             "<?xml version='1.0' encoding='UTF-8'?>{0}",
             "VIExtension",
             "Version",
             "Originator",
             "DateTime",
             "Type",
             "MessageType",
             "MessageBody",
             "ExchangePattern"
        };

        //Xml Schema for VIExtension - Message
        private const string Schema = @"<?xml version='1.0' encoding='utf-8'?>
                <xs:schema id='VIExtensionSchema' xmlns='' xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:msdata='urn:schemas-microsoft-com:xml-msdata'>
                    <xs:element name='VIExtension'>
                        <xs:complexType>
                            <xs:sequence>
                                <xs:element name='Originator' minOccurs='1' maxOccurs='unbounded'>
                                    <xs:complexType>
                                        <xs:sequence>
                                            <xs:element name='DateTime' type='xs:string' minOccurs='1' />
                                            <xs:element name='Type' type='xs:string' minOccurs='1' />
                                        </xs:sequence>
                                    </xs:complexType>
                                </xs:element>
                                <xs:element name='ExchangePattern' type='xs:string' minOccurs='1' msdata:Ordinal='1' />
                                <xs:element name='MessageType' type='xs:string' minOccurs='1' msdata:Ordinal='2' />
                                <xs:element name='MessageBody' type='xs:string' minOccurs='1' msdata:Ordinal='3' />
                            </xs:sequence>
                            <xs:attribute name='Version' type='xs:string' />
                        </xs:complexType>
                    </xs:element>
                    <xs:element name='VIExtensionSchema' msdata:IsDataSet='true' msdata:UseCurrentLocale='true'>
                        <xs:complexType>
                            <xs:choice minOccurs='1' maxOccurs='unbounded'>
                                <xs:element ref='VIExtension' />
                            </xs:choice>
                        </xs:complexType>
                    </xs:element>
                </xs:schema>";
        #endregion

        #region Main Functions

        /// <summary>
        /// Holds the whole envelope text, which is empty when the field constructors failed. Every
        /// getter reads from it, so assigning a new value changes what they return.
        /// </summary>
        public string XmlMessage
        {
            get;
            set;
        }

        #region Input Parameter Enum
        enum InputParameter
        {
            DateTime = 0,
            PeerType = 1,
            ExchangePattern = 2,
            MessgageType = 3,
            MessageBody = 4
        }
        #endregion

        public VIExtensionMessage(DateTime dateTime, PeerType originatorType, ExchangeType messageExchangePattern, Guid messageType, string messageBody)
        {
            // Any exception while building, including one from StringCompressor.Compress, is
            // swallowed, so this constructor never throws.
            try
            {
                XmlMessage = ToXml(dateTime, originatorType, messageExchangePattern, messageType, messageBody);
            }
            catch (Exception)
            {
                // ExtractInfo then returns empty for every node, so DateTime, OriginatorType,
                // ExchangePattern and MessageType throw when parsing instead of returning
                // defaults.
                XmlMessage = string.Empty;
            }
        }

        /// <summary>
        /// DateTime.Now stamps local time, and zzz records the local offset.
        /// </summary>
        public VIExtensionMessage(PeerType originatorType, ExchangeType messageExchangePattern, Guid messageType, string messageBody)
            : this(DateTime.Now, originatorType, messageExchangePattern, messageType, messageBody)
        {
        }

        public VIExtensionMessage(ExchangeType messageExchangePattern, Guid messageType, string messageBody)
            : this(DateTime.Now, PeerType.Applications, messageExchangePattern, messageType, messageBody)
        {
        }

        /// <summary>
        /// Creates the VI Extension message based on the input XML string. It will raise exception if the input XML string is invalid VI Extension message.
        /// </summary>
        /// <param name="xmlMessage">XML message to create the message</param>
        public VIExtensionMessage(string xmlMessage)
        {
            // Null or empty text gives this generic Exception. Malformed XML instead makes
            // XElement.Parse inside XmlSchemaValidator throw an XmlException before this point.
            if (!IsValidVIExtensionMessage(xmlMessage))
            {
                throw new Exception("Invalid XML format");
            }

            XmlMessage = xmlMessage;
        }

        /// <summary>
        /// To verify if the xmlMessage is a valid VI Extension message
        /// </summary>
        /// <param name="xmlMessage">xmlMessage</param>
        /// <returns>true if it is a valid VI extension message; false it ts not.</returns>
        public static bool IsValidVIExtensionMessage(string xmlMessage)
        {
            if (!string.IsNullOrEmpty(xmlMessage))
            {
                // Schema requires a VIExtension root with one or more Originator elements, each
                // holding DateTime then Type. These are followed in order by ExchangePattern,
                // MessageType and MessageBody, with an optional Version attribute.
                return XmlSchemaValidator.IsValid(xmlMessage, Schema);
            }

            return false;
        }

        /// <summary>
        /// Construct the message XML
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="originatorType"></param>
        /// <param name="messageExchangePattern"></param>
        /// <param name="messageType"></param>
        /// <param name="messageBody"></param>
        /// <returns></returns>
        private string ToXml(DateTime dateTime, PeerType originatorType, ExchangeType messageExchangePattern, Guid messageType, string messageBody)
        {
            var doc = new XmlDocument();
            var xmlVIExtension = doc.CreateElement(_messageConstructTemplate[1]);

            // Set Version attribute
            var versionAttribute = doc.CreateAttribute(_messageConstructTemplate[2]);
            // Written as the attribute text "1". No getter reads it back.
            versionAttribute.Value = Version.ToString();
            xmlVIExtension.SetAttributeNode(versionAttribute);

            // Append root VIExtension node
            doc.AppendChild(xmlVIExtension);

            // Construct the Originator element
            var originator = doc.CreateElement(_messageConstructTemplate[3]);
            xmlVIExtension.AppendChild(originator);

            //DateTime
            var datetime = doc.CreateElement(_messageConstructTemplate[4]);
            datetime.AppendChild(doc.CreateTextNode(dateTime.ToString(XmlDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)));
            originator.AppendChild(datetime);

            //Type
            var originatorValue = doc.CreateElement(_messageConstructTemplate[5]);
            // OriginatorType parses this text with new Guid, so the round trip needs
            // StringRepresentation to be Guid text.
            originatorValue.AppendChild(doc.CreateTextNode(((PeerType)originatorType).StringRepresentation));
            originator.AppendChild(originatorValue);
            // Appending an existing child moves it to the end, and Originator is already last, so
            // the order stays the same.
            xmlVIExtension.AppendChild(originator);

            //ExchangePattern
            var exchangePatternElem = doc.CreateElement(_messageConstructTemplate[8]);
            // ExchangePattern (index 8) is written before MessageType and MessageBody because
            // Schema declares them as an xs:sequence. The enum member name is written, e.g.
            // RequestResponse.
            exchangePatternElem.AppendChild(doc.CreateTextNode(messageExchangePattern.ToString()));
            xmlVIExtension.AppendChild(exchangePatternElem);

            //MessageType
            var messageTypeElem = doc.CreateElement(_messageConstructTemplate[6]);
            // Guid.ToString gives the 36-character hyphenated form that new Guid parses back.
            messageTypeElem.AppendChild(doc.CreateTextNode(messageType.ToString()));
            xmlVIExtension.AppendChild(messageTypeElem);

            //MessageBody
            var messageBodyElem = doc.CreateElement(_messageConstructTemplate[7]);
            // The body is stored compressed. The MessageBody getter undoes this with
            // StringCompressor.Decompress.
            messageBodyElem.AppendChild(doc.CreateTextNode(StringCompressor.Compress(messageBody)));
            xmlVIExtension.AppendChild(messageBodyElem);

            return string.Format(_messageConstructTemplate[0], doc.OuterXml);
        }

        public DateTime DateTime
        {
            get
            {
                // The text must match the exact write format, or XmlConvert throws
                // FormatException.
                return System.Xml.XmlConvert.ToDateTime(ExtractInfo(InputParameter.DateTime), XmlDateTimeFormat);
            }
        }

        public PeerType OriginatorType
        {
            get
            {
                return PeerType.GetPeerType(new Guid(ExtractInfo(InputParameter.PeerType)));
            }
        }

        public ExchangeType ExchangePattern
        {
            get
            {
                // Enum.Parse throws ArgumentException for empty or unknown names.
                return (ExchangeType)Enum.Parse(typeof(ExchangeType), ExtractInfo(InputParameter.ExchangePattern));
            }
        }

        public Guid MessageType
        {
            get
            {
                return new Guid(ExtractInfo(InputParameter.MessgageType));
            }
        }

        public string MessageBody
        {
            get
            {
                return StringCompressor.Decompress(ExtractInfo(InputParameter.MessageBody));
            }
        }

        /// <summary>
        /// Extract information based on input parameter from the original XML message
        /// </summary>
        /// <param name="inputParameter"></param>
        /// <returns></returns>
        private string ExtractInfo(InputParameter inputParameter)
        {
            // Returns early without parsing. Every other call parses the full XmlMessage again.
            if (string.IsNullOrEmpty(XmlMessage))
            {
                return string.Empty;
            }

            XPathDocument doc = new XPathDocument(new StringReader(XmlMessage));
            XPathNavigator xNav = doc.CreateNavigator();
            string nodePath = string.Empty;

            switch (inputParameter)
            {
                case InputParameter.DateTime:
                    // Paths are absolute, e.g. /VIExtension/Originator/DateTime. When there are
                    // several Originator elements, only the first match is read.
                    nodePath = string.Format("/{0}/{1}/{2}", _messageConstructTemplate[1], _messageConstructTemplate[3], _messageConstructTemplate[4]);
                    break;
                case InputParameter.PeerType:
                    nodePath = string.Format("/{0}/{1}/{2}", _messageConstructTemplate[1], _messageConstructTemplate[3], _messageConstructTemplate[5]);
                    break;
                case InputParameter.ExchangePattern:
                    nodePath = string.Format("/{0}/{1}", _messageConstructTemplate[1], _messageConstructTemplate[8]);
                    break;
                case InputParameter.MessgageType:
                    nodePath = string.Format("/{0}/{1}", _messageConstructTemplate[1], _messageConstructTemplate[6]);
                    break;
                case InputParameter.MessageBody:
                    nodePath = string.Format("/{0}/{1}", _messageConstructTemplate[1], _messageConstructTemplate[7]);
                    break;
            }

            var xpathIterator = xNav.Select(nodePath);
            if (xpathIterator.MoveNext())
            {
                // A missing node and an empty node both yield an empty string, so callers cannot
                // tell them apart.
                return (xpathIterator.Current != null && xpathIterator.Current.Value.Length != 0 ?
                        xpathIterator.Current.Value : string.Empty);
            }

            return string.Empty;
        }
        #endregion
    }
}
