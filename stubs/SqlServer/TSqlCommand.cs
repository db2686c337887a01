// Stand-in for a SQL Server command: rewrites the T-SQL constructs that the project's SQL uses
// into SQLite's dialect, then runs the statement on SQLite. A stored procedure (CommandType
// StoredProcedure, EXEC name, or a batch that is only the name) runs its body from
// db/procedures/<name>.sql.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace GalraNo.Stubs.SqlServer
{
    public sealed class TSqlCommand : DbCommand
    {
        private static readonly Regex Top = new Regex(@"\bSELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        private static readonly Regex NoLock = new Regex(@"\bWITH\s*\(\s*NOLOCK\s*\)|\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex GetDate = new Regex(@"\bgetdate\s*\(\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex InformationSchemaColumns = new Regex(@"\bINFORMATION_SCHEMA\.COLUMNS\b", RegexOptions.IgnoreCase);
        private static readonly Regex SelectCount = new Regex(@"^\s*SELECT\s+COUNT\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex ProcedureCall = new Regex(@"^\s*(?:EXEC(?:UTE)?\s+)?(?:dbo\.)?(\w+)\s*;?\s*$", RegexOptions.IgnoreCase);
        private readonly SqliteCommand inner;
        private readonly TSqlParameterCollection parameters = new TSqlParameterCollection();
        private DbConnection connection;
        private TSqlTransaction transaction;

        internal TSqlCommand(SqliteCommand inner)
        {
            this.inner = inner;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = ((TSqlConnection)value).Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set
            {
                transaction = (TSqlTransaction)value;
                inner.Transaction = transaction == null ? null : transaction.Inner;
            }
        }

        /// <summary>
        /// Turns the T-SQL of the project's statements into SQLite's dialect.
        /// </summary>
        public static string Rewrite(string sql)
        {
            sql = NoLock.Replace(sql, string.Empty);
            sql = IsNull.Replace(sql, "IFNULL(");
            sql = GetDate.Replace(sql, "datetime('now', 'localtime')");
            // The catalogue view of every table's columns, from SQLite's table info; names compare
            // without regard to case, as under SQL Server's default collation.
            sql = InformationSchemaColumns.Replace(sql, "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, c.name COLLATE NOCASE AS COLUMN_NAME FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type = 'table')");
            Match top = Top.Match(sql);
            if (top.Success)
            {
                string rest = sql.Substring(top.Index + top.Length).TrimEnd().TrimEnd(';');
                sql = sql.Substring(0, top.Index) + "SELECT " + top.Groups[1].Value + rest + " LIMIT " + top.Groups[2].Value;
            }

            return sql;
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        /// <summary>
        /// A stored procedure's output parameters take the same-named columns of the last row its
        /// body selects.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            Prepare();
            if (Procedure() == null)
            {
                return inner.ExecuteNonQuery();
            }

            using (SqliteDataReader reader = inner.ExecuteReader())
            {
                do
                {
                    while (reader.Read())
                    {
                        foreach (TSqlParameter parameter in parameters)
                        {
                            string column = parameter.ParameterName.TrimStart('@');
                            if (parameter.Direction != ParameterDirection.Input && reader.GetOrdinal(column) >= 0)
                            {
                                parameter.Value = reader[column];
                            }
                        }
                    }
                }
                while (reader.NextResult());

                return reader.RecordsAffected;
            }
        }

        public override object ExecuteScalar()
        {
            Prepare();
            object result = inner.ExecuteScalar();
            // T-SQL's COUNT gives an int, where SQLite gives a 64-bit integer.
            if (result is long && SelectCount.IsMatch(CommandText))
            {
                return (int)(long)result;
            }

            return result;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Prepare();
            return inner.ExecuteReader(behavior);
        }

        /// <summary>
        /// Rewrites the text and binds the parameters' values; a parameter named without its @, as
        /// SQL Server allows, gets it.
        /// </summary>
        public override void Prepare()
        {
            inner.CommandText = Rewrite(Procedure() ?? CommandText);
            inner.Parameters.Clear();
            foreach (TSqlParameter parameter in parameters)
            {
                var bound = new SqliteParameter("@" + parameter.ParameterName.TrimStart('@'), parameter.Value);
                if (parameter.HasDbType)
                {
                    bound.DbType = parameter.DbType;
                }

                inner.Parameters.Add(bound);
            }
        }

        /// <summary>
        /// The body of the stored procedure that the command calls (db/procedures/name.sql beside
        /// the program), by CommandType.StoredProcedure, EXEC name or a batch that is only the
        /// name; null when it calls none. The body reads the command's parameters.
        /// </summary>
        private string Procedure()
        {
            Match call = ProcedureCall.Match(CommandText);
            if (!call.Success)
            {
                return null;
            }

            string body = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "procedures", call.Groups[1].Value + ".sql");
            return CommandType == CommandType.StoredProcedure || File.Exists(body) ? File.ReadAllText(body) : null;
        }

        protected override DbParameter CreateDbParameter()
        {
            return new TSqlParameter();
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
