using System;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ViewModel.Tests
{
    /// <summary>
    /// Makes the stand-in server folder "standin" that App.config's MD and LOG point at, and runs
    /// SQL scripts (batches split on GO lines) in its databases.
    /// </summary>
    static class StandInServer
    {
        public const string Folder = "standin";

        public static void Reset()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>Runs SQL text, or the file of that name under the output folder.</summary>
        public static void Run(string database, string sqlOrFile)
        {
            Directory.CreateDirectory(Path.Combine(Folder, database));
            string file = Path.Combine(AppContext.BaseDirectory, sqlOrFile);
            string sql = File.Exists(file) ? File.ReadAllText(file) : sqlOrFile;
            var cn = new SqlConnection("Data Source=" + Folder + ";Initial Catalog=" + database);
            cn.Open();
            foreach (string batch in Regex.Split(sql, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                new SqlCommand(batch, cn).ExecuteReader().Close();
            }
            cn.Close();
        }

        /// <summary>The login to the databases that .ci/run makes on the local PostgreSQL server.</summary>
        public const string Postgres = "Driver={PostgreSQL Unicode};Server=localhost;Uid=viewmodel;Pwd=viewmodel;Database=";

        /// <summary>Runs a file of PostgreSQL SQL in a database of the local server.</summary>
        public static void RunPostgres(string database, string file)
        {
            var cn = new OdbcConnection(Postgres + database);
            cn.Open();
            new OdbcCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)), cn).ExecuteNonQuery();
            cn.Close();
        }

        /// <summary>The MD and LOG databases of project "Sales" with the data of data/md.sql and data/log.sql.</summary>
        public static void Metadata()
        {
            Reset();
            Run("Sales_MD", "database/MD.sql");
            Run("Sales_MD", "data/md.sql");
            Run("Sales_LOG", "database/LOG.sql");
            Run("Sales_LOG", "data/log.sql");
        }
    }
}
