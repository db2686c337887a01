// Stand-in for a SQL Server connection: a SQLite file (beside the program), made from the schema in db/ (beside the
// program) the first time it is opened. SQL Server lets a second connection write while another holds a transaction
// open; SQLite lets one connection write at a time. So a connection that a thread opens while another of its
// connections is in a transaction works on that one's SQLite connection, inside its transaction (a transaction begun
// on it nests in the open one).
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

        /// <summary>
        /// The connection of this thread whose transaction is open.
        /// </summary>
        [ThreadStatic]
        private static TSqlConnection writer;

        private readonly SqliteConnection inner = new SqliteConnection();
        private string connectionString;

        /// <summary>
        /// The connection in transaction whose SQLite connection this one works on, if any.
        /// </summary>
        private TSqlConnection joined;

        internal SqliteConnection Inner
        {
            get { return joined != null ? joined.inner : inner; }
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
            get { return Inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            string file = new SqliteConnectionStringBuilder(inner.ConnectionString).DataSource;
            if (writer != null && writer.inner.State == ConnectionState.Open && writer.inner.ConnectionString == inner.ConnectionString)
            {
                joined = writer;
                return;
            }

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
            if (joined != null)
            {
                joined = null;
                return;
            }

            TransactionEnded();
            inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            var transaction = new TSqlTransaction(this, Inner.BeginTransaction(isolationLevel));
            if (joined == null && writer == null)
            {
                writer = this;
            }

            return transaction;
        }

        /// <summary>
        /// This connection's transaction was committed, rolled back or given up.
        /// </summary>
        internal void TransactionEnded()
        {
            if (writer == this)
            {
                writer = null;
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            return new TSqlCommand(Inner.CreateCommand()) { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
