using System;
using System.Data;
using System.Data.Common;

namespace GalraNo.Data
{
    /// <summary>
    /// Reads a query's rows one at a time, forward only; the current row's cells are read by
    /// column name.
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
        /// Moves to the next row; false when there is none.
        /// </summary>
        public bool Read()
        {
            return reader.Read();
        }

        public SmartValue this[string column]
        {
            get { return new SmartValue(reader[column]); }
        }

        public void Dispose()
        {
            reader.Dispose();
            command.Dispose();
        }
    }
}
