/*
 * Loads a query's whole result into memory and can write edits back. The constructor reads the
 * column names, the first base table name and the key columns from the reader's schema, then
 * copies each row's values into SmartRow objects that point back to this table. Update reads each
 * row's Changed column ordinals: it first inserts the rows given to Add, then sends an UPDATE for
 * every row that still has changes, clearing Changed after each statement. All statements go
 * through the same client, so they join its transaction if one is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace GalraNo.Data
{
    /// <summary>
    /// The rows a query returns, read at once. Update() writes the changed cells back to the
    /// query's table, keyed by the table's primary key.
    /// </summary>
    public class SmartDataTable : IEnumerable<SmartRow>, IDisposable
    {
        /// <summary>
        /// Kept for Update, which runs its statements on the client that read the rows.
        /// </summary>
        private readonly DatabaseClient client;
        private readonly List<SmartRow> rows = new List<SmartRow>();
        private readonly List<string> columns = new List<string>();
        /// <summary>
        /// Filled only from the schema's IsKey flags; with none, Update throws for any changed row.
        /// </summary>
        private readonly List<string> keys = new List<string>();
        private string baseTable;

        /// <summary>
        /// Added rows are also in rows, so Update clears their Changed after inserting; otherwise
        /// the UPDATE loop would write them again in the same call.
        /// </summary>
        private readonly List<SmartRow> added = new List<SmartRow>();

        public SmartDataTable(string sql, DatabaseClient client, params SmartParam[] parameters)
            : this(sql, client, true, parameters)
        {
        }

        /// <summary>
        /// Reads the rows; a table not meant for update is read without the key information that
        /// Update() needs.
        /// </summary>
        public SmartDataTable(string sql, DatabaseClient client, bool updatable, params SmartParam[] parameters)
        {
            this.client = client;
            using (DbCommand cmd = client.CreateCommand(sql, parameters))
            using (DbDataReader reader = cmd.ExecuteReader(updatable ? CommandBehavior.KeyInfo : CommandBehavior.Default))
            {
                DataTable schema = reader.GetSchemaTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    columns.Add(reader.GetName(i));
                    DataRow info = schema.Rows[i];
                    // Only the first non-null base table name is kept, so a later column from a
                    // joined table does not replace it.
                    if (schema.Columns.Contains("BaseTableName") && !(info["BaseTableName"] is DBNull) && baseTable == null)
                    {
                        baseTable = (string)info["BaseTableName"];
                    }

                    // IsKey can be DBNull or absent, so a column counts as a key only when the
                    // flag is a true bool.
                    if (schema.Columns.Contains("IsKey") && info["IsKey"] is bool && (bool)info["IsKey"])
                    {
                        keys.Add(reader.GetName(i));
                    }
                }

                while (reader.Read())
                {
                    // A new array per row, since GetValues fills the array it is given.
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(new SmartRow(this, values));
                }
            }
        }

        public int Count
        {
            get { return rows.Count; }
        }

        public SmartRow this[int index]
        {
            get { return rows[index]; }
        }

        public bool HasColumn(string column)
        {
            // Case-insensitive, the same match Ordinal uses; if two columns differ only in case,
            // Ordinal finds the first.
            return columns.Exists(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
        }

        internal int Ordinal(string column)
        {
            int index = columns.FindIndex(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new ArgumentException("No column " + column, "column");
            }

            return index;
        }

        /// <summary>
        /// A new empty row with the table's columns; Add puts it in the table for Update to insert.
        /// </summary>
        public SmartRow NewRow()
        {
            // Every cell starts as DBNull; Update inserts only the ordinals in the row's Changed,
            // so other columns are not named in the INSERT.
            var values = new object[columns.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = DBNull.Value;
            }

            return new SmartRow(this, values);
        }

        public void Add(SmartRow row)
        {
            rows.Add(row);
            added.Add(row);
        }

        public void Update()
        {
            foreach (SmartRow row in added)
            {
                if (baseTable == null)
                {
                    throw new InvalidOperationException("The query names no table to insert into.");
                }

                // Ordinals ascending: Changed {3, 1} gives "INSERT INTO T (c1, c3) VALUES (@v1,
                // @v3)", the ordinal keeping each parameter name unique.
                var set = row.Changed.OrderBy(i => i).ToList();
                string sql = "INSERT INTO " + baseTable + " (" + string.Join(", ", set.Select(i => columns[i])) + ") VALUES (" + string.Join(", ", set.Select(i => "@v" + i)) + ")";
                client.ExecuteNonQuery(sql, set.Select(i => new SmartParam("@v" + i, row.Values[i])).ToArray());
                row.Changed.Clear();
            }

            added.Clear();

            foreach (SmartRow row in rows.Where(r => r.Changed.Count > 0))
            {
                // Checked per changed row, so a table with no changed rows never throws.
                if (baseTable == null || keys.Count == 0)
                {
                    throw new InvalidOperationException("The query's table has no primary key to update by.");
                }

                var sql = new StringBuilder("UPDATE " + baseTable + " SET ");
                var parameters = new List<SmartParam>();
                sql.Append(string.Join(", ", row.Changed.Select(i => columns[i] + " = @v" + i)));
                parameters.AddRange(row.Changed.Select(i => new SmartParam("@v" + i, row.Values[i])));
                sql.Append(" WHERE ");
                // The @k names keep key values apart from the @v SET values even when a key column
                // is also in SET.
                sql.Append(string.Join(" AND ", keys.Select(k => k + " = @k" + Ordinal(k))));
                parameters.AddRange(keys.Select(k => new SmartParam("@k" + Ordinal(k), row.Values[Ordinal(k)])));
                client.ExecuteNonQuery(sql.ToString(), parameters.ToArray());
                row.Changed.Clear();
            }
        }

        public IEnumerator<SmartRow> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            // Only drops the rows held in memory; the reader and command were disposed in the
            // constructor, and the client is not disposed here.
            rows.Clear();
        }
    }
}
