// Stand-in for a SQL Server command: rewrites the T-SQL constructs that the project's SQL uses
// into SQLite's dialect, then runs the statement on SQLite.
using System.Data;
using System.Data.Common;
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
        private static readonly Regex ProcedureName = new Regex(@"^\s*(?:EXEC(?:UTE)?\s+)?(\w+)\s*$", RegexOptions.IgnoreCase);
        private readonly SqliteCommand inner;
        private DbConnection connection;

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
            get { return inner.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return inner.Transaction; }
            set { inner.Transaction = (SqliteTransaction)value; }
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

        public override int ExecuteNonQuery()
        {
            Prepare();
            return inner.ExecuteNonQuery();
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
        /// Rewrites the text; a parameter named without its @, as SQL Server allows, gets it. A
        /// text that names a stored procedure runs the procedure's body, from
        /// db/procedures/&lt;name&gt;.sql beside the program, with the command's parameters.
        /// </summary>
        public override void Prepare()
        {
            Match procedure = ProcedureName.Match(CommandText);
            string body = procedure.Success
                ? System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "db", "procedures", procedure.Groups[1].Value + ".sql")
                : null;
            inner.CommandText = body != null && System.IO.File.Exists(body) ? Rewrite(System.IO.File.ReadAllText(body)) : Rewrite(CommandText);
            foreach (SqliteParameter parameter in inner.Parameters)
            {
                if (!parameter.ParameterName.StartsWith("@"))
                {
                    parameter.ParameterName = "@" + parameter.ParameterName;
                }
            }
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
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
