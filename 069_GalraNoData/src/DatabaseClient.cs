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

        /// <summary>
        /// The first column of the first row the statement returns.
        /// </summary>
        public SmartValue ExecuteSmartValue(string sql, params SmartParam[] parameters)
        {
            using (DbCommand cmd = CreateCommand(sql, parameters))
            {
                return new SmartValue(cmd.ExecuteScalar());
            }
        }

        internal DbCommand CreateCommand(string sql, SmartParam[] parameters)
        {
            DbCommand cmd = Connection.CreateCommand();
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
            connection.Dispose();
        }
    }
}
