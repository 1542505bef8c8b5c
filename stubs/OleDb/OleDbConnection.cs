// Stands in for System.Data.OleDb's connection to the Jet engine (Microsoft.Jet.OLEDB.4.0),
// which Mono does not implement: the database named by "Data Source" is one SQLite file, opened
// through Mono.Data.Sqlite. A missing file is built from the SQL script of the same name beside
// it (the shipped template); without one, opening fails as Jet does. SQLite files carry no
// password, so "Jet OLEDB:Database Password" is accepted and not checked.
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace OleDbStandIn
{
    public sealed class OleDbConnection : DbConnection, ICloneable
    {
        private static readonly DbProviderFactory sqlite = (DbProviderFactory)Type.GetType(
            "Mono.Data.Sqlite.SqliteFactory, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756", true)
            .GetField("Instance").GetValue(null);

        private readonly DbConnection inner = sqlite.CreateConnection();
        private string connectionString = string.Empty;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal DbConnection Inner
        {
            get { return inner; }
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? string.Empty; }
        }

        public override string DataSource
        {
            get { return new OleDbConnectionStringBuilder(connectionString).DataSource; }
        }

        public override string Database
        {
            get { return DataSource; }
        }

        public override string ServerVersion
        {
            get { return inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return inner.State; }
        }

        /// <summary>
        /// The file named by the connection string, with the path separators of this host.
        /// </summary>
        internal static string FileOf(string dataSource)
        {
            return Path.GetFullPath(dataSource.Replace('\\', Path.DirectorySeparatorChar));
        }

        public override void Open()
        {
            string file = FileOf(DataSource);
            string script = Path.ChangeExtension(file, ".sql");
            bool create = !File.Exists(file) && File.Exists(script);
            if (!File.Exists(file) && !create)
            {
                throw new OleDbException("Could not find file '" + file + "'.", null);
            }
            inner.ConnectionString = "Data Source=" + file + ";Version=3;Default Timeout=30";
            try
            {
                if (create)
                {
                    // Built aside and moved in, so a connection opened meanwhile never sees it half made.
                    string building = file + "." + Guid.NewGuid().ToString("N");
                    using (DbConnection builder = sqlite.CreateConnection())
                    using (DbCommand command = builder.CreateCommand())
                    {
                        builder.ConnectionString = "Data Source=" + building + ";Version=3";
                        builder.Open();
                        command.CommandText = File.ReadAllText(script);
                        command.ExecuteNonQuery();
                    }
                    try
                    {
                        File.Move(building, file);
                    }
                    catch (IOException)
                    {
                        File.Delete(building);
                    }
                }
                inner.Open();
            }
            catch (DbException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public override void Close()
        {
            inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand(string.Empty, this);
        }

        /// <summary>
        /// The schema rowset asked for; Tables lists the user tables (TABLE_NAME, TABLE_TYPE),
        /// the only rowset the code reads.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Tables)
            {
                throw new NotSupportedException("Only the Tables schema rowset is available.");
            }
            var tables = new DataTable("Tables") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            using (var adapter = new OleDbDataAdapter("SELECT name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name", this))
            {
                adapter.Fill(tables);
            }
            return tables;
        }

        public override DataTable GetSchema(string collectionName)
        {
            return collectionName == "Tables" ? GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null) : inner.GetSchema(collectionName);
        }

        public object Clone()
        {
            return new OleDbConnection(connectionString);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    /// <summary>
    /// A Jet (or other OLE DB) connection string: Provider, Data Source and provider keys.
    /// </summary>
    public sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder()
        {
        }

        public OleDbConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string DataSource
        {
            get { return ContainsKey("Data Source") ? Convert.ToString(this["Data Source"]) : string.Empty; }
            set { this["Data Source"] = value; }
        }
    }

    /// <summary>
    /// An error reported by the database.
    /// </summary>
    [Serializable]
    public sealed class OleDbException : DbException
    {
        public OleDbException(string message, Exception inner) : base(message, inner)
        {
        }

        private OleDbException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
