// Stand-in for Mono.Data.Sqlite (the SQLite provider that Unity ships), which no registry serves: the members that
// src/ calls, handing on to Microsoft.Data.Sqlite. Connection strings may be Mono's "URI=file:path" or "Data Source=path".
using System;
using System.Data;
using System.Data.Common;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Each wrapper holds a Microsoft.Data.Sqlite object created from the wrapper above it and
    /// forwards every call to it, so commands and readers work only on a connection made here.
    /// </summary>
    public sealed class SqliteConnection : IDisposable
    {
        internal readonly MS.SqliteConnection inner;
        public SqliteConnection(string connectionString)
        {
            var cs = connectionString.Trim();
            if (cs.StartsWith("URI=file:", StringComparison.OrdinalIgnoreCase)) cs = "Data Source=" + cs.Substring("URI=file:".Length);
            inner = new MS.SqliteConnection(cs);
        }
        public ConnectionState State => inner.State;
        public string DataSource => inner.DataSource;
        public void Open() => inner.Open();
        public void Close() => inner.Close();
        public SqliteCommand CreateCommand() => new SqliteCommand(inner.CreateCommand());
        public void Dispose() => inner.Dispose();
    }

    public sealed class SqliteCommand : IDisposable
    {
        internal readonly MS.SqliteCommand inner;
        internal SqliteCommand(MS.SqliteCommand inner) { this.inner = inner; }
        public SqliteCommand(string commandText, SqliteConnection connection) { inner = connection.inner.CreateCommand(); inner.CommandText = commandText; }
        public string CommandText { get => inner.CommandText; set => inner.CommandText = value; }
        /// <summary>
        /// This exposes Microsoft.Data.Sqlite's own parameter collection rather than Mono's
        /// parameter types.
        /// </summary>
        public MS.SqliteParameterCollection Parameters => inner.Parameters;
        public SqliteDataReader ExecuteReader() => new SqliteDataReader(inner.ExecuteReader());
        public int ExecuteNonQuery() => inner.ExecuteNonQuery();
        public void Dispose() => inner.Dispose();
    }

    public sealed class SqliteDataReader : IDisposable
    {
        readonly MS.SqliteDataReader inner;
        internal SqliteDataReader(MS.SqliteDataReader inner) { this.inner = inner; }
        public bool Read() => inner.Read();
        public bool IsClosed => inner.IsClosed;
        public int GetOrdinal(string name) => inner.GetOrdinal(name);
        public string GetName(int i) => inner.GetName(i);
        /// <summary>A column's text; numbers are given as text, as SQLite converts them.</summary>
        public string GetString(int i) => inner.IsDBNull(i) ? null : inner.GetString(i);
        public int GetInt32(int i) => inner.GetInt32(i);
        public float GetFloat(int i) => inner.GetFloat(i);
        public object GetValue(int i) => inner.GetValue(i);
        public bool IsDBNull(int i) => inner.IsDBNull(i);
        public object this[int i] => inner[i];
        public object this[string name] => inner[name];
        public void Close() => inner.Close();
        public void Dispose() => inner.Dispose();
    }
}
