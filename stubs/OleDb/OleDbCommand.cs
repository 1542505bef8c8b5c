// Stands in for System.Data.OleDb's command, parameters, data adapter and command builder over
// Jet: each command runs on the SQLite connection beneath its OleDbConnection, its SQL turned
// into SQLite's dialect by JetSql. A command on an open connection whose file is no longer at
// its path (its folder renamed or removed) fails, as Jet's do on a lost share.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;

namespace OleDbStandIn
{
    public sealed class OleDbCommand : DbCommand
    {
        private DbCommand inner;
        private OleDbConnection connection;
        private readonly OleDbParameterCollection parameters;

        public OleDbCommand() : this(string.Empty, null)
        {
        }

        public OleDbCommand(string commandText) : this(commandText, null)
        {
        }

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            inner = (connection ?? new OleDbConnection()).Inner.CreateCommand();
            parameters = new OleDbParameterCollection(inner);
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        public new OleDbConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = value == null ? null : value.Inner;
            }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { Connection = (OleDbConnection)value; }
        }

        public new OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return inner.Transaction; }
            set { inner.Transaction = value; }
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        /// <summary>
        /// Puts the translated SQL on the SQLite command; ? markers bind the parameters in order.
        /// </summary>
        private void PrepareInner()
        {
            int markers;
            inner.CommandText = JetSql.Translate(CommandText, out markers);
            for (int i = 0; i < markers && i < parameters.Count; i++)
            {
                parameters[i].ParameterName = JetSql.ParameterPrefix + i;
            }
        }

        private T Run<T>(Func<T> action)
        {
            PrepareInner();
            if (connection != null && connection.State == ConnectionState.Open && !File.Exists(OleDbConnection.FileOf(connection.DataSource)))
            {
                throw new OleDbException("Disk or network error.", null);
            }
            try
            {
                return action();
            }
            catch (DbException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public override int ExecuteNonQuery()
        {
            return Run(() => inner.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return Run(() => inner.ExecuteScalar());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Run(() => inner.ExecuteReader(behavior));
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

    /// <summary>
    /// A command's parameters, held by the SQLite command beneath it.
    /// </summary>
    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private readonly DbCommand owner;

        internal OleDbParameterCollection(DbCommand owner)
        {
            this.owner = owner;
        }

        private DbParameterCollection Items
        {
            get { return owner.Parameters; }
        }

        /// <summary>
        /// OLE DB binds parameters by position, so the name given is not kept: SQLite would let a
        /// second "?" replace the first.
        /// </summary>
        public DbParameter AddWithValue(string parameterName, object value)
        {
            DbParameter parameter = owner.CreateParameter();
            parameter.ParameterName = JetSql.ParameterPrefix + Items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
            parameter.Value = value;
            Items.Add(parameter);
            return parameter;
        }

        public override int Count { get { return Items.Count; } }
        public override object SyncRoot { get { return Items.SyncRoot; } }
        public override int Add(object value) { return Items.Add(value); }
        public override void AddRange(Array values) { Items.AddRange(values); }
        public override void Clear() { Items.Clear(); }
        public override bool Contains(object value) { return Items.Contains(value); }
        public override bool Contains(string value) { return Items.Contains(value); }
        public override void CopyTo(Array array, int index) { Items.CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
        public override int IndexOf(object value) { return Items.IndexOf(value); }
        public override int IndexOf(string parameterName) { return Items.IndexOf(parameterName); }
        public override void Insert(int index, object value) { Items.Insert(index, value); }
        public override void Remove(object value) { Items.Remove(value); }
        public override void RemoveAt(int index) { Items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { Items.RemoveAt(parameterName); }
        protected override DbParameter GetParameter(int index) { return Items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return Items[parameterName]; }
        protected override void SetParameter(int index, DbParameter value) { Items[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { Items[parameterName] = value; }
    }

    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public new OleDbCommand SelectCommand
        {
            get { return (OleDbCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }

        public new OleDbCommand UpdateCommand
        {
            get { return (OleDbCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }

        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            if (RowUpdating != null)
            {
                RowUpdating(this, value);
            }
        }
    }

    /// <summary>
    /// Builds an adapter's INSERT, UPDATE and DELETE commands from its single-table SELECT.
    /// </summary>
    public sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            QuotePrefix = "\"";
            QuoteSuffix = "\"";
            DataAdapter = adapter;
        }

        public new OleDbCommand GetInsertCommand(bool useColumnsForParameterNames)
        {
            return (OleDbCommand)base.GetInsertCommand(useColumnsForParameterNames);
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            var oleDbAdapter = (OleDbDataAdapter)adapter;
            // Called with the old adapter while it is still set, and with the new one before.
            if (adapter == DataAdapter)
            {
                oleDbAdapter.RowUpdating -= OnRowUpdating;
            }
            else
            {
                oleDbAdapter.RowUpdating += OnRowUpdating;
            }
        }

        private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
        {
            RowUpdatingHandler(e);
        }
    }
}
