using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// Encapsulate the DOM operation for XML.
    /// </summary>
    public class XMLParser
    {
        #region Enum

        /// <summary>
        /// BODY treats the input string as XML text; FILEPATH treats it as the path of an XML file.
        /// </summary>
        public enum eXMLType { BODY, FILEPATH }

        #endregion

        #region Member variables

        /// <summary>
        /// Stays null when the input is null or empty, or names a file that does not exist. Every
        /// query method dereferences it, so callers check IsValidXML first.
        /// </summary>
        protected XPathDocument _xPathDocument; // The document content for XML

        #endregion

		#region Public functions

        /// <summary>
        /// True once a document was built. Malformed XML throws from the constructor instead of
        /// making this false.
        /// </summary>
        public bool IsValidXML()
		{
            return (null == _xPathDocument) ? false : true;
        }

        /// <summary>
        /// Initialize XPathDocument by specified xml type and string.
        /// </summary>
        /// <param name="xmlType"></param>
        /// <param name="inputString"></param>
        public XMLParser(eXMLType xmlType, string inputString)
        {
            // Null or empty input leaves the document null rather than throwing.
            if (!string.IsNullOrEmpty(inputString))
            {
                switch (xmlType)
                {
                    // parameter string is the filepath of this XML
                    case eXMLType.FILEPATH:
                        {
                            // A missing file leaves the document null. An existing but malformed
                            // file still throws XmlException.
                            if (File.Exists(inputString))
                                _xPathDocument = new XPathDocument(inputString);
                        } break;

                    // parameter string is the body content of this XML
                    case eXMLType.BODY:
                        {
                            _xPathDocument = new XPathDocument(new StringReader(inputString));
                        } break;

                    default: break;
                }
            }
        }

        // To get the text contents of the element that specified by Xpath
        public string GetElement(string nodePath)
        {
            string ret = null;

            // Throws NullReferenceException when construction produced no document.
            XPathNavigator xPathNavigator = _xPathDocument.CreateNavigator();

            XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(nodePath);

            // Only the first matching node is read and later matches are ignored. No match returns
            // null, and a match with no text returns an empty string, so callers can tell absent
            // from blank. Value joins the text of the node and all its descendants.
            if (xPathNodeIterator.MoveNext())
                ret = (xPathNodeIterator.Current.Value.Length == 0) ? string.Empty : xPathNodeIterator.Current.Value;

            return ret;
        }

        /// <summary>
        /// To get the value of an attribute that specified by the XML path and the value of selected element.
        /// To query the value belongs to the specified element, you can provide its corresponding value; otherwise,
        /// the first found attribute that specified by the XML path and attribute name will be returned.
        /// </summary>
        /// <param name="nodePath"></param>
        /// <param name="elementValue"></param>
        /// <param name="attributeName"></param>
        public string GetAttribute(string nodePath, string elementValue, string attributeName)
        {
            XPathNavigator xPathNavigator      = _xPathDocument.CreateNavigator();
            XPathNodeIterator xPathNodeIterator    = xPathNavigator.Select(nodePath);
            bool isSpecifiedElementValue       = false;

            // A null or empty elementValue turns the value filter off, so the first node that
            // carries the attribute wins.
            if ((null != elementValue) && (0 < elementValue.Length))
                isSpecifiedElementValue = true;

            // find every coming element nodes
            while (xPathNodeIterator.MoveNext())
            {
                // CompareTo uses a culture-sensitive comparison, not plain ordinal equality; the
                // attribute name checks below work the same way.
                if (!isSpecifiedElementValue || (0 == xPathNodeIterator.Current.Value.CompareTo(elementValue)))
                {
                    // To query all attributes belong to the element node that we found! -- xPathNodeIterator.Current.MoveToFirstAttribute & xPathNodeIterator.Current.MoveToNextAttribute
                    // -- XPathNodeIterator can not handle this! It will make the runtime ERROR -- Collection was modified; enumeration operation may not execute!!!
                    // -- For more information, visit ->  http://support.microsoft.com/kb/955390
                    // -- So, we have to clone an awared XPathNavigator to handle the iteration of attributes belong to the element node!!!
                    XPathNavigator xPathNavigatorClone = xPathNodeIterator.Current.Clone();

                    // To query all attributes of current element node...
                    if (xPathNavigatorClone.MoveToFirstAttribute())
                    {
                        // check the name of attribute        
                        if (0 == xPathNavigatorClone.Name.CompareTo(attributeName))
                            return xPathNavigatorClone.Value;

                        // Check the remaining attributes
                        while (xPathNavigatorClone.MoveToNextAttribute())
                        {
                            if (0 == xPathNavigatorClone.Name.CompareTo(attributeName))
                                return xPathNavigatorClone.Value;
                        }
                    }
                }
            }

            // Null means no selected node carried the attribute.
            return null;
        }

        /// <summary>
        /// To get all values of the attribute that specified by the XML path. If successfully, it will return a List<string> object; Otherwise, null will be returned.
        /// </summary>
        /// <param name="nodePath"></param>
        /// <param name="attributeName"></param>
        public List<string> GetAttributes(string nodePath, string attributeName)
        {
            // The list stays null until the first match, so an empty result comes back as null
            // rather than an empty list.
            List<string> values             = null;
            XPathNavigator xPathNavigator   = _xPathDocument.CreateNavigator();
            XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(nodePath);
                
            // find every coming element nodes
            while (xPathNodeIterator.MoveNext())
            {
                // To query all attributes belong to the element node that we found! -- xPathNodeIterator.Current.MoveToFirstAttribute & xPathNodeIterator.Current.MoveToNextAttribute
                // -- XPathNodeIterator can not handle this! It will make the runtime ERROR -- Collection was modified; enumeration operation may not execute!!!
                // -- For more information, visit ->  http://support.microsoft.com/kb/955390
                // -- So, we have to clone an awared XPathNavigator to handle the iteration of attributes belong to the element node!!!
                XPathNavigator xPathNavigatorClone = xPathNodeIterator.Current.Clone();

                // To query all attributes of current element node...
                if (xPathNavigatorClone.MoveToFirstAttribute())
                {
                    // check the name of attribute        
                    if (0 == xPathNavigatorClone.Name.CompareTo(attributeName))
                    {
                        if (null == values)  
                            values = new List<string>();

                        values.Add(xPathNavigatorClone.Value);
                    }

                    // Check the remaining attributes
                    while (xPathNavigatorClone.MoveToNextAttribute())
                    {
                        if (0 == xPathNavigatorClone.Name.CompareTo(attributeName))
                        {
                            if (null == values)
                                values = new List<string>();

                            values.Add(xPathNavigatorClone.Value);
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Nodes with empty text are skipped. The result is null when nothing non-empty matched and
        /// never an empty list; for example, three matches with one empty give a list of two.
        /// </summary>
        public List<string> GetElements(string nodePath)
        {
            List<string> ret = new List<string>();

            XPathNavigator xPathNavigator = _xPathDocument.CreateNavigator();
            XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(nodePath);

            while (xPathNodeIterator.MoveNext())
            {
                if (0 < xPathNodeIterator.Current.Value.Length)
                {
                    ret.Add(xPathNodeIterator.Current.Value);
                }
            }

            if (0 != ret.Count)
                return ret;

            return null;
        }
		
		#endregion
    }
}
