using System;
using System.Data;
using System.Data.Common;

namespace GalraNo.Data
{
    /// <summary>
    /// One open connection to a database, made through the ADO.NET provider factory that the
    /// driver names (its invariant name in DbProviderFactories).
    /// </summary>
    public class DatabaseClient : IDisposable
    {
        private DbConnection connection;
        private DbTransaction transaction;

        /// <summary>
        /// A client of the main database that the settings name.
        /// </summary>
        public DatabaseClient(object instance)
            : this(instance, GalraNo.iFX.Core.Settings.MainDbDriver, GalraNo.iFX.Core.Settings.MainDbConnectionString)
        {
        }

        public DatabaseClient(object instance, string driver, string connectionString)
        {
            Instance = instance;
            Factory = DbProviderFactories.GetFactory(driver);
            connection = Factory.CreateConnection();
            connection.ConnectionString = connectionString;
        }

        public object Instance { get; private set; }

        public DbProviderFactory Factory { get; private set; }

        public DbConnection Connection
        {
            get
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                return connection;
            }
        }

        /// <summary>
        /// The kind of database the client speaks to: the main database is SQL Server.
        /// </summary>
        public DatabaseType DBType
        {
            get { return DatabaseType.SqlServer; }
        }

        /// <summary>
        /// Reads the database server's clock and time zones.
        /// </summary>
        public TimeZoneDbHelper TimeZoneDbHelper
        {
            get { return new TimeZoneDbHelper(this); }
        }

        /// <summary>
        /// Starts a transaction that the client's later statements run in, until it is committed.
        /// </summary>
        public void BeginSmartTransaction()
        {
            transaction = Connection.BeginTransaction();
        }

        public void CommitSmartTransaction()
        {
            transaction.Commit();
            transaction = null;
        }

        public void RollbackSmartTransaction()
        {
            transaction.Rollback();
            transaction = null;
        }

        public DBCommand CreateDBCommand(string sql, params SmartParam[] parameters)
        {
            return new DBCommand(CreateCommand(sql, parameters));
        }

        public int ExecuteNonQuery(string sql, params SmartParam[] parameters)
        {
            using (DbCommand cmd = CreateCommand(sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string sql, params SmartParam[] parameters)
        {
            using (DbCommand cmd = CreateCommand(sql, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The first column of the first row, as a SmartValue; no row reads as null.
        /// </summary>
        public SmartValue ExecuteSmartValue(string sql, params SmartParam[] parameters)
        {
            return new SmartValue(ExecuteScalar(sql, parameters));
        }

        /// <summary>
        /// Runs the stored procedure of that name; output parameters take the values it returns.
        /// </summary>
        public void ExecuteStoredProcedure(string name, params SmartParam[] parameters)
        {
            using (DbCommand cmd = CreateCommand(name, parameters))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].Direction != ParameterDirection.Input)
                    {
                        parameters[i].Value = cmd.Parameters[i].Value;
                    }
                }
            }
        }

        internal DbCommand CreateCommand(string sql, SmartParam[] parameters)
        {
            DbCommand cmd = Connection.CreateCommand();
            cmd.Transaction = transaction;
            cmd.CommandText = sql;
            foreach (SmartParam param in parameters ?? new SmartParam[0])
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = param.Name;
                // A char binds as one-character text, as char(1) columns hold it.
                p.Value = param.Value is char ? param.Value.ToString() : param.Value ?? DBNull.Value;
                p.Direction = param.Direction;
                if (param.DataType.HasValue)
                {
                    p.DbType = (DbType)param.DataType.Value;
                }

                cmd.Parameters.Add(p);
            }

            return cmd;
        }

        public void Dispose()
        {
            if (transaction != null)
            {
                transaction.Dispose();
            }

            connection.Dispose();
        }
    }
}
