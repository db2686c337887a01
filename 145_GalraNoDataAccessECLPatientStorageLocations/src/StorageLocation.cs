using System;
using System.Collections.Concurrent;
using System.IO;
using GalraNo.Core;
using GalraNo.Data;

namespace GalraNo.DataAccess.ECLPatient.StorageLocations
{
    /// <summary>
    /// Where a practice stores one kind of file: the storage that the practice's preference
    /// column of pm_prctice_prefs names, in a subfolder named after the practice. Without such a
    /// storage the location is not enabled. One instance per kind and practice, read once.
    /// </summary>
    public abstract class StorageLocation
    {
        private static readonly ConcurrentDictionary<string, StorageLocation> Instances = new ConcurrentDictionary<string, StorageLocation>();

        /// <summary>
        /// The column of pm_prctice_prefs that holds the storage id of this kind of file.
        /// </summary>
        protected abstract string PracticePrefsStorageLocationIdColumn { get; }

        public bool Enabled { get; private set; }

        public string Location { get; private set; }

        public string SubLocation { get; private set; }

        /// <summary>
        /// The location of the given kind for the practice, read through the client given, else
        /// through a new client of the main database.
        /// </summary>
        public static StorageLocation GetInstance(DatabaseClient db, InstanceMgr instance, string dsn, string uid, string pwd, Type type, string practice)
        {
            return Instances.GetOrAdd(type.FullName + "|" + practice, key =>
            {
                var location = (StorageLocation)Activator.CreateInstance(type);
                if (db != null)
                {
                    location.Load(db, practice);
                }
                else
                {
                    using (var client = new DatabaseClient(instance))
                    {
                        location.Load(client, practice);
                    }
                }

                return location;
            });
        }

        private void Load(DatabaseClient db, string practice)
        {
            Guid storageId = db.ExecuteSmartValue("SELECT " + PracticePrefsStorageLocationIdColumn + " FROM pm_prctice_prefs WHERE practice_id = @practice", new SmartParam("@practice", practice)).GetSysGuidSafe();
            if (storageId == Guid.Empty)
            {
                return;
            }

            string folder = db.ExecuteSmartValue("SELECT connection_info FROM storage WHERE storage_id = @storageId", new SmartParam("@storageId", storageId)).GetString();
            if (!string.IsNullOrEmpty(folder))
            {
                Enabled = true;
                Location = folder;
                SubLocation = practice + Path.DirectorySeparatorChar;
            }
        }
    }
}
