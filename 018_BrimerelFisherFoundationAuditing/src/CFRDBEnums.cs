using System;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
  /// <summary>
  /// The database providers. The files name each provider under several aliases; the aliases of
  /// one provider share its value.
  /// </summary>
  [Serializable]
  public enum DBProvider
  {
    /// <summary>No alternate source set (the value -1 that CCFRRecords tests for).</summary>
    invalid = -1,

    /// <summary>No provider configured.</summary>
    DatabaseNone = 0,
    eProviderNoConfigSet = DatabaseNone,

    /// <summary>Microsoft Access (Jet OLE DB, an .mdb file).</summary>
    MicrosoftJetOleDbProvider = 1,
    mdb = MicrosoftJetOleDbProvider,
    MSACCESS = MicrosoftJetOleDbProvider,
    AccessDb = MicrosoftJetOleDbProvider,
    Provider_ACCESS = MicrosoftJetOleDbProvider,
    eProviderMicrosoftAccess = MicrosoftJetOleDbProvider,
    oracle = MicrosoftJetOleDbProvider,

    /// <summary>Oracle server through the Oracle OLE DB provider.</summary>
    OracleOleDbProvider = 2,
    oracleNative = OracleOleDbProvider,
    Provider_ORACLE = OracleOleDbProvider,
    eProviderOracleServer = OracleOleDbProvider,

    /// <summary>Oracle server through the Microsoft OLE DB provider for Oracle (ODP).</summary>
    MicrosoftOracleOleDbProvider = 3,
    oracleODP = MicrosoftOracleOleDbProvider,

    /// <summary>Microsoft SQL Server.</summary>
    SqlServer = 4,
    Provider_SQL_SERVER = SqlServer,
    eProviderMicrosoftSqlServer = SqlServer,
  }

  /// <summary>
  /// The status bits of a tracked file (the file_status column of the file tracking log).
  /// </summary>
  [Flags]
  [Serializable]
  public enum XcaliburFileStatus
  {
    None = 0,
    NEW_FILEHEADERSTS = None,
    FlagFileLocked = 1,
    FlagFileCopied = 2,
    FlagFileMoved = 4,
    FlagFileDeleted = 8,
    Removed = FlagFileDeleted,
    FlagFileModified = 16,
    CHANGED_FILEHEADERSTS = FlagFileModified,
    FlagFileRenamed = 32,
    FlagFileRenamedName = 64,
    FlagDirRenamed = 128,
    FlagDirRenamedName = 256,
    FlagFileMovedTo = 512,
    FlagFileSaved = 1024,
  }
}
