using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Compresses text into a Base64 string of its GZip-compressed UTF-8 bytes, and back. Empty or
    /// null text stays empty.
    /// </summary>
    public static class StringCompressor
    {
        public static string Compress(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            using (var buffer = new MemoryStream())
            {
                using (var zip = new GZipStream(buffer, CompressionMode.Compress))
                {
                    zip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(buffer.ToArray());
            }
        }

        public static string Decompress(string compressedText)
        {
            if (string.IsNullOrEmpty(compressedText))
            {
                return string.Empty;
            }
            using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(compressedText)), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
