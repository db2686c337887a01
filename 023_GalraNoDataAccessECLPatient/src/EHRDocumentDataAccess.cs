/*
 * Stores and locates EHR patient documents, either as files under a configured folder or as binary
 * rows in a database, and records each saved document in patient_documents and view_history.
 * GetEHRDocument reads one patient_documents row and builds a FileProperty that tells the caller
 * where the content lives. SaveEHRDocument picks the storage target through GetStorageLocation and
 * writes the content with StoreFile. It then calls UpdateDatabase, which inserts the
 * patient_documents row and then calls UpdateViewHistory. The system preference DoEnableDbStorage
 * decides between database and file system, and it is read again on each call, so reading and
 * saving follow the current setting rather than anything stored with a document.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;
using GalraNo.DataAccess.ECLPatient.StorageLocations;
using System.ServiceModel;
using System.Text;
using System.IO;

namespace GalraNo.DataAccess.ECLPatient
{
    [GalraNo.iFX.Server.Core.InProcServiceBehavior()]
    public class EHRDocumentDataAccess : InProcServiceBase, IEHRDocument
    {
        #region IEHRDocument Members

        [OperationBehavior(TransactionScopeRequired = false)]
        public FileProperty GetEHRDocument(Guid documentId)
        {
            // This check runs before the try block, so an empty ID raises ApplicationException
            // directly rather than a wrapped DataException.
            if (documentId == Guid.Empty)
            {
                throw new ApplicationException("Invalid Document ID");
            }

            StringBuilder sql = new StringBuilder();
            sql.Append(" SELECT d.document_id, d.document_file, d.location, d.sub_location, d.file_format FROM patient_documents d ");
            // The ID is passed as a parameter. The other columns are read by ordinal in the order
            // selected here, so changing this column list means changing the indexes below.
            sql.Append(" WHERE d.document_id = @documentId ");
            // Stays null when no row matches, and the check after the try turns that into a
            // not-found error.
            FileProperty result = null;

            try
            {
                using (DatabaseClient DBClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand cmd = DBClient.CreateDBCommand(sql.ToString(), new SmartParam("@documentId", documentId)))
                    {
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            // If several rows share the ID, each one replaces result, so the last
                            // row read wins.
                            while (dr.Read())
                            {
                                result = new FileProperty();

                                // The storage type comes from the current system preference, not
                                // from the row: '1' means database and any other character means
                                // file system.
                                char storageType = PreferenceCache.Groups.System.First().Preference<char>(SystemInformationKey.DoEnableDbStorage);
                                if (storageType == '1')
                                {
                                    result.StorageType = StorageType.Database;
                                }
                                else
                                {
                                    result.StorageType = StorageType.FileSystem;
                                }

                                /* Fields | 0: document_id, 1: document_file, 2: location, 3: sub_location, 4: file_format */
                                if (dr.IsDBNull(0))
                                {
                                    result.ID = Guid.Empty;
                                }
                                else
                                {
                                    result.ID = dr.GetGuid(0);
                                }

                                if (dr.IsDBNull(1))
                                {
                                    result.FileName = string.Empty;
                                }
                                else
                                {
                                    result.FileName = dr.GetString(1);
                                }

                                // Location columns are read only in file-system mode. In database
                                // mode Location and SubLocation stay unset and DSN is filled
                                // instead.
                                if (result.StorageType == StorageType.FileSystem)
                                {
                                    if (dr.IsDBNull(2))
                                    {
                                        result.Location = string.Empty;
                                    }
                                    else
                                    {
                                        result.Location = dr.GetString(2);
                                    }

                                    if (dr.IsDBNull(3))
                                    {
                                        result.SubLocation = string.Empty;
                                    }
                                    else
                                    {
                                        result.SubLocation = dr.GetString(3);
                                    }

                                    // Legacy support
                                    if (string.IsNullOrEmpty(result.Location) && string.IsNullOrEmpty(result.SubLocation))
                                    {
                                        // A row with neither a location nor a sub-location falls
                                        // back to the practice binary directory preference. For
                                        // example, location NULL and sub_location '' both become
                                        // empty, so Location becomes that directory.
                                        result.Location = PreferenceHelper.GetUniversalPreference(string.Empty, UniversalPreferenceKey.PracticeBinaryDirectory);
                                    }
                                }
                                else
                                {
                                    // DSN is the main database connection string preference, not
                                    // the 'Document' connection string that StoreFile may use for
                                    // the blob.
                                    result.DSN = PreferenceHelper.GetUniversalPreference(string.Empty, UniversalPreferenceKey.MainDbConnectionString);
                                }

                                if (dr.IsDBNull(4))
                                {
                                    result.FileFormat = string.Empty;
                                }
                                else
                                {
                                    result.FileFormat = dr.GetString(4);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening, querying or reading, including a failed preference
                // lookup, surfaces as DataException with the cause as its inner exception.
                throw new DataException("Error getting FileLocation from database.", ex);
            }

            // This check sits outside the try, so a missing row is reported as
            // ApplicationException and is not wrapped.
            if (result == null)
            {
                throw new ApplicationException("Document not found in Database, DocumentID=" + documentId.ToString());
            }

            return result;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public FileProperty SaveEHRDocument(EHRPatientDocument patientDocument, MemoryStream ehrDocument)
        {
            // property is the object returned to the caller. In file-system mode StoreFile later
            // fills its ID, FileName and FileSize.
            FileProperty property = GetStorageLocation();

            // Only a non-empty SubLocation, which comes from enabled per-practice settings,
            // replaces the document's own Location and SubLocation. In database or legacy mode,
            // UpdateDatabase inserts the values already on patientDocument.
            if (!String.IsNullOrEmpty(property.SubLocation))
            {
                patientDocument.Location = property.Location;
                patientDocument.SubLocation = property.SubLocation;
            }

            // Add the doc to the database or filesystem, 
            // then update the database.
            StoreFile(property, patientDocument, ehrDocument);
            // Runs only after StoreFile returns, so a failed write leaves no patient_documents or
            // view_history rows.
            UpdateDatabase(patientDocument);

            return property;
        }

        public FileProperty GetStorageLocation()
        {
            if (DocumentIsStoredToDatabase())
            {
                return GetDatabaseStorageLocation();
            }

            return GetFileSystemStorageLocation();
        }

        private bool DocumentIsStoredToDatabase()
        {
            char storageType = PreferenceCache.Groups.System.First().Preference<char>(SystemInformationKey.DoEnableDbStorage);
            return (storageType == '1');
        }

        /// <summary>
        /// The database target has no folder, only the main connection string preference as DSN.
        /// </summary>
        private FileProperty GetDatabaseStorageLocation()
        {
            var property = new FileProperty()
            {
                StorageType = StorageType.Database,
                DSN = PreferenceHelper.GetUniversalPreference(string.Empty, UniversalPreferenceKey.MainDbConnectionString)
            };

            return property;
        }

        private FileProperty GetFileSystemStorageLocation()
        {
            var property = new FileProperty()
            {
                StorageType = StorageType.FileSystem
            };

            // Settings are looked up by the current session's practice ID.
            DocumentStorageLocation locationSettings = GetDocumentStorageLocationForCurrentPractice();

            // Files may be stored to the current or a specified practice's folder.
            if (locationSettings.Enabled)
            {
                // When settings are enabled, both folder parts come from them. Otherwise
                // SubLocation stays unset and only the common binary directory is used.
                property.Location = locationSettings.Location;
                property.SubLocation = locationSettings.SubLocation;
            }
            else
            {
                // Legacy Support: Files are stored to the common binary folder.
                property.Location = PreferenceHelper.GetUniversalPreference(string.Empty, UniversalPreferenceKey.PracticeBinaryDirectory);
            }

            return property;
        }

        private DocumentStorageLocation GetDocumentStorageLocationForCurrentPractice()
        {
            using (var DBClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // Opens its own main-database connection for this one lookup and disposes it on
                // return.
                return DocumentStorageLocation.GetInstance(DBClient, Session.PracticeId);
            }
        }

        private void StoreFile(FileProperty data, EHRPatientDocument patientDocument, MemoryStream ehrDocument)
        {
            if (data.StorageType == StorageType.FileSystem)
            {
                // Copies the document ID onto the returned property so that it matches the
                // patient_documents row inserted later.
                data.ID = patientDocument.ID;

                if (!Directory.Exists(data.Location))
                {
                    Directory.CreateDirectory(data.Location);
                }

                // Location and SubLocation are joined by plain concatenation, so any separator
                // must already be in the stored values. For example, Location 'C:\Docs\' and
                // SubLocation 'P12\' give 'C:\Docs\P12\<id>.doc'. The file name matches
                // document_file in UpdateDatabase.
                data.FileName = Path.Combine(data.Location + data.SubLocation, (patientDocument.ID.ToString() + ".doc"));
                data.FileSize = ehrDocument.Length;

                // Creates the full target folder, including any missing parents, before the file
                // is opened.
                Directory.CreateDirectory(data.Location + data.SubLocation);
                // CreateNew throws IOException if a file with this ID already exists. An existing
                // document is therefore never overwritten, and the save stops before any database
                // insert.
                FileStream fs = new FileStream(data.FileName, FileMode.CreateNew);

                // GetBuffer can be longer than the data, so only the first Length bytes are
                // written. The Int32 cast requires Length to fit in an int.
                fs.Write(ehrDocument.GetBuffer(), 0, (Int32)ehrDocument.Length);
                fs.Flush();
                fs.Close();
            }
            else if (data.StorageType == StorageType.Database)
            {
                string blobDbConnectionString = this.GetBlobDatabaseConnectionString();

                using (DatabaseClient DBClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, blobDbConnectionString))
                {
                    var timeZoneHelper = DBClient.TimeZoneDbHelper;
                    var serverTime = timeZoneHelper.ServerNow;
                    // The timestamp combines the database server's current time with the session
                    // time zone and is used for both the create and modify columns.
                    var now = new ServerDateTime(timeZoneHelper, serverTime, Session.TimeZone);

                    // Returns an empty table with the binarydatadoc column schema, so NewRow has
                    // every column.
                    var table = SetupDataTable("binarydatadoc", DBClient);
                    var row = table.NewRow();

                    row["enterprise_id"] = patientDocument.EnterpriseID.ToSmartValue();
                    row["practice_id"] = patientDocument.PracticeID.ToSmartValue();
                    row["binaryid"] = patientDocument.ID.ToSmartValue();
                    // 'WRD' matches the file_format that UpdateDatabase writes for the same
                    // document.
                    row["binarytype"] = "WRD".ToSmartValue();
                    row["binarydescription"] = patientDocument.Description.ToSmartValue();
                    row["created_by"] = Session.UserId.ToSmartValue();
                    row["modified_by"] = Session.UserId.ToSmartValue();
                    row["create_timestamp"] = now.ServerTime.ToSmartValue();
                    row["modify_timestamp"] = now.ServerTime.ToSmartValue();
                    // The content is set through InnerDataRow as a byte array, and ToArray copies
                    // exactly Length bytes from the stream.
                    row.InnerDataRow["binarydata"] = ehrDocument.ToArray();

                    table.Add(row);
                    // Update sends the added row to the blob database chosen above.
                    table.Update();
                }
            }
        }

        /// <summary>
        /// Uses the 'Document' connection string from application configuration when it is present
        /// and non-empty, otherwise the main one. The database driver stays Settings.MainDbDriver
        /// either way.
        /// </summary>
        private string GetBlobDatabaseConnectionString()
        {
            string blobDbConnectionString = Settings.MainDbConnectionString;

            ConnectionStringSettings documentSettings = ConfigurationManager.ConnectionStrings["Document"];
            string Document = documentSettings != null ? documentSettings.ConnectionString : null;
            if (!string.IsNullOrEmpty(Document))
            {
                blobDbConnectionString = Document;
            }

            return blobDbConnectionString;
        }

        private void UpdateDatabase(EHRPatientDocument patientDocument)
        {
            // Inserts one patient_documents row, then records view history. document_file and
            // file_format repeat the '<id>.doc' name and 'WRD' type that StoreFile uses.
            string insSql = "INSERT INTO patient_documents " +
                           "(enterprise_id, practice_id, enc_id, person_id, document_id, document_file, document_desc, file_format, signoff_status, created_by, modified_by, create_timestamp, modify_timestamp, create_timestamp_tz, modify_timestamp_tz, location, sub_location) " +
                            "VALUES " +
                           "(@enterpriseId, @practiceId, @encounterId, @personId, @documentId, @documentFile, @documentDesc, @fileFormat, @signoffStatus, @createdBy, @modifiedBy, @createTimestamp, @modifyTimestamp, @createTz, @modifyTz, @location, @subLocation)";

            using (DatabaseClient DBClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                var timeZoneHelper = DBClient.TimeZoneDbHelper;
                var serverTime = timeZoneHelper.ServerNow;
                var now = new ServerDateTime(timeZoneHelper, serverTime, Session.TimeZone);

                List<SmartParam> dataToInsert = new List<SmartParam>();
                dataToInsert.Add(new SmartParam("@enterpriseId", patientDocument.EnterpriseID, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@practiceId", patientDocument.PracticeID, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@encounterId", patientDocument.EncounterID, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@personId", patientDocument.PersonID, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@documentId", patientDocument.ID, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@documentFile", (patientDocument.ID.ToString() + ".doc"), ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@documentDesc", patientDocument.Description, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@fileFormat", "WRD", ParameterDirection.Input));
                // Sign-off status is inserted as NULL, and the explicit INTEGER type gives that
                // null parameter a database type.
                dataToInsert.Add(new SmartParam("@signoffStatus", null, DBCommand.DbDataTypes.INTEGER, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@createdBy", Session.UserId, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@modifiedBy", Session.UserId, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@createTimestamp", now.ServerTime, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@modifyTimestamp", now.ServerTime, ParameterDirection.Input));
                // Both time-zone columns take the reference ID of the same server time used for
                // the timestamps.
                dataToInsert.Add(new SmartParam("@createTz", now.ReferenceId, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@modifyTz", now.ReferenceId, ParameterDirection.Input));
                // Location values are typed VARCHAR explicitly. They may be null when the document
                // kept no folder values of its own.
                dataToInsert.Add(new SmartParam("@location", patientDocument.Location, DBCommand.DbDataTypes.VARCHAR, ParameterDirection.Input));
                dataToInsert.Add(new SmartParam("@subLocation", patientDocument.SubLocation, DBCommand.DbDataTypes.VARCHAR, ParameterDirection.Input));

                DBClient.ExecuteNonQuery(insSql, dataToInsert.ToArray());
            }

            // View history is written after the insert, on separate connections.
            UpdateViewHistory(patientDocument);
        }

        private void UpdateViewHistory(EHRPatientDocument patientDocument)
        {
            // Category IDs are resolved first on their own connection, which is closed before the
            // view_history connection opens.
            IEnumerable<Guid> lookupIds = LookupCategoryIds(patientDocument.Categories);

            using (DatabaseClient DBClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // Writes one row per resolved category, so a document with no matching categories
                // gets no view history rows.
                foreach (Guid lookupid in lookupIds)
                {
                    var timeZoneHelper = DBClient.TimeZoneDbHelper;
                    var serverTime = timeZoneHelper.ServerNow;
                    // Server time is fetched again for each row, so rows from one save may differ
                    // slightly in enc_timestamp.
                    var now = new ServerDateTime(timeZoneHelper, serverTime, Session.TimeZone);

                    var table = SetupDataTable("view_history", DBClient);
                    var row = table.NewRow();

                    row["enterprise_id"] = patientDocument.EnterpriseID.ToSmartValue();
                    row["practice_id"] = patientDocument.PracticeID.ToSmartValue();
                    // Each row gets a new key.
                    row["view_history_id"] = Guid.NewGuid().ToSmartValue();
                    row["enc_id"] = patientDocument.EncounterID.ToSmartValue();
                    row["cat_id"] = lookupid.ToSmartValue();
                    row["person_id"] = patientDocument.PersonID.ToSmartValue();
                    row["object_type"] = "D".ToSmartValue();
                    row["object_desc"] = patientDocument.Description.ToSmartValue();
                    row["object_id"] = patientDocument.Description.ToSmartValue();
                    row["enc_timestamp"] = now.ServerTime.ToSmartValue();

                    table.Add(row);
                    table.Update();
                }
            }
        }

        /// <summary>
        /// Looks up each category name by exact cat_desc and keeps the matches in input order.
        /// Names whose lookup gives Guid.Empty are dropped. Duplicate names give duplicate IDs and
        /// therefore duplicate view history rows, and a null collection throws when enumerated.
        /// </summary>
        private IEnumerable<Guid> LookupCategoryIds(IEnumerable<string> categories)
        {
            List<Guid> ids = new List<Guid>();

            using (DatabaseClient DBClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                foreach (string category in categories)
                {
                    Guid lookupId = DBClient.ExecuteSmartValue("select cat_id from view_categories_mstr where cat_desc = @category", new SmartParam("@category", category)).GetSysGuidSafe();

                    if (lookupId != Guid.Empty)
                    {
                        ids.Add(lookupId);
                    }
                }
            }

            return ids;
        }

        private SmartDataTable SetupDataTable(string tableName, DatabaseClient db)
        {
            // WHERE 1=2 is never true, so the query returns no rows but supplies the table's
            // columns for NewRow. tableName is inserted into the SQL text as given, and the
            // callers here pass fixed names.
            return new SmartDataTable(string.Format("SELECT * FROM {0} WHERE 1=2", tableName), db);
        }

        #endregion
    }
}
