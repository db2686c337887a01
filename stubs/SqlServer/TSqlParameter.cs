// Stand-in for SQL Server command parameters: SQLite's parameters take input only, so the stand-in
// keeps its own, with their direction, and binds their values to SQLite when the command runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace GalraNo.Stubs.SqlServer
{
    public sealed class TSqlParameter : DbParameter
    {
        private DbType dbType = DbType.String;

        /// <summary>
        /// Whether DbType was set; otherwise SQLite takes the type from the value.
        /// </summary>
        internal bool HasDbType { get; private set; }

        public override DbType DbType
        {
            get { return dbType; }
            set
            {
                dbType = value;
                HasDbType = true;
            }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            dbType = DbType.String;
            HasDbType = false;
        }
    }

    public sealed class TSqlParameterCollection : DbParameterCollection
    {
        private readonly List<TSqlParameter> items = new List<TSqlParameter>();

        public override int Count
        {
            get { return items.Count; }
        }

        public override object SyncRoot
        {
            get { return ((ICollection)items).SyncRoot; }
        }

        /// <summary>
        /// A null value is added to the list as it stands in this stub, unlike
        /// SqlParameterCollection, which throws ArgumentNullException for null. Any other type
        /// still fails the cast with InvalidCastException.
        /// </summary>
        public override int Add(object value)
        {
            items.Add((TSqlParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                Add(value);
            }
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(object value)
        {
            return items.Contains((TSqlParameter)value);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return items.IndexOf((TSqlParameter)value);
        }

        public override int IndexOf(string parameterName)
        {
            return items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            items.Insert(index, (TSqlParameter)value);
        }

        public override void Remove(object value)
        {
            items.Remove((TSqlParameter)value);
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            items.RemoveAt(IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return items[IndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            items[index] = (TSqlParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            items[IndexOf(parameterName)] = (TSqlParameter)value;
        }
    }
}
