// Stand-in for an INTAMS processor, the COM object (found by its ProgID) that decides after each
// sample how a running sequence changes. Its processing data is a plain text of rules, one a line:
//     <row>: <COMMAND> <row index> [<insert after>] [<field>=<value> ...]
// After sample <row> completes, SequenceOperationList[row, "/FormatCmdsInXML"] gives that row's
// rules as the operation list 031 reads (List/Operation with Command, RowIndex, InsertAfter, and
// the fields: Name, Id, Type, CalLevel, Vial, InjVol, Weight, Volume, ISTDAmount, CdFactor, BarCode,
// BarCodeStatus under Sample; Path, Meth, Raw, Calib, Inst under File; UText1..UText20 under User;
// Comment). COMMAND is DELETE, INSERT, MODIFY or DUPROW; values have no spaces.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace IntamsProcessorStandIn
{
    [ProgId("StandIn.IntamsProcessor")]
    public class StandInIntamsProcessor
    {
        private static readonly string[] SampleFields = { "Name", "Id", "Type", "CalLevel", "Vial", "InjVol", "Weight", "Volume", "ISTDAmount", "CdFactor", "BarCode", "BarCodeStatus" };

        private static readonly string[] FileFields = { "Path", "Meth", "Raw", "Calib", "Inst" };

        private string[] _rules = new string[0];

        /// <summary>
        /// Takes the sequence's processing data (the rules); the other arguments name the sequence.
        /// </summary>
        public void InitializeSequence(string sequenceName, int submissionId, object processingData, string progId, string[] devices, int deviceCount)
        {
            _rules = (processingData as string ?? string.Empty).Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
        }

        /// <summary>
        /// The operations for the sequence after its 1-based row completed, in the format asked for.
        /// </summary>
        [IndexerName("SequenceOperationList")]
        public string this[int row, string format]
        {
            get
            {
                if (format != "/FormatCmdsInXML")
                {
                    throw new ArgumentException("Unknown format " + format, "format");
                }
                var list = new XElement("List", new XAttribute("Version", "1"));
                foreach (string rule in _rules.Where(rule => rule.Split(':')[0].Trim() == row.ToString()))
                {
                    string[] words = rule.Substring(rule.IndexOf(':') + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var operation = new XElement("Operation", new XAttribute("Index", list.Elements().Count() + 1),
                        new XElement("Command", words[0]), new XElement("RowIndex", words[1]));
                    if (words.Length > 2 && !words[2].Contains("="))
                    {
                        operation.Add(new XElement("InsertAfter", words[2]));
                    }
                    foreach (string[] field in words.Skip(2).Where(word => word.Contains("=")).Select(word => word.Split(new[] { '=' }, 2)))
                    {
                        string group = SampleFields.Contains(field[0]) ? "Sample" : FileFields.Contains(field[0]) ? "File" : field[0].StartsWith("UText") ? "User" : null;
                        XElement parent = group == null ? operation : operation.Element(group) ?? new XElement(group);
                        parent.Add(new XElement(field[0], field[1]));
                        if (parent.Parent == null && parent != operation)
                        {
                            operation.Add(parent);
                        }
                    }
                    list.Add(operation);
                }
                return list.ToString(SaveOptions.DisableFormatting);
            }
        }
    }
}
