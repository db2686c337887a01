/*
 * Fetches the stored bytes of a patient document or image. Retrieve first turns the request's
 * repository and entity ID into a storage record through LocateFile, then builds a vault request
 * from that record. It reads from the database vault or the file-system vault according to the
 * record's storage type, and tags the result with a binary format taken from the record's format
 * code. LocateFile uses one of three data-access services, one per repository kind, and returns a
 * blank FileProperty for any other kind. Retrieve also registers a handler on the current WCF
 * operation that deletes the path held in _tempFile once the operation completes.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.Vault;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.DataAccess;
using GalraNo.DataAccess.FileVault;
using GalraNo.DataAccess.ECLPatient ;
using GalraNo.Contract.ImageProcessor;
using System.IO;

namespace GalraNo.Engine.ElectronicContentLib
{
    [GalraNo.iFX.Server.Core.InProcServiceBehaviorAttribute]
    public class FileMover : GalraNo.iFX.Server.Core.InProcServiceBase, IFileMover
    {
        /// <summary>
        /// Holds the path that the completion handler registered in Retrieve deletes if a file
        /// exists there.
        /// </summary>
        private string _tempFile = "";

        [OperationBehavior(TransactionScopeRequired = false)]
        public NGFileInfo Retrieve(FetchRequest request)
        {
            // For a repository kind that LocateFile does not handle, this is a default
            // FileProperty, so DSN, location and format hold default values.
            FileProperty property = LocateFile(request);

            GalraNo.DataAccess.FileVault.FileRequest inputRequest = new GalraNo.DataAccess.FileVault.FileRequest();
            inputRequest.dsn = property.DSN;
            inputRequest.repository = request.repository;
            inputRequest.entityId = request.EntityId;
            // File-system entries get a full path of Location, SubLocation and FileName; for
            // example "D:\Store", "p1" and "a.pdf" give "D:\Store\p1\a.pdf". Path.Combine drops
            // the earlier parts if a later part is rooted. Other storage types pass only the file
            // name.
            if (property.StorageType == StorageType.FileSystem)
            {
                inputRequest.fileName = Path.Combine(property.Location, property.SubLocation);
                inputRequest.fileName = Path.Combine(inputRequest.fileName, property.FileName);                
            }
            else
                inputRequest.fileName = property.FileName;

            NGFileInfo file;
            // Only Database storage goes to DBVault; FileSystem and any other storage type go to
            // FileVault.
            if (property.StorageType == StorageType.Database)
                using (var Vault = new GalraNo.iFX.Server.Core.InProcServiceStreamed<DBVault, IVault>())
                {
                    file = new NGFileInfo();
                    file = Vault.Proxy.Retrieve(inputRequest);
                }
            else
                using (var Vault = new GalraNo.iFX.Server.Core.InProcServiceStreamed<FileVault, IVault>())
                {
                    file = new NGFileInfo();
                    file = Vault.Proxy.Retrieve(inputRequest);

                }

            if (file == null)
                throw new ApplicationException("Unable to retrive NGFileInfo from Vault DAL");

            // Format codes are compared in upper case, so "pdf" and "PDF" both map to
            // PortableDocumentFile; a null or unknown code gets Default.
            if (property.FileFormat != null)
            {
                if (property.FileFormat.ToUpper().Equals("WRD"))
                    file.BinaryType = FileFormat.NativeDataFile;
                else if (property.FileFormat.ToUpper().Equals("HED"))
                    file.BinaryType = FileFormat.HighEndDocument;
                else if (property.FileFormat.ToUpper().Equals("RTF"))
                    file.BinaryType = FileFormat.RichTextFormat;
                else if (property.FileFormat.ToUpper().Equals("PDF"))
                    file.BinaryType = FileFormat.PortableDocumentFile;
                else
                    file.BinaryType = FileFormat.Default;
            }
            else
                file.BinaryType = FileFormat.Default;

            
            // OperationContext.Current is null outside a WCF call, so Retrieve has to run inside a
            // service operation for this registration to succeed.
            OperationContext operationContext = OperationContext.Current;
            operationContext.OperationCompleted += (sender, args) =>
            {
                if (System.IO.File.Exists(_tempFile))
                {
                    try
                    {
                        // Deletion errors are swallowed so that cleanup cannot fail an operation
                        // that has already completed.
                        System.IO.File.Delete(_tempFile);
                    }
                    catch { }
                }
            };

            return file;
        }

        /// <summary>
        /// Each branch disposes its proxy in a finally block, so the service is released even when
        /// the lookup throws. ICS pages are found by entity ID plus frame number, while EHR
        /// documents and images are found by entity ID alone.
        /// </summary>
        private FileProperty LocateFile(FetchRequest request)
        {
            FileProperty fileProperty = new FileProperty();
            switch (request.repository)
            {
                case DocumentRepository.ICSDocument:
                    GalraNo.iFX.Server.Core.InProcService<ECLPatientDataAccess, GalraNo.DataAccess.ECLPatient.IECLPatientDataAccess> patientService = new GalraNo.iFX.Server.Core.InProcService<ECLPatientDataAccess, GalraNo.DataAccess.ECLPatient.IECLPatientDataAccess>();
                    try
                    {
                        fileProperty = patientService.Proxy.GetPage(request.EntityId, request.FrameNbr);
                    }
                    finally
                    {
                        if (patientService != null)
                            patientService.Dispose();
                    }
                    break;
                case DocumentRepository.EHRDocument:
                    GalraNo.iFX.Server.Core.InProcService<EHRDocumentDataAccess, GalraNo.DataAccess.ECLPatient.IEHRDocument> ehrDocument = new GalraNo.iFX.Server.Core.InProcService<EHRDocumentDataAccess, GalraNo.DataAccess.ECLPatient.IEHRDocument>();
                    try
                    {
                        fileProperty = ehrDocument.Proxy.GetEHRDocument(request.EntityId);
                    }
                    finally
                    {
                        if (ehrDocument != null)
                            ehrDocument.Dispose();
                    }
                    break;
                case DocumentRepository.EHRImage:
                    GalraNo.iFX.Server.Core.InProcService<EHRImageDataAccess, GalraNo.DataAccess.ECLPatient.IEHRImage> ehrImage = new GalraNo.iFX.Server.Core.InProcService<EHRImageDataAccess, GalraNo.DataAccess.ECLPatient.IEHRImage>();
                    try
                    {
                        fileProperty = ehrImage.Proxy.GetEHRImage(request.EntityId);
                    }
                    finally
                    {
                        if (ehrImage != null)
                            ehrImage.Dispose();
                    }
                    break;
            }

            return fileProperty;
        }

        /// <summary>
        /// Returns the stream produced by the file vault proxy's GetStream call.
        /// </summary>
        public Stream GetStream(string aa)
        {
            GalraNo.iFX.Server.Core.InProcServiceStreamed<FileVault, IVault> Vault = new GalraNo.iFX.Server.Core.InProcServiceStreamed<FileVault, IVault>();


            Stream respon=Vault.Proxy.GetStream("");
            return respon;
        }
    }
}
