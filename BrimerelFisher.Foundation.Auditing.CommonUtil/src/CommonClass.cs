using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// Value, SQL and file helpers of the audit database layer.
    /// </summary>
    public static partial class CommonClass
    {
        private static readonly uint[] crcTable = MakeCrcTable();
        private static int timestampCounter;

        /// <summary>
        /// The text of a database value; null and DBNull give an empty string.
        /// </summary>
        public static string GetStringFromVariant(object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Makes an empty record set (a DataSet in the current culture) when none is given.
        /// The record limit is applied by the query itself.
        /// </summary>
        public static void CreateRecordSet(ref DataSet recordSet, long maxRecords)
        {
            if (recordSet == null)
            {
                recordSet = new DataSet { Locale = Thread.CurrentThread.CurrentCulture };
            }
        }

        /// <summary>
        /// Doubles single quotes so the text can stand inside a quoted SQL literal.
        /// </summary>
        public static string GetLegalSqlString(string text)
        {
            return text == null ? string.Empty : text.Replace("'", "''");
        }

        /// <summary>
        /// Joins an error onto the details gathered so far and returns the whole text.
        /// </summary>
        public static string BuildErrorString(ref string details, string error)
        {
            details = string.IsNullOrEmpty(details) ? error : details + Environment.NewLine + error;
            return details;
        }

        /// <summary>
        /// The CRC-32 of the file's contents; 0 when the file cannot be read. The file's
        /// reference number is returned through fileReference.
        /// </summary>
        public static long CalculateCrcForFile(string fileName, ref string fileReference, long clientProcessId)
        {
            try
            {
                uint crc = 0xFFFFFFFF;
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var buffer = new byte[65536];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            crc = crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                        }
                    }
                }
                GetFileReferenceNumber(fileName, ref fileReference, false);
                return (int)~crc;
            }
            catch (IOException)
            {
                return 0;
            }
            catch (UnauthorizedAccessException)
            {
                return 0;
            }
        }

        /// <summary>
        /// The file system's number for the file (its inode), which stays with the file
        /// through renames and moves on one volume. Empty when it cannot be read.
        /// </summary>
        public static void GetFileReferenceNumber(string fileName, ref string fileReference, bool keepFile)
        {
            fileReference = string.Empty;
            fileName = Path.GetFullPath(fileName.Replace('\\', Path.DirectorySeparatorChar));
            Type info = Type.GetType("Mono.Unix.UnixFileInfo, Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            if (info != null && File.Exists(fileName))
            {
                object file = Activator.CreateInstance(info, fileName);
                fileReference = Convert.ToString(info.GetProperty("Inode").GetValue(file, null), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A stamp that makes an interface object's (session's) name unique: the time, the
        /// process and a counter.
        /// </summary>
        public static void GetInterfaceObjTimestamp(ref string stamp)
        {
            stamp = DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + "_"
                + Process.GetCurrentProcess().Id + "_" + Interlocked.Increment(ref timestampCounter);
        }

        /// <summary>
        /// The current culture's long time pattern.
        /// </summary>
        public static string GetLocaleTimeFormatString()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
