// Stand-in for the instrument maker's data library (BrimerelFisher.CommonCore.Data): reading and
// writing sequence files. Only the members the suite calls. The file is this stand-in's own
// plain XML form: a Sequence element with the header (bracket type, tray configuration), twenty
// user column labels and one Sample element per row, each column an element of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>
    /// A sequence file opened for reading.
    /// </summary>
    public interface ISequenceFileAccess : IDisposable
    {
        Business.SequenceFileInfo Info { get; }

        List<Business.SampleInformation> Samples { get; }

        string GetUserColumnLabel(int index);
    }

    /// <summary>
    /// A sequence file opened, or being made, for writing; Save writes it.
    /// </summary>
    public interface ISequenceFileWriter : IDisposable
    {
        bool IsError { get; }

        string FileName { get; }

        BracketType Bracket { get; set; }

        string TrayConfiguration { get; set; }

        List<Business.SampleInformation> Samples { get; }

        void SetUserColumnLabel(int index, string label);

        bool Save();
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// A sequence file's header.
    /// </summary>
    public class SequenceFileInfo
    {
        public BracketType Bracket { get; set; }

        public string TrayConfiguration { get; set; }
    }

    public static class SequenceFileReaderFactory
    {
        /// <summary>
        /// The sequence file's content; null when the file is missing or not a sequence file.
        /// </summary>
        public static ISequenceFileAccess ReadFile(string fileName)
        {
            var file = new SequenceFile(fileName);
            return file.Load() ? file : null;
        }
    }

    public static class SequenceFileWriterFactory
    {
        /// <summary>
        /// A writer of the sequence file: with openExisting, of the file's current content (IsError
        /// when it cannot be read); else of a new, empty sequence under that name.
        /// </summary>
        public static ISequenceFileWriter CreateSequenceFileWriter(string fileName, bool openExisting)
        {
            var file = new SequenceFile(fileName);
            file.IsError = openExisting && !file.Load();
            return file;
        }
    }

    internal sealed class SequenceFile : ISequenceFileAccess, ISequenceFileWriter
    {
        private const int UserColumnCount = 20;

        internal static readonly PropertyInfo[] Columns = typeof(SampleInformation).GetProperties()
            .Where(property => property.CanWrite && property.GetSetMethod() != null).ToArray();

        private readonly string[] _labels = new string[UserColumnCount];

        public SequenceFile(string fileName)
        {
            FileName = fileName;
            Info = new SequenceFileInfo { TrayConfiguration = string.Empty };
            Samples = new List<SampleInformation>();
        }

        public string FileName { get; private set; }

        public bool IsError { get; set; }

        public SequenceFileInfo Info { get; private set; }

        public List<SampleInformation> Samples { get; private set; }

        public BracketType Bracket
        {
            get { return Info.Bracket; }
            set { Info.Bracket = value; }
        }

        public string TrayConfiguration
        {
            get { return Info.TrayConfiguration; }
            set { Info.TrayConfiguration = value; }
        }

        public string GetUserColumnLabel(int index)
        {
            return _labels[index] ?? string.Empty;
        }

        public void SetUserColumnLabel(int index, string label)
        {
            _labels[index] = label;
        }

        public bool Load()
        {
            try
            {
                XElement root = XDocument.Load(FileName).Root;
                if (root == null || root.Name != "Sequence")
                {
                    return false;
                }
                Info.Bracket = (BracketType)int.Parse((string)root.Attribute("Bracket"), CultureInfo.InvariantCulture);
                Info.TrayConfiguration = (string)root.Attribute("TrayConfiguration") ?? string.Empty;
                foreach (XElement label in root.Elements("UserLabel"))
                {
                    _labels[(int)label.Attribute("Index")] = label.Value;
                }
                foreach (XElement row in root.Elements("Sample"))
                {
                    var sample = new SampleInformation();
                    foreach (PropertyInfo column in Columns)
                    {
                        XElement value = row.Element(column.Name);
                        if (value != null)
                        {
                            column.SetValue(sample, FromText(value.Value, column.PropertyType));
                        }
                        else if (column.PropertyType == typeof(string))
                        {
                            // A text column the row leaves empty reads as empty text.
                            column.SetValue(sample, string.Empty);
                        }
                    }
                    foreach (XElement text in row.Elements("UserText"))
                    {
                        sample.UserText[(int)text.Attribute("Index")] = text.Value;
                    }
                    Samples.Add(sample);
                }
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException ||
                                              exception is System.Xml.XmlException || exception is FormatException ||
                                              exception is ArgumentException || exception is IndexOutOfRangeException)
            {
                return false;
            }
        }

        public bool Save()
        {
            var root = new XElement("Sequence",
                new XAttribute("Bracket", ((int)Info.Bracket).ToString(CultureInfo.InvariantCulture)),
                new XAttribute("TrayConfiguration", Info.TrayConfiguration ?? string.Empty));
            for (int i = 0; i < UserColumnCount; i++)
            {
                if (_labels[i] != null)
                {
                    root.Add(new XElement("UserLabel", new XAttribute("Index", i), _labels[i]));
                }
            }
            foreach (SampleInformation sample in Samples)
            {
                var row = new XElement("Sample");
                foreach (PropertyInfo column in Columns)
                {
                    object value = column.GetValue(sample);
                    if (value != null)
                    {
                        row.Add(new XElement(column.Name, ToText(value)));
                    }
                }
                for (int i = 0; i < sample.UserText.Length; i++)
                {
                    if (sample.UserText[i] != null)
                    {
                        row.Add(new XElement("UserText", new XAttribute("Index", i), sample.UserText[i]));
                    }
                }
                root.Add(row);
            }
            try
            {
                new XDocument(root).Save(FileName);
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void Dispose()
        {
        }

        internal static string ToText(object value)
        {
            return value is Enum ? Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)
                                 : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object FromText(string text, Type type)
        {
            return type.IsEnum ? Enum.ToObject(type, int.Parse(text, CultureInfo.InvariantCulture))
                               : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
