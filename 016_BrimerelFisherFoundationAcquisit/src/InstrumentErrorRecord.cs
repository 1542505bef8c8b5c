/*
 * Defines one instrument error entry and a collection of them, with a reader that builds the
 * collection from XML text. Deserialize walks each InstrumentErrorRecord element through a subtree
 * reader and fills fields from child elements. Those elements must come in the order the code asks
 * for them. Text that fails to parse leaves its field at the default, and input without records
 * yields null rather than an empty collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    [Serializable]
    public class InstrumentErrorRecord
    {
        public DateTime DateTime { get; set; }
        public string ComputerName { get; set; }
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public string ApplicationName { get; set; }
        public string InstrumentName { get; set; }
        public int ErrorCode { get; set; }
        public int ErrorSeverity { get; set; }
        /// <summary>
        /// Read from an element named DeviceVIState, spelled differently from this property.
        /// </summary>
        public int DeviceViState { get; set; }
        public double TimeOffset { get; set; }
        public string ErrorString { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }

    [Serializable]
    public class InstrumentErrorCollection : CollectionBase, IEnumerable<InstrumentErrorRecord>
    {
        public int Add(InstrumentErrorRecord record)
        {
            return List.Add(record);
        }

        public InstrumentErrorRecord this[int index]
        {
            get { return (InstrumentErrorRecord)InnerList[index]; }
        }

        /// <summary>
        /// Typed enumeration over the same inner list, casting each stored object to
        /// InstrumentErrorRecord.
        /// </summary>
        public IEnumerator<InstrumentErrorRecord> GetEnumerator()
        {
            foreach (var item in InnerList)
            {
                yield return (InstrumentErrorRecord)item;
            }
        }

        public static InstrumentErrorCollection Deserialize(string xmlRecords)
        {
            InstrumentErrorCollection collection = new InstrumentErrorCollection();
            using (StringReader reader = new StringReader(xmlRecords))
            {
                var xmlReader = System.Xml.XmlReader.Create(reader);

                // Skips any XML declaration, whitespace or comments before the root; the root's
                // name itself is not checked.
                xmlReader.MoveToContent(); // first node should be <InstrumentErrorCollection>
                // Searches forward in document order, so InstrumentErrorRecord elements at any
                // depth are picked up.
                while (xmlReader.ReadToFollowing("InstrumentErrorRecord"))
                {
                    InstrumentErrorRecord record = new InstrumentErrorRecord();
                    // The subtree reader stops at the end of this record, so a field lookup cannot
                    // run into the next record.
                    XmlReader subReader = xmlReader.ReadSubtree();
                    string strValue;
                    // ReadToFollowing only moves forward. If DateTime is missing, the subtree
                    // reader reaches its end and every later field in this record stays unset; the
                    // same holds for each field below. A field placed before one already read is
                    // passed over.
                    if (subReader.ReadToFollowing("DateTime"))
                    {
                        strValue = subReader.ReadString();
                        double d;
                        // A plain number is taken as an OLE Automation date in the invariant
                        // culture, so "1.5" means noon one day after the OA base date. Anything
                        // else falls to DateTime.TryParse with the current culture, and if both
                        // fail the field stays DateTime.MinValue.
                        if (double.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
                        {
                            record.DateTime = System.DateTime.FromOADate(d);
                        }
                        else
                        {
                            DateTime time;
                            if (System.DateTime.TryParse(strValue, out time))
                            {
                                record.DateTime = time;
                            }
                        }
                    }

                    if (subReader.ReadToFollowing("ComputerName"))
                    {
                        record.ComputerName = subReader.ReadString();
                    }
                    if (subReader.ReadToFollowing("UserName"))
                    {
                        record.UserName = subReader.ReadString();
                    }
                    if (subReader.ReadToFollowing("UserFullName"))
                    {
                        record.UserFullName = subReader.ReadString();
                    }
                    if (subReader.ReadToFollowing("ApplicationName"))
                    {
                        record.ApplicationName = subReader.ReadString();
                    }
                    if (subReader.ReadToFollowing("InstrumentName"))
                    {
                        record.InstrumentName = subReader.ReadString();
                    }
                    if (subReader.ReadToFollowing("ErrorCode"))
                    {
                        strValue = subReader.ReadString();
                        int i;
                        // int.TryParse uses the current culture; text such as "abc" leaves
                        // ErrorCode at 0.
                        if (int.TryParse(strValue, out i))
                        {
                            record.ErrorCode = i;
                        }
                    }
                    if (subReader.ReadToFollowing("ErrorSeverity"))
                    {
                        strValue = subReader.ReadString();
                        int i;
                        if (int.TryParse(strValue, out i))
                        {
                            record.ErrorSeverity = i;
                        }
                    }
                    if (subReader.ReadToFollowing("DeviceVIState"))
                    {
                        strValue = subReader.ReadString();
                        int i;
                        if (int.TryParse(strValue, out i))
                        {
                            record.DeviceViState = i;
                        }
                    }
                    if (subReader.ReadToFollowing("TimeOffset"))
                    {
                        strValue = subReader.ReadString();
                        double d;
                        // Invariant culture with thousands separators allowed, so "1,234.5" reads
                        // as 1234.5.
                        if (double.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
                        {
                            record.TimeOffset = d;
                        }
                    }
                    if (subReader.ReadToFollowing("ErrorString"))
                    {
                        record.ErrorString = subReader.ReadString();
                    }
                    if (subReader.ReadToFollowing("FileName"))
                    {
                        record.FileName = subReader.ReadString();
                    }
                    if (subReader.ReadToFollowing("FilePath"))
                    {
                        record.FilePath = subReader.ReadString();
                    }
                    // Closing the subtree reader leaves the outer reader at the end of this
                    // record, ready to search for the next one.
                    subReader.Close();

                    collection.Add(record);
                }
                xmlReader.Close();
                reader.Close();
            }

            // Empty results return null, so callers must check for null rather than Count.
            if (0 < collection.Count)
            {
                return collection;
            }

            return null;
        }
    }
}
