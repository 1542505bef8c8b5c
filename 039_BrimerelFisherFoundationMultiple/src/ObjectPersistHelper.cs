using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// Keeps a serializable object in a file and reads it back.
    /// </summary>
    public static class ObjectPersistHelper
    {
        /// <summary>
        /// Writes the object to the file; false when it cannot be written.
        /// </summary>
        public static bool ObjectToFile(object value, string filePath)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    new BinaryFormatter().Serialize(stream, value);
                }
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is SerializationException)
            {
                return false;
            }
        }

        /// <summary>
        /// The object kept in the file; null when it cannot be read.
        /// </summary>
        public static object FileToObject(string filePath)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    return new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is SerializationException)
            {
                return null;
            }
        }
    }
}
