/*
 * Converts an AcquisitionSequence into a small XML string and reads values back from such a
 * string. CreateXmlSequence writes a SEQUENCE root holding the sequence id, file path, startup and
 * shutdown method names and the start-when-ready flag, with one SAMPLE child per sample holding
 * its id and raw file path. The constructor hands a non-empty string to XMLParser, and each
 * property then queries that parser with element paths and attribute names taken from the shared
 * QueryTemplate table. Every read catches exceptions and falls back to a default, so missing or
 * malformed input gives empty values instead of errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using BrimerelFisher.Foundation.Acquisition;


namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// Sample queue xml sequence data helper.
    /// It has two types of fixed queries to the struct.
    /// 1. sequence attribute starting with /SEQUENCE
    ///    which stands for the sequence's own attributes.
    /// 2. sample attribute. starting with /SEQUENCE/SAMPLE
    ///    for example:
    ///    <?xml version='1.0' encoding='UTF-8'?>
    ///<SEQUENCE Id="5c300dea-594e-46bd-abb5-6e1a3b316ef4"
    ///          SequenceFilePath="D:\Database\CIDMethods\CIDtest\CIDtest.sld"
    ///          StartMethod="D:\Database\CIDMethods\CIDtest\CIDtest.meth"
    ///          ShutdownMethod=""
    ///          StartWhenReady="True">
    ///  <SAMPLE Id="a577de2b-5286-4efb-af7a-3f13da74bef4"
    ///          RawFilePath="D:\Database\CIDMethods\CIDtest\Sample1.raw" />
    ///  <SAMPLE Id="b9ac1c00-af69-4752-9e58-203d9c7c2362"
    ///          RawFilePath="D:\Database\CIDMethods\CIDtest\Sample2.raw" />
    /// </SEQUENCE>
    /// 
    /// </summary>
    public class XmlSequenceHelper
    {
        #region constructor

        /// <summary>
        /// A null or empty string leaves _xmlParser null, which each property checks first and
        /// answers with its default; a non-empty string goes to XMLParser here, outside any try, so
        /// whatever that constructor throws reaches the caller.
        /// </summary>
        public XmlSequenceHelper(string xmlSequence)
        {
            if (string.IsNullOrEmpty(xmlSequence) == false)
            {
                _xmlParser = new XMLParser(xmlSequence);
            }
        }

        #endregion

        #region properties
        
        public Guid SequenceId
        {
            get
            {
                Guid sequenceid = Guid.Empty;
                try
                {
                    if (_xmlParser == null)
                    {
                        return sequenceid;
                    }

                    // QueryTemplate[0] is the /SEQUENCE path and [5] the Id attribute, so this
                    // reads the root's own id and not any sample id.
                    var tempLi = _xmlParser.GetAttributes(QueryTemplate[0], QueryTemplate[5]);

                    // Anything other than exactly one match gives Guid.Empty; a value that is not
                    // a valid Guid makes the Guid constructor throw, and the catch also turns that
                    // into Guid.Empty.
                    sequenceid = (tempLi.Count != 1) ? Guid.Empty : new Guid(tempLi[0]);
                }
                catch (Exception)
                {
                    sequenceid = Guid.Empty;
                }

                return sequenceid;
            }
        }

        public string SequenceFilePath
        {
            get
            {
                string sequencepath = string.Empty;

                try
                {
                    if (_xmlParser == null)
                    {
                        return sequencepath;
                    }

                    // [7] names SequenceFilePath; zero or several matches give an empty string.
                    var tempLi = _xmlParser.GetAttributes(QueryTemplate[0], QueryTemplate[7]);

                    sequencepath = (tempLi.Count != 1) ? string.Empty : tempLi[0];
                }
                catch (Exception)
                {
                    sequencepath = string.Empty;
                }

                return sequencepath;
            }
        }

        public string StartupMethod
        {
            get
            {
                string startupmethod;

                try
                {
                    if (_xmlParser == null)
                    {
                        return string.Empty;
                    }

                    // [8] is the StartMethod attribute, which CreateXmlSequence fills from the
                    // startup sample's instrument method file name.
                    var tempLi = _xmlParser.GetAttributes(QueryTemplate[0], QueryTemplate[8]);

                    startupmethod = (tempLi.Count != 1) ? string.Empty : Convert.ToString(tempLi[0]);
                }
                catch (Exception)
                {
                    startupmethod = string.Empty;
                }

                return startupmethod;
            }
        }

        /// <summary>
        /// Unlike the other reads, this defaults to true, both when there is no parser and when
        /// reading fails.
        /// </summary>
        public bool StartWhenReady
        {
            get
            {
                bool boolValue;

                try
                {
                    if (_xmlParser == null)
                    {
                        return true;
                    }

                    var tempLi = _xmlParser.GetAttributes(QueryTemplate[0], QueryTemplate[10]);

                    // No count check here: with several matches the first is used, and with none,
                    // tempLi[0] throws and the catch yields true, as does a value that is not a
                    // Boolean string.
                    boolValue = Convert.ToBoolean(tempLi[0]);
                }
                catch (Exception)
                {
                    boolValue = true;
                }

                return boolValue;
            }
        }

        public string ShutdownMethod
        {
            get
            {
                string shutdownmethod;

                try
                {
                    if (_xmlParser == null)
                    {
                        return string.Empty;
                    }

                    // [9] names ShutdownMethod, written from the shutdown sample; zero or several
                    // matches give an empty string.
                    var tempLi = _xmlParser.GetAttributes(QueryTemplate[0], QueryTemplate[9]);

                    shutdownmethod = (tempLi.Count != 1) ? string.Empty : Convert.ToString(tempLi[0]);
                }
                catch (Exception)
                {
                    shutdownmethod = string.Empty;
                }

                return shutdownmethod;
            }
        }


        /// <summary>
        /// A new dictionary is built on every get, so changes a caller makes to the returned
        /// dictionary do not affect later reads.
        /// </summary>
        public Dictionary<Guid, string> SampleInfos
        {
            get
            {
                var sampleInfos = new Dictionary<Guid, string>();

                try
                {
                    if (_xmlParser != null)
                    {
                        // Ids and raw file paths of the SAMPLE children come from two separate
                        // queries and are paired by position, e.g. ids [a, b] with paths [p1, p2]
                        // give a to p1 and b to p2.
                        var sampleIds = _xmlParser.GetAttributes(QueryTemplate[1], QueryTemplate[5]);
                        var rawFilePaths = _xmlParser.GetAttributes(QueryTemplate[1], QueryTemplate[3]);

                        // If the counts differ, as when a sample lacks RawFilePath, positions no
                        // longer line up, so no pairs are added and the result is empty.
                        if (sampleIds.Count == rawFilePaths.Count)
                        {
                            for (int ii = 0; ii < sampleIds.Count; ii++)
                            {
                                sampleInfos.Add(new Guid(sampleIds[ii]), rawFilePaths[ii]);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A duplicate sample id (Add throws) or an unparsable Guid discards everything
                    // read so far, so the result holds either all samples or none.
                    sampleInfos.Clear();
                }

                return sampleInfos;
            }
        }

        #endregion

        #region creator

        /// <summary>
        /// Returns an empty string for a null sequence or for any exception while building, so
        /// callers should treat an empty result as failure.
        /// </summary>
        public static string CreateXmlSequence(AcquisitionSequence sequence)
        {
            // Create Xml sequence.
            var xmlSequence = string.Empty;

            try
            {
                if (sequence == null)
                {
                    return xmlSequence;
                }

                var xdoc = new XmlDocument();

                var rootNode = xdoc.CreateElement(QueryTemplate[4]);

                // Add sequence attribute
                var sequenceAttrId = xdoc.CreateAttribute(QueryTemplate[5]);
                sequenceAttrId.Value = sequence.Id.ToString();
                rootNode.SetAttributeNode(sequenceAttrId);

                var sequenceAttrPath = xdoc.CreateAttribute(QueryTemplate[7]);
                // AcquisitionParameters is dereferenced without a check; if it is null, the
                // exception lands in the catch and the result is empty.
                sequenceAttrPath.Value = sequence.AcquisitionParameters.WorkingSequenceFileName;
                rootNode.SetAttributeNode(sequenceAttrPath);

                // obtain start up/shut down info from sample.
                string startup = string.Empty;
                string shutDown = string.Empty;
                // When several samples are marked, the last one wins; a sample flagged as both
                // startup and shutdown counts only as startup because of the else.
                foreach (AcquisitionSample sample in sequence.AcquisitionSamples)
                {
                    if (sample == null)
                    {
                        continue;
                    }

                    if(sample.IsStartUpMethod)
                    {
                        startup = sample.InstrumentMethodFileName;
                    }
                    else if(sample.IsShutDownMethod)
                    {
                        shutDown = sample.InstrumentMethodFileName;
                    }

                }

                var sequenceAttrStartupMethod = xdoc.CreateAttribute(QueryTemplate[8]);
                sequenceAttrStartupMethod.Value = startup;
                rootNode.SetAttributeNode(sequenceAttrStartupMethod);

                var sequenceAttrShutdownMethod = xdoc.CreateAttribute(QueryTemplate[9]);
                sequenceAttrShutdownMethod.Value = shutDown;
                rootNode.SetAttributeNode(sequenceAttrShutdownMethod);

                var sequenceAttrStartWhenReady = xdoc.CreateAttribute(QueryTemplate[10]);
                sequenceAttrStartWhenReady.Value = sequence.AcquisitionParameters.ShouldStartWhenReady.ToString();
                rootNode.SetAttributeNode(sequenceAttrStartWhenReady);

               // XmlDocument allows only one document element, so every SAMPLE node below is
               // appended under this root, not under the document.
               xdoc.AppendChild(rootNode);
               foreach (AcquisitionSample sample in sequence.AcquisitionSamples)
               {
                   // Add sample.
                   var sampleNode = xdoc.CreateElement(QueryTemplate[2]);

                   // Each SAMPLE gets Id first, then RawFilePath, the two attributes that
                   // SampleInfos reads back.
                   var sampleAttrId = xdoc.CreateAttribute(QueryTemplate[5]);
                   sampleAttrId.Value = sample.Id.ToString();

                   var sampleSeqFilePath = xdoc.CreateAttribute(QueryTemplate[3]);
                   sampleSeqFilePath.Value = sample.RawFileNameFull;

                   sampleNode.Attributes.Append(sampleAttrId);
                   sampleNode.Attributes.Append(sampleSeqFilePath);
                       
                   rootNode.AppendChild(sampleNode);

                   // OuterXml of a document with no declaration node has no XML declaration, so
                   // QueryTemplate[6] prefixes one; because this runs inside the loop, the last
                   // pass, covering every sample, supplies the result, and a sequence with no
                   // samples returns an empty string.
                   xmlSequence = string.Format(CultureInfo.InvariantCulture, QueryTemplate[6], xdoc.OuterXml);
               }
            }
            catch (Exception )
            {
                xmlSequence = string.Empty;
            }

            return xmlSequence;
        }

        #endregion

        #region fields

        /// <summary>
        /// Set once in the constructor; null when the input string was null or empty.
        /// </summary>
        private readonly XMLParser _xmlParser;

        /// <summary>
        /// Entries are used by index throughout: 0 and 1 are element paths for reading, 2 and 4 are
        /// element names for writing, 3, 5 and 7 to 10 are attribute names shared by reading and
        /// writing, and 6 is the output format string, so reordering entries changes both the
        /// written XML and the queries.
        /// </summary>
        private static readonly string[] QueryTemplate =
        {
            "/SEQUENCE",
            "/SEQUENCE/SAMPLE",
            "SAMPLE",
            "RawFilePath",
            "SEQUENCE",
            "Id",
            "<?xml version='1.0' encoding='UTF-8'?>{0}",
            "SequenceFilePath",
            "StartMethod",
            "ShutdownMethod",
            "StartWhenReady"
        };

        #endregion
    }
}
