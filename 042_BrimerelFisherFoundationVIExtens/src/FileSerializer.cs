/*
 * Writes a byte array to a file and reads a whole file back into a byte array. Each FileStream is
 * closed in a finally block. Exceptions from opening, writing or reading still reach the caller.
 */
#region Using Directives

using System;
using System.IO;

#endregion

namespace BrimerelFisher.Foundation.VIExtension {
#region Public Class - FileSerializer

  public class FileSerializer {

  #region Public Static Methods

    /// <summary>
    /// Returns false without touching the disk when the path is empty or the array is empty.
    /// FileMode.Create replaces any existing file.
    /// </summary>
    public static bool ToFile (string filePath, byte[] stream) {
      FileStream fileStream = null;
      bool ret = false;
      try {
        if (!string.IsNullOrEmpty(filePath) && stream.Length > 0) {
          fileStream = new FileStream (filePath, FileMode.Create);
          fileStream.Write (stream, 0, stream.Length);
          ret = true;
        }
      } finally {
        if (fileStream != null) {
          fileStream.Close ();
        }
      }

      return ret;
    }

    /// <summary>
    /// Returns null when the path is empty or the file does not exist. The buffer is sized to the
    /// file length, and Convert.ToInt32 throws for files longer than int.MaxValue bytes.
    /// </summary>
    public static byte [] ToStream (string filePath) {
      FileStream fileStream = null;
      byte [] ret = null;
      try {
        if (!string.IsNullOrEmpty (filePath) && File.Exists (filePath)) {
          fileStream = new FileStream (filePath, FileMode.Open, FileAccess.Read);
          ret = new byte [fileStream.Length];
          fileStream.Read (ret, 0, Convert.ToInt32 (fileStream.Length));
        }
      } finally {
        if (fileStream != null) {
          fileStream.Close ();
        }
      }
      return ret;
    }
  #endregion

  }
#endregion
}
