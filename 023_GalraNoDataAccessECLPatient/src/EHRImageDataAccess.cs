/*
 * Finds where one patient image is stored and describes it as a FileProperty. GetEHRImage reads
 * the patient_images row for the ID and takes the storage type from the current DoEnableDbStorage
 * system preference. It then fills the folder fields for file-system storage or a connection
 * string for database storage. The file format comes from the stored file name's extension rather
 * than from a column.
 */
using System;
using System.Data;
using System.Text;
using System.Linq;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;
using System.ServiceModel;
using System.IO;

namespace GalraNo.DataAccess.ECLPatient
{
    /// <summary>
    /// Retrieves the storage location of images kept on the file system or in the database.
    /// </summary>
    public class EHRImageDataAccess : InProcServiceBase, IEHRImage
    {
        #region IEHRImage Members

        [OperationBehavior(TransactionScopeRequired = false)]
        public FileProperty GetEHRImage(Guid imageId)
        {
            // An empty ID is rejected before any query and outside the try, so it is not wrapped
            // in DataException.
            if (imageId == Guid.Empty)
            {
                throw new ApplicationException("Invalid Image ID");
            }

            StringBuilder sql = new StringBuilder();
            sql.Append(" SELECT i.image_id, i.image_file, i.location, i.sub_location FROM patient_images i ");
            sql.Append(" WHERE i.image_id = @imageId ");
            FileProperty result = null;

            try
            {
                using (DatabaseClient DBClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand cmd = DBClient.CreateDBCommand(sql.ToString(), new SmartParam("@imageId", imageId)))
                    {
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            // If the ID occurs more than once, the last matching row wins.
                            while (dr.Read())
                            {
                                result = new FileProperty();

                                char storageType = PreferenceCache.Groups.System.First().Preference<char>(SystemInformationKey.DoEnableDbStorage);
                                // '1' selects database storage, and any other preference character
                                // selects the file system.
                                if (storageType == '1')
                                {
                                    result.StorageType = StorageType.Database;
                                }
                                else
                                {
                                    result.StorageType = StorageType.FileSystem;
                                }

                                //Fields | 0 : image_id | 1 : image_file | 2 : location | 3 : sub_location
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
                                        // Unlike documents, images fall back to the
                                        // BinaryDirectory preference when both location columns
                                        // are empty.
                                        result.Location = PreferenceHelper.GetUniversalPreference(string.Empty, UniversalPreferenceKey.BinaryDirectory);
                                    }
                                }
                                else
                                {
                                    result.DSN = PreferenceHelper.GetUniversalPreference(string.Empty, UniversalPreferenceKey.MainDbConnectionString);
                                }

                                // Extension keeps the leading dot, so image_file 'scan.jpg' gives
                                // FileFormat '.JPG', and a name with no extension gives an empty
                                // format. Location is null in database mode, which is why the ??
                                // fallback to an empty string is needed.
                                FileInfo storageFile = new FileInfo(Path.Combine(result.Location ?? string.Empty, result.FileName));
                                result.FileFormat = storageFile.Extension.ToUpper();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the query or in building the result, including one from FileInfo,
                // is wrapped as DataException.
                throw new DataException("Error getting FileLocation from database.", ex);
            }

            if (result == null)
            {
                // Raised outside the try, so a missing row stays an ApplicationException.
                throw new ApplicationException("FileLocation not found for ImageID: " + imageId);
            }

            return result;
        }

        #endregion
    }
}
