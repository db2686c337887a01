using System;
using System.Data.Common;

namespace GalraNo.Data
{
    /// <summary>
    /// The rows a query returns, read one at a time with Read().
    /// </summary>
    public class SmartDataReader : IDisposable
    {
        private readonly DbCommand command;
        private readonly DbDataReader reader;

        public SmartDataReader(string sql, DatabaseClient client, params SmartParam[] parameters)
        {
            command = client.CreateCommand(sql, parameters);
            reader = command.ExecuteReader();
        }

        /// <summary>
        /// The current row's value of the column.
        /// </summary>
        public SmartValue this[string column]
        {
            get { return new SmartValue(reader[column]); }
        }

        /// <summary>
        /// Moves to the next row; false when there is none.
        /// </summary>
        public bool Read()
        {
            return reader.Read();
        }

        public void Dispose()
        {
            reader.Dispose();
            command.Dispose();
        }
    }
}
