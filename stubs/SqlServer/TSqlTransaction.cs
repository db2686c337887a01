// Stand-in for a SQL Server transaction: a SQLite transaction that tells its connection when it ends.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace GalraNo.Stubs.SqlServer
{
    /// <summary>
    /// Keeps returning its connection after Commit or Rollback in this stub, unlike SqlTransaction,
    /// whose Connection becomes null then.
    /// </summary>
    public sealed class TSqlTransaction : DbTransaction
    {
        private readonly TSqlConnection connection;

        internal TSqlTransaction(TSqlConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal SqliteTransaction Inner { get; private set; }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override void Commit()
        {
            Inner.Commit();
            connection.TransactionEnded();
        }

        public override void Rollback()
        {
            Inner.Rollback();
            connection.TransactionEnded();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
                connection.TransactionEnded();
            }

            base.Dispose(disposing);
        }
    }
}
