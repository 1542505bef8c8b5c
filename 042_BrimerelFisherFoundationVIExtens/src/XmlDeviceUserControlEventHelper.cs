/*
 * Turns a device user control event into XML text and reads the id and properties back out of such
 * text. The static writer emits a root element carrying the control id, with one Property child
 * per name-value pair. An instance wraps one incoming string in an XMLParser and answers property
 * queries against it. The reading side uses the same QueryTemplate element and attribute names as
 * the writer, so text from CreateDeviceUserControlEvent parses back here. Failures on either side
 * give empty results, not exceptions.
 */
namespace BrimerelFisher.Foundation.VIExtension
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using BrimerelFisher.Foundation.Acquisition;

	/// <summary>
	/// Helper class to encapsulate Xml Device User Control Event and its members
	/// </summary>
	public class XmlDeviceUserControlEventHelper
	{
		#region Private Members

		/// <summary>
		/// Entries 0 to 4 are element and attribute names, 5 is a format that prefixes the XML
		/// declaration, and 6 is the path to every Property element.
		/// </summary>
		private static readonly string[] QueryTemplate =
								   {
									   "DeviceUserControlEvent",
									   "DeviceUserControlId",
										"Property",
										"Name",
										"Value",
										"<?xml version='1.0' encoding='UTF-8'?>{0}",
										"/DeviceUserControlEvent/Property"
								   };

		/// <summary>
		/// Stays null when the constructor receives null or empty text, and each property then
		/// returns an empty result.
		/// </summary>
		private readonly XMLParser _xmlParser;

		#endregion Private Members

		#region Public Operations

		/// <summary>
		/// Xml Compose for Device User Control Event
		/// </summary>
		/// <param name="deviceUserControlEvent">Device User Control Event</param>
		/// <returns>Xml String of Device User Control Event</returns>
		public static string CreateDeviceUserControlEvent(DeviceUserControlEvent deviceUserControlEvent)
		{
			string xmlDeviceSampleEvent = string.Empty;

			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement xmlElementDUCE = xmlDocument.CreateElement(QueryTemplate[0]);
				XmlAttribute xmlAttributeDUCID = xmlDocument.CreateAttribute(QueryTemplate[1]);
				xmlAttributeDUCID.Value = deviceUserControlEvent.DeviceUserControlId;
				xmlElementDUCE.SetAttributeNode(xmlAttributeDUCID);
				xmlDocument.AppendChild(xmlElementDUCE);

				foreach (KeyValuePair<string, object> nvPair in deviceUserControlEvent.NameValuePairs)
				{
					XmlNode xmlNodeProperty = xmlDocument.CreateElement(QueryTemplate[2]);
					XmlAttribute xmlAttributeNVPName = xmlDocument.CreateAttribute(QueryTemplate[3]);
					xmlAttributeNVPName.Value = nvPair.Key;
					XmlAttribute xmlAttributeNVPValue = xmlDocument.CreateAttribute(QueryTemplate[4]);
					// A null pair value throws here, and the catch then makes the method return an
					// empty string.
					xmlAttributeNVPValue.Value = nvPair.Value.ToString();

					if (null != xmlNodeProperty.Attributes)
					{
						xmlNodeProperty.Attributes.Append(xmlAttributeNVPName);
						xmlNodeProperty.Attributes.Append(xmlAttributeNVPValue);
					}

					xmlElementDUCE.AppendChild(xmlNodeProperty);

					// Re-formatted after each pair, so after the loop it holds the declaration
					// followed by the root element with all Property children.
					xmlDeviceSampleEvent = string.Format(CultureInfo.InvariantCulture, QueryTemplate[5], xmlDocument.OuterXml);
				}
			}
			catch (Exception)
			{
				xmlDeviceSampleEvent = string.Empty;
			}

			return xmlDeviceSampleEvent;
		}

		#endregion Public Operations
	
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xmlDeviceUserControlEvent">Device User Control Event</param>
		public XmlDeviceUserControlEventHelper(string xmlDeviceUserControlEvent)
		{
			if (!string.IsNullOrEmpty(xmlDeviceUserControlEvent))
			{
				_xmlParser = new XMLParser(xmlDeviceUserControlEvent);
			}
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Gets Device Control Identifier
		/// </summary>
		public string DeviceUserControlId
		{
			get
			{
				var deviceUserControlId = string.Empty;

				try
				{
					if (null == _xmlParser)
					{
						return deviceUserControlId;
					}

					var attributeValues = _xmlParser.GetAttributes(QueryTemplate[0],
																   QueryTemplate[1]);
					// Only exactly one match counts; zero or several matches give an empty id.
					deviceUserControlId = (1 == attributeValues.Count) ? attributeValues[0] : string.Empty;
				}
				catch (Exception)
				{
					deviceUserControlId = string.Empty;
				}

				return deviceUserControlId;
			}
		}

		/// <summary>
		/// Gets a list of event properties
		/// </summary>
		public Dictionary<string, string> EventProperties
		{
			get
			{
				Dictionary<string, string> eventProperties = new Dictionary<string, string>();

				try
				{
					if (null != _xmlParser)
					{
						var names = _xmlParser.GetAttributes(QueryTemplate[6], QueryTemplate[3]);
						var values = _xmlParser.GetAttributes(QueryTemplate[6], QueryTemplate[4]);

						// Names and values are paired by position, and only when both lists have
						// the same length; otherwise the dictionary stays empty.
						if (names.Count == values.Count)
						{
							for (int i = 0; i < names.Count; i++)
							{
								eventProperties.Add(names[i], values[i]);
							}
						}
					}
				}
				catch (Exception)
				{
					// A repeated property name makes Add throw, so the caller gets an empty
					// dictionary rather than a partial one.
					eventProperties.Clear();
				}

				return eventProperties;
			}
		}

		#endregion Properties
	}
}
