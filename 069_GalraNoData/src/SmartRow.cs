using System;
using System.Collections.Generic;

namespace GalraNo.Data
{
    /// <summary>
    /// A row of a SmartDataTable, indexed by column name or position.
    /// </summary>
    public class SmartRow
    {
        private readonly SmartDataTable table;
        private readonly object[] values;

        internal SmartRow(SmartDataTable table, object[] values)
        {
            this.table = table;
            this.values = values;
            Changed = new HashSet<int>();
        }

        internal HashSet<int> Changed { get; private set; }

        internal object[] Values
        {
            get { return values; }
        }

        public SmartValue this[int index]
        {
            get { return new SmartValue(values[index]); }
            set
            {
                values[index] = value == null || value.Value == null ? DBNull.Value : value.Value;
                Changed.Add(index);
            }
        }

        public SmartValue this[string column]
        {
            get { return this[table.Ordinal(column)]; }
            set { this[table.Ordinal(column)] = value; }
        }

        /// <summary>
        /// The row's own values, set as they are (e.g. a byte array) without a SmartValue.
        /// </summary>
        public SmartRowValues InnerDataRow
        {
            get { return new SmartRowValues(this); }
        }

        /// <summary>
        /// The values of a row by column name, unwrapped.
        /// </summary>
        public class SmartRowValues
        {
            private readonly SmartRow row;

            internal SmartRowValues(SmartRow row)
            {
                this.row = row;
            }

            public object this[string column]
            {
                get { return row.values[row.table.Ordinal(column)]; }
                set
                {
                    int index = row.table.Ordinal(column);
                    row.values[index] = value ?? DBNull.Value;
                    row.Changed.Add(index);
                }
            }
        }
    }
}
