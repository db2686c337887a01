using System.ServiceModel;

namespace GalraNo.iFX.Contract
{
    /// <summary>
    /// The base of every service contract: a client ends its use of a service with Dispose.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IService
    {
        [OperationContract]
        void Dispose();
    }
}
