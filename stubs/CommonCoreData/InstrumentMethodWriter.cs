// Stand-in for the instrument maker's data library (BrimerelFisher.CommonCore.Data): writing
// sections into an instrument method file. Only the members the suite calls. The method file is
// this stand-in's own form: a zip archive with, for each device section, the entries
// "<device>/Data" (the section's binary data) and "<device>/Text" (its text form).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>
    /// An instrument method file opened for writing device sections; Save writes it.
    /// </summary>
    public interface IInstrumentMethodWriter
    {
        bool HasError { get; }

        /// <summary>
        /// Adds or replaces the device's section; returns an error text, empty on success.
        /// </summary>
        string WriteSection(byte[] data, string text, string deviceName);

        bool Save();
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    public static class InstrumentMethodWriterFactory
    {
        /// <summary>
        /// A writer of the method file that keeps its existing sections; HasError when the file
        /// exists and is not a method file.
        /// </summary>
        public static IInstrumentMethodWriter CreateInstrumentMethodWriter(string fileName)
        {
            return new InstrumentMethodWriter(fileName);
        }
    }

    internal sealed class InstrumentMethodWriter : IInstrumentMethodWriter
    {
        private const string DataEntry = "/Data";

        private const string TextEntry = "/Text";

        private readonly string _fileName;

        private readonly SortedDictionary<string, byte[]> _entries = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);

        public InstrumentMethodWriter(string fileName)
        {
            _fileName = fileName;
            if (!File.Exists(fileName))
            {
                return;
            }
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(fileName))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        using (Stream stream = entry.Open())
                        using (var buffer = new MemoryStream())
                        {
                            stream.CopyTo(buffer);
                            _entries[entry.FullName] = buffer.ToArray();
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is IOException || exception is InvalidDataException || exception is UnauthorizedAccessException)
            {
                HasError = true;
            }
        }

        public bool HasError { get; private set; }

        public string WriteSection(byte[] data, string text, string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName) || deviceName.IndexOf('/') >= 0)
            {
                return "Invalid device section name: " + deviceName;
            }
            _entries[deviceName + DataEntry] = data ?? new byte[0];
            _entries[deviceName + TextEntry] = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return string.Empty;
        }

        public bool Save()
        {
            if (HasError)
            {
                return false;
            }
            try
            {
                using (var file = new FileStream(_fileName, FileMode.Create, FileAccess.Write))
                using (var archive = new ZipArchive(file, ZipArchiveMode.Create))
                {
                    foreach (KeyValuePair<string, byte[]> entry in _entries)
                    {
                        using (Stream stream = archive.CreateEntry(entry.Key).Open())
                        {
                            stream.Write(entry.Value, 0, entry.Value.Length);
                        }
                    }
                }
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
