// Stand-in for a SQL Server connection: a SQLite file (beside the program), made from the schema in db/ (beside the
// program) the first time it is opened.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace GalraNo.Stubs.SqlServer
{
    public sealed class TSqlConnection : DbConnection
    {
        private static readonly object CreateLock = new object();
        private readonly SqliteConnection inner = new SqliteConnection();
        private string connectionString;

        internal SqliteConnection Inner
        {
            get { return inner; }
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                // A relative file name is taken from the program's folder.
                connectionString = value;
                var builder = new SqliteConnectionStringBuilder(value);
                builder.DataSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, builder.DataSource);
                builder.BinaryGUID = false;
                inner.ConnectionString = builder.ConnectionString;
            }
        }

        public override string Database
        {
            get { return inner.Database; }
        }

        public override string DataSource
        {
            get { return inner.DataSource; }
        }

        public override string ServerVersion
        {
            get { return inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            string file = new SqliteConnectionStringBuilder(inner.ConnectionString).DataSource;
            lock (CreateLock)
            {
                bool create = !File.Exists(file);
                inner.Open();
                if (create)
                {
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db");
                    foreach (string script in Directory.GetFiles(folder, "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        using (var cmd = new SqliteCommand(File.ReadAllText(script), inner))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        public override void Close()
        {
            inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new TSqlCommand(inner.CreateCommand()) { Connection = this };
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
}
