namespace BrimerelFisher.Foundation.Acquisition
{
    #region using statements

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.XPath;

    #endregion using statements

    /// <summary>
    /// Helper reading element and attribute values from an XML string.
    /// </summary>
    public class XMLParser
    {

        /// <summary>
        /// Stays null when the constructor received a null or empty string. The Get methods
        /// dereference it, so they throw NullReferenceException in that case.
        /// </summary>
        protected XPathDocument _xPathDocument;

        /// <summary>
        /// Malformed XML already throws in the constructor, so false here only means the input was
        /// null or empty. Call this before the Get methods.
        /// </summary>
        public bool IsValidXML()
        {
            if (null == _xPathDocument)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Constructor that store the XML string into XPathDocument
        /// </summary>
        /// <param name="inputString">XML string</param>
        public XMLParser(string inputString)
        {
            // XPathDocument throws XmlException on malformed input, so construction fails instead
            // of leaving a null document.
            if (!string.IsNullOrEmpty(inputString))
            {
                _xPathDocument = new XPathDocument(new StringReader(inputString));
            }
        }

        /// <summary>
        /// Returns null when nothing matches and an empty string when the first match has no text.
        /// For an element, the value is the concatenated text of all its descendants.
        /// </summary>
        public string GetElement(string nodePath)
        {
            XPathNavigator xPathNavigator = _xPathDocument.CreateNavigator();
            XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(nodePath);

            return xPathNodeIterator.MoveNext()
                       ? xPathNodeIterator.Current.Value.Length == 0 ? string.Empty : xPathNodeIterator.Current.Value
                       : null;
        }

        /// <summary>
        /// Get the attribute value based on node path and attribute name.
        /// </summary>
        /// <param name="nodePath">Node path</param>
        /// <param name="elementValue">Element value to match; null or empty to match any element</param>
        /// <param name="attributeName">Attribute Name</param>
        /// <returns>Attribute value under the specific node path having the attribute name.
        /// Return string empty if not found.</returns>
        public string GetAttribute(string nodePath, string elementValue, string attributeName)
        {
            // Returns the attribute from the first node, in document order, that passes the value
            // filter and carries the attribute. Returns an empty string, not null, when nothing is
            // found.
            XPathNavigator xPathNavigator = _xPathDocument.CreateNavigator();
            XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(nodePath);

            bool matchtingElementValueMandated = false;
            //If the elementValue is set, then the scan will be in match elementName and attributeName;
            //if the elementValue is NOT set, then the scan will be based on attributeName only.
            if (null != elementValue &&
                0 < elementValue.Length)
            {
                matchtingElementValueMandated = true;
            }

            while (xPathNodeIterator.MoveNext())
            {
                // String.CompareTo uses a culture-sensitive comparison, so the value match follows
                // the current culture's rules rather than ordinal equality.
                if (!matchtingElementValueMandated ||
                    (0 == xPathNodeIterator.Current.Value.CompareTo(elementValue)))
                {
                    // The clone is moved onto the attributes, so the iterator's Current stays on
                    // the element and MoveNext keeps working.
                    XPathNavigator xPathNavigatorAttribute = xPathNodeIterator.Current.Clone();
                    // The first attribute is tested here and the rest in the loop below; together
                    // they cover every attribute. Names compare as qualified names, so a prefix
                    // must match as well.
                    if (true == xPathNavigatorAttribute.MoveToFirstAttribute() &&
                        0 == xPathNavigatorAttribute.Name.CompareTo(attributeName))
                    {
                        return xPathNavigatorAttribute.Value;
                    }

                    while (xPathNavigatorAttribute.MoveToNextAttribute())
                    {
                        if (0 == xPathNavigatorAttribute.Name.CompareTo(attributeName))
                        {
                            return xPathNavigatorAttribute.Value;
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get a list of attribute values based on the node path.
        /// </summary>
        /// <param name="nodePath">Node Path</param>
        /// <param name="attributeName">Attribute Name</param>
        /// <returns>A list of string specifying the attribute values under the node path.</returns>
        public List<string> GetAttributes(string nodePath, string attributeName)
        {
            // Collects one value from every matched node that carries the attribute; well-formed
            // XML cannot repeat an attribute on one node. No match gives an empty list, not null.
            List<string> attributes = new List<string>();

            XPathNavigator xPathNavigator = _xPathDocument.CreateNavigator();
            XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(nodePath);

            while (xPathNodeIterator.MoveNext())
            {
                // The clone keeps the iterator's position intact while walking the attributes.
                XPathNavigator xPathNavigatorAttribute = xPathNodeIterator.Current.Clone();
                if (true == xPathNavigatorAttribute.MoveToFirstAttribute() &&
                    0 == xPathNavigatorAttribute.Name.CompareTo(attributeName))
                {
                    attributes.Add(xPathNavigatorAttribute.Value);
                }

                while (xPathNavigatorAttribute.MoveToNextAttribute())
                {
                    if (0 == xPathNavigatorAttribute.Name.CompareTo(attributeName))
                    {
                        attributes.Add(xPathNavigatorAttribute.Value);
                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// Get a list of node values under the node path.
        /// </summary>
        /// <param name="nodePath"></param>
        /// <returns></returns>
        public List<string> GetElements(string nodePath)
        {
            List<string> elements = new List<string>();

            XPathNavigator xPathNavigator = _xPathDocument.CreateNavigator();
            XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(nodePath);

            while (xPathNodeIterator.MoveNext())
            {
                // Matches with empty text are left out, so the list can be shorter than the number
                // of matched nodes.
                if (0 < xPathNodeIterator.Current.Value.Length)
                {
                    elements.Add(xPathNodeIterator.Current.Value);
                }
            }

            return elements;
        }
    }
}
