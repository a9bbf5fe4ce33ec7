// Stand-in for System.Data.SqlClient, which needs a SQL Server that these machines can't have:
// the members that src/ calls, run on the SQL-on-SQLite engine of StandIn.SqlEngine. A
// connection string's "Data Source" is the server folder, "Initial Catalog" the database folder.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace System.Data.SqlClient
{
    public class SqlConnection
    {
        internal SqlEngine Engine;

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            Engine = SqlEngine.Open(ConnectionString);
        }

        public void Close()
        {
            Engine?.Dispose();
            Engine = null;
        }
    }

    public class SqlParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class SqlParameterCollection : List<SqlParameter>
    {
        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlParameter { ParameterName = parameterName, Value = value };
            Add(parameter);
            return parameter;
        }

        /// <summary>
        /// The type is dropped here, and the parameter gets a null value, which is bound as DBNull;
        /// SqlClient keeps the SqlDbType on the parameter it adds.
        /// </summary>
        public SqlParameter Add(string parameterName, SqlDbType type)
        {
            return AddWithValue(parameterName, null);
        }
    }

    public class SqlCommand
    {
        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        /// <summary>
        /// Stored but never read by Run, so no command times out here; in SqlClient the default is
        /// 30 seconds, and an expired command throws.
        /// </summary>
        public int CommandTimeout { get; set; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        internal List<DataTable> Run()
        {
            if (Connection?.Engine == null)
            {
                throw new InvalidOperationException("The command needs an open connection.");
            }
            return Connection.Engine.Execute(CommandText, Parameters.Select(p => new KeyValuePair<string, object>(p.ParameterName, p.Value)).ToList());
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(Run());
        }

        public object ExecuteScalar()
        {
            DataTable first = Run().FirstOrDefault();
            return first == null || first.Rows.Count == 0 ? null : first.Rows[0][0];
        }
    }

    public class SqlDataReader : TableReader
    {
        internal SqlDataReader(IList<DataTable> results) : base(results)
        {
        }
    }

    public class SqlDataAdapter
    {
        readonly SqlCommand command;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            command = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            return SqlEngine.Fill(dataSet, command.Run());
        }
    }
}
