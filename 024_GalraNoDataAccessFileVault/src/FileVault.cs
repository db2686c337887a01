using System;
using System.IO;
using System.ServiceModel;
using GalraNo.Contract.Vault;
using GalraNo.Core.Logging;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.FileVault
{
    /// <summary>
    /// This is the service for file vault
    /// <remarks>This service works in-proc. It will run in the appdomain(process) where it is instantiated.</remarks>
    /// </summary>
    [InProcServiceBehavior]
    public class FileVault : InProcServiceBase, IVault
    {
        /// <summary>
        /// Stores the specified context.
        /// </summary>
        /// <param name="request">The context.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Store(NGFileInfo request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieves the specified conext.
        /// </summary>
        /// <param name="request">conext.</param>
        /// <returns></returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public NGFileInfo Retrieve(FileRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("FileRequest object is NULL");
            }

            //Log the file being retrieved
            Logger.Trace("NGFileInfo.Retrieve() is trying to retrieve file: " + request.fileName);

            // fileName is used as the path itself; a relative name resolves against the process's
            // current directory.
            string fullPath = request.fileName;

            //Check existance of the file
            if (!File.Exists(fullPath))
            {
                Logger.Trace("NGFileInfo.Retrieve() cannot find file: " + request.fileName);
                throw new FileNotFoundException("File not found: ", request.fileName);
            }

            FileInfo file = new FileInfo(fullPath);
            NGFileInfo fileInfo = null;
            FileStream fileStream;
            try
            {
                fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read);

                fileInfo = new NGFileInfo();
                fileInfo.FileName = request.fileName;
                // Length is the size on disk when it is read here. Later changes to the file are
                // not reflected.
                fileInfo.Length = file.Length;

                fileInfo.FileByteStream = fileStream;
            }
            catch (Exception ex)
            {
                throw new FileNotFoundException("Unable to stream requested file.", fullPath, ex);
            }

            // OperationContext.Current must be non-null here, so this method only works inside a
            // service operation. The stream is handed to the reply, and disposal is left to
            // OperationCompleted, which runs after the reply is sent.
            OperationContext context = OperationContext.Current;
            //When the operation completes, let's call back and clean up the streams.
            context.OperationCompleted += (sender, args) =>
            {
                if (fileInfo != null)
                {
                    if (fileInfo.FileByteStream != null)
                    {
                        fileInfo.FileByteStream.Dispose();
                    }
                }
            };
            return fileInfo;
        }

        public System.IO.Stream GetStream(string aa)
        {
            FileStream file = new FileStream("C:\\Downloads\\en_windows_7_enterprise_x64_dvd_x15-70749.iso", FileMode.Open, FileAccess.Read);
            return file;
        }

    }
}
