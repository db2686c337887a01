/*
 * Reads the target database's version string once, on first access to CurrentVersion, and keeps it
 * in a static field for later calls. It opens a client with the main database driver and
 * connection string from Settings and queries the newest row of the version table.
 * DBVersionHelper.Instantiate uses this value to choose a driver assembly.
 */
using System;
using System.Data;
using System.Text;
using GalraNo.Core;
using GalraNo.iFX.Core;
using GalraNo.Data;

namespace GalraNo.DataAccess.DBVersionProvider
{
    internal static class SystemDBVersion
    {
        private static bool _isInitialized = false;
        private static string _currentVersion;

        #region methods

        private static void Initialize()
        {
            try
            {
                StringBuilder query = new StringBuilder();

                // Ordering by create_timestamp descending and taking one row selects the most
                // recently created version entry.
                query.Append("select top 1 version from version order by create_timestamp desc");

                using (DatabaseClient databaseClient 
                    = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCommand 
                        = databaseClient.CreateDBCommand(query.ToString(), new SmartParam[] { }))
                    {
                        using (IDataReader theReader = dbCommand.ExecuteReader(CommandBehavior.Default))
                        {
                            // The query returns at most one row; if the table is empty,
                            // _currentVersion keeps its previous value, which is null on first
                            // use.
                            while (theReader.Read())
                            {
                                // A NULL version throws before _isInitialized is set, so the next
                                // access to CurrentVersion runs the query again.
                                if (theReader.IsDBNull(0))
                                {
                                    throw new ApplicationException(
                                        "DBVersionProvider is unable to detect the version of the target DB. " +
                                        "The version column of the latest row in version " +
                                        "table is NULL");
                                }
                                else
                                {
                                    // GetString expects the version column to hold a string value.
                                    _currentVersion = theReader.GetString(0);
                                }
                            }

                            theReader.Close();
                        }
                    }
                }
            }
            catch (Exception theException)
            {
                throw theException;
            }

            // Reached only when the query finished without throwing, including the case where no
            // row was returned.
            _isInitialized = true;
        }

        #endregion


        #region properties
        public static string CurrentVersion
        {
            get
            {
               if (!_isInitialized)
                  Initialize();
               return _currentVersion; 
            }
            private set
            {
               _currentVersion = value;
            }
        }
        #endregion

    }


}
