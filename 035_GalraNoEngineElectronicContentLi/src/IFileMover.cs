/*
 * Defines the WCF contract for fetching stored files: Retrieve returns file content tagged with
 * its format, and GetStream returns a stream.
 */
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Contract.Vault;
using System.ServiceModel;
using System.IO;

namespace GalraNo.Engine.ElectronicContentLib
{
     [ServiceContract(Name = "FileMover", Namespace = "GalraNo.Engine.ElectronicContentLib")]
    public interface IFileMover
    {
        [OperationContract]
        NGFileInfo Retrieve(FetchRequest request);

        [OperationContract]
        Stream GetStream(string aa);

    }
}
