namespace GalraNo.DataAccess.ECLPatient.StorageLocations
{
    using GalraNo.Core;
    using GalraNo.Data;

    /// <summary>
    /// Class provides the functionality to get/save document storage locations
    /// </summary>
    public class DocumentStorageLocation : StorageLocation
    {
        /// <summary>
        /// the storage location id column of pm_prctice_prefs
        /// </summary>
        protected override string PracticePrefsStorageLocationIdColumn
        {
            // Overrides the base column lookup so this subclass resolves the practice's document
            // storage id from pm_prctice_prefs rather than another storage kind's column.
            get
            {
                // Must match the column name in pm_prctice_prefs exactly; a rename there breaks
                // the lookup for every practice.
                return "document_storage_id";
            }
        }

        /// <summary>
        /// gets DocumentStorageLocation singleton object using db client
        /// </summary>
        /// <param name="DB">database Client</param>
        /// <param name="practice">practice</param>
        /// <returns>document storage location object</returns>
        public static DocumentStorageLocation GetInstance(DatabaseClient DB, string practice)
        {
            // based on the singleton pattern http://en.wikipedia.org/wiki/Singleton_pattern
            return (DocumentStorageLocation)StorageLocation.GetInstance(DB, null, null, null, null, typeof(DocumentStorageLocation), practice);
        }

        /// <summary>
        /// Gets Document Storage Location Singleton object using InstanceMgr
        /// </summary>
        /// <param name="instance">instancemgr object</param>
        /// <param name="dsn">data source </param>
        /// <param name="uid">userid</param>
        /// <param name="pwd">password</param>
        /// <param name="practice">practice</param>
        /// <returns>document storage location object</returns>
        public static DocumentStorageLocation GetInstance(InstanceMgr instance, string dsn, string uid, string pwd, string practice)
        {
            // based on the singleton pattern http://en.wikipedia.org/wiki/Singleton_pattern
            return (DocumentStorageLocation)StorageLocation.GetInstance(null, instance, dsn, uid, pwd, typeof(DocumentStorageLocation), practice);
        }

        /// <summary>
        /// gets DocumentStorageLocation singleton object using practice param
        /// </summary>
        /// <param name="practice">practice</param>
        /// <returns>document storage location object</returns>
        public static DocumentStorageLocation GetInstance(string practice)
        {
            // Open a database connection...
            using (DatabaseClient DB = new DatabaseClient(InstanceMgr.ProcessInstance))
            {
                // based on the singleton pattern http://en.wikipedia.org/wiki/Singleton_pattern
                return (DocumentStorageLocation)StorageLocation.GetInstance(DB, null, null, null, null, typeof(DocumentStorageLocation), practice);
            }
        }
    }
}
