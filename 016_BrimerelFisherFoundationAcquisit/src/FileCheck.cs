/*
 * Remembers one file's path and last-write time so that IsFileAltered can tell whether a given
 * file differs from the remembered one. Reset(string) records a file, and IsFileAltered compares
 * against that record.
 */
using System;
using System.IO;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    internal class FileCheck
    {
        public FileCheck()
        {
            Reset();
        }

        private string FilePath { get; set; }

        private DateTime LastWriteTime { get; set; }

        public bool IsFileAltered(string compareFile)
        {
            // A file that does not exist always counts as altered.
            var result = true;

            if (File.Exists(compareFile))
            {
                // A different path counts as altered even if both files have the same write time.
                result = LastWriteTime != File.GetLastWriteTime(compareFile) || FilePath != compareFile;
            }

            return result;
        }

        public void Reset()
        {
            FilePath = String.Empty;
            // After this reset, the empty path makes any existing file with a non-empty path
            // compare as altered.
            LastWriteTime = DateTime.Now;
        }

        public void Reset(string newFile)
        {
            if (File.Exists(newFile))
            {
                LastWriteTime = File.GetLastWriteTime(newFile);
                FilePath = newFile;
            }
            else
            {
                // A missing new file clears the record rather than keeping the previous one.
                Reset();
            }
        }
    }
}
