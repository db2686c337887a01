#region

using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using GalraNo.Contract.Vault;

#endregion

namespace GalraNo.DataAccess.FileVault
{
    /// <summary>
    /// Fetches the file from the specified location.
    /// </summary>
    [MessageContract]
    public class FileRequest: IExtensibleDataObject 
    {
        /// <summary>
        /// Under MessageContract every field here travels as a SOAP header rather than in the body.
        /// </summary>
        [MessageHeader]
        public System.Guid entityId;

        /// <summary>
        /// FileVault opens this as a file path. DBVault only copies it into the returned FileName.
        /// </summary>
        [MessageHeader]
        public string fileName;

        [MessageHeader]
        public string dsn;

		[MessageHeader]
		public string uid;

		[MessageHeader]
		public string pwd;

        /// <summary>
        /// Chooses the database table in DBVault. entityId is matched against that table's binaryid
        /// column.
        /// </summary>
        [MessageHeader]
        public DocumentRepository repository;

        // IExtensibleDataObject
        public ExtensionDataObject ExtensionData { get; set; }
    }


    /// <summary>
    /// Interface for File Vault
    /// </summary>
    [ServiceContract(Namespace = "GalraNo.DataAccess.FileVault", Name = "Vault")]
    public interface IVault
    {
        /// <summary>
        /// Stores the specified request in-process.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        void Store(NGFileInfo request);


        /// <summary>
        /// Retrieves the specified request in-process.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        [OperationContract]
        NGFileInfo Retrieve(FileRequest request);

		[OperationContract]
		Stream GetStream(string aa);
	}
}
