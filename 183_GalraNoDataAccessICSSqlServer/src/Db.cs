using System;
using System.Collections.Generic;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;

namespace GalraNo.DataAccess.ICS.SqlServer
{
    /// <summary>
    /// The statements of the ICS driver, each on its own connection to the main database.
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// Runs a statement; the number of rows it changed.
        /// </summary>
        internal static int Execute(string sql, params SmartParam[] parameters)
        {
            using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                return client.ExecuteNonQuery(sql, parameters);
            }
        }

        /// <summary>
        /// The rows of a query, each read into a record.
        /// </summary>
        internal static List<T> Select<T>(string sql, Func<SmartRow, T> read, params SmartParam[] parameters)
        {
            var records = new List<T>();
            using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var table = new SmartDataTable(sql, client, parameters))
                {
                    foreach (SmartRow row in table)
                    {
                        records.Add(read(row));
                    }
                }
            }

            return records;
        }

        /// <summary>
        /// The first record found; with none, an ApplicationException names what was looked for.
        /// </summary>
        internal static T First<T>(List<T> records, string what, object key)
        {
            if (records.Count == 0)
            {
                throw new ApplicationException(string.Format("{0} {1} is not found.", what, key));
            }

            return records[0];
        }
    }
}
