// Stand-in for Devart's Oracle driver client classes (Devart.Data.Oracle, not served): each one
// hands on to Microsoft.Data.Sqlite, which binds ":name" parameters and quoted identifiers as written.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Devart.Data.Oracle
{
    public class OracleConnection : SqliteConnection
    {
        public OracleConnection(string connectionString)
            : base(KeepSqliteKeywords(connectionString))
        {
        }

        public OracleNumberMappingCollection NumberMappings { get; } = new OracleNumberMappingCollection();

        public new OracleCommand CreateCommand()
        {
            return new OracleCommand { Connection = this, CommandTimeout = DefaultTimeout };
        }

        // Keywords SQLite does not know (the licence key that ConnectionStringServices appends from
        // its DevartLicenseKey setting, and the Oracle ones) are dropped; the rest is kept as written.
        private static string KeepSqliteKeywords(string connectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var sqlite = new SqliteConnectionStringBuilder();
            foreach (string keyword in given.Keys)
            {
                if (sqlite.ContainsKey(keyword))
                {
                    sqlite[keyword] = given[keyword];
                }
            }
            return sqlite.ConnectionString;
        }
    }

    public class OracleCommand : SqliteCommand
    {
        public new OracleDataReader ExecuteReader()
        {
            return new OracleDataReader(base.ExecuteReader());
        }
    }

    public class OracleParameter : SqliteParameter
    {
        public OracleParameter(string name, object value)
            : base(name, value)
        {
        }
    }

    public class OracleDataReader : IDisposable
    {
        private readonly DbDataReader _reader;

        internal OracleDataReader(DbDataReader reader)
        {
            _reader = reader;
        }

        public bool Read()
        {
            return _reader.Read();
        }

        public bool IsDBNull(int ordinal)
        {
            return _reader.IsDBNull(ordinal);
        }

        public string GetString(int ordinal)
        {
            return _reader.GetString(ordinal);
        }

        public int GetOrdinal(string name)
        {
            return _reader.GetOrdinal(name);
        }

        public bool GetBoolean(int ordinal)
        {
            return _reader.GetBoolean(ordinal);
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }

    public class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }
}
