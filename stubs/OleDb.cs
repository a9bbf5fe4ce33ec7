// Stand-in for System.Data.OleDb, which works on Windows only: the members that src/ calls. The
// provider named in the connection string picks what answers: a SQL Server provider (SQLOLEDB,
// SQLNCLI, MSOLEDBSQL) runs on the SQL-on-SQLite engine of StandIn.SqlEngine; MSOLAP (Analysis
// Services) runs on the engine in the catalog folder, whose $SYSTEM.db holds the schema rowsets
// as tables (layout: msolap-system.sql); OraOLEDB (Oracle) runs on the engine in the Data Source
// folder, whose SYS.db holds the dictionary views as tables (layout: oracle-sys.sql) beside the
// files of the schemas being documented; a PostgreSQL provider hands on to System.Data.Odbc with
// the odbc-postgresql driver ("PostgreSQL Unicode") and a real PostgreSQL server.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using StandIn;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqlEngine Engine;
        internal OdbcConnection Odbc;

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public string Database => Odbc?.Database ?? Engine?.Database ?? SqlEngine.Value(Builder(), "Initial Catalog");

        DbConnectionStringBuilder Builder()
        {
            return new DbConnectionStringBuilder { ConnectionString = ConnectionString };
        }

        public void Open()
        {
            string provider = SqlEngine.Value(Builder(), "Provider").ToUpperInvariant();
            if (provider.StartsWith("SQLOLEDB") || provider.StartsWith("SQLNCLI") || provider.StartsWith("MSOLEDBSQL") || provider.StartsWith("MSOLAP"))
            {
                Engine = SqlEngine.Open(ConnectionString);
            }
            else if (provider.StartsWith("ORAOLEDB"))
            {
                Engine = new SqlEngine(SqlEngine.Value(Builder(), "Data Source"), null);
            }
            else if (provider.Contains("POSTGRES"))
            {
                // Data Source is the server, Location (or Initial Catalog) the database.
                var cs = Builder();
                string database = SqlEngine.Value(cs, "Location");
                Odbc = new OdbcConnection("Driver={PostgreSQL Unicode};Server=" + SqlEngine.Value(cs, "Data Source")
                    + ";Database=" + (database == "" ? SqlEngine.Value(cs, "Initial Catalog") : database)
                    + ";Uid=" + SqlEngine.Value(cs, "User ID") + ";Pwd=" + SqlEngine.Value(cs, "Password"));
                Odbc.Open();
            }
            else
            {
                throw new InvalidOperationException("The '" + provider + "' provider is not registered on the local machine.");
            }
        }

        public void Close()
        {
            Engine?.Dispose();
            Engine = null;
            Odbc?.Close();
            Odbc = null;
        }
    }

    public class OleDbParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new OleDbParameter { ParameterName = parameterName, Value = value };
            Add(parameter);
            return parameter;
        }
    }

    public class OleDbCommand
    {
        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public int CommandTimeout { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        /// <summary>"?" placeholders take the parameters by position.</summary>
        internal List<DataTable> Run()
        {
            if (Connection?.Odbc != null)
            {
                var command = new OdbcCommand(CommandText, Connection.Odbc) { CommandTimeout = CommandTimeout };
                foreach (OleDbParameter p in Parameters)
                {
                    command.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
                }
                var set = new DataSet();
                new OdbcDataAdapter(command).Fill(set);
                List<DataTable> tables = set.Tables.Cast<DataTable>().ToList();
                set.Tables.Clear();
                return tables;
            }
            if (Connection?.Engine == null)
            {
                throw new InvalidOperationException("The command needs an open connection.");
            }
            return Connection.Engine.Execute(CommandText, Parameters.Select(p => new KeyValuePair<string, object>(p.ParameterName, p.Value)).ToList());
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(Run());
        }
    }

    public class OleDbDataReader : TableReader
    {
        internal OleDbDataReader(IList<DataTable> results) : base(results)
        {
        }
    }

    public class OleDbDataAdapter
    {
        readonly OleDbCommand command;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            command = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            return SqlEngine.Fill(dataSet, command.Run());
        }
    }
}
