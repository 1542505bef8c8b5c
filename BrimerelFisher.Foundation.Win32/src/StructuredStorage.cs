// Stand-in for OLE structured storage (ole32's StgOpenStorage and IStorage), a Windows host that
// Mono lacks. A method file here is the data library stand-in's form (stubs/CommonCoreData): a zip
// archive whose entries "<device>/Data" and "<device>/Text" hold each device's section, so a
// storage is a folder of that archive. Only what the suite calls: opening a file and its
// sub-storages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.Win32
{
    /// <summary>
    /// Access modes of a storage; the values are ole32's.
    /// </summary>
    [Flags]
    public enum STGM
    {
        STGM_READ = 0x0,
        STGM_SHARE_EXCLUSIVE = 0x10,
        STGM_SHARE_DENY_WRITE = 0x20
    }

    /// <summary>
    /// A storage: a folder of a structured storage file.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Opens the sub-storage of that name; throws a COMException (STG_E_FILENOTFOUND) when
        /// there is none.
        /// </summary>
        void OpenStorage(string pwcsName, IStorage pstgPriority, STGM grfMode, string[] snbExclude, int reserved, out IStorage ppstg);
    }

    public static class OLE32
    {
        public const int STG_E_FILENOTFOUND = unchecked((int)0x80030002);

        public const int STG_E_FILEALREADYEXISTS = unchecked((int)0x80030050);

        /// <summary>
        /// Opens the file's root storage: S_OK, STG_E_FILENOTFOUND when the file is missing,
        /// STG_E_FILEALREADYEXISTS when it is not a storage file (ppstgOpen is then null).
        /// </summary>
        public static int StgOpenStorage(string pwcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, int reserved, out IStorage ppstgOpen)
        {
            ppstgOpen = null;
            if (!File.Exists(pwcsName))
            {
                return STG_E_FILENOTFOUND;
            }
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(pwcsName))
                {
                    ppstgOpen = new ArchiveStorage(archive.Entries.Select(entry => entry.FullName).ToList(), string.Empty);
                }
                return 0;
            }
            catch (InvalidDataException)
            {
                return STG_E_FILEALREADYEXISTS;
            }
        }

        private sealed class ArchiveStorage : IStorage
        {
            private readonly List<string> _entries;

            private readonly string _path;

            public ArchiveStorage(List<string> entries, string path)
            {
                _entries = entries;
                _path = path;
            }

            public void OpenStorage(string pwcsName, IStorage pstgPriority, STGM grfMode, string[] snbExclude, int reserved, out IStorage ppstg)
            {
                string path = _path + pwcsName + "/";
                if (string.IsNullOrEmpty(pwcsName) || !_entries.Any(entry => entry.StartsWith(path, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new COMException("No storage named " + pwcsName, STG_E_FILENOTFOUND);
                }
                ppstg = new ArchiveStorage(_entries, path);
            }
        }
    }
}
