// Stand-in for Microsoft SQL Server, which can't run here: an ADO.NET provider that runs the
// project's T-SQL on a SQLite file through Mono.Data.Sqlite. App.config names it as MainDbDriver.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace GalraNo.Stubs.SqlServer
{
    public sealed class SqlServerOnSqliteFactory : DbProviderFactory
    {
        public static readonly SqlServerOnSqliteFactory Instance = new SqlServerOnSqliteFactory();

        public override DbConnection CreateConnection()
        {
            return new TSqlConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new TSqlCommand(new SqliteCommand());
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }
    }
}
