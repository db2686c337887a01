using System.ServiceModel;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.Mobile.PhoneCalls
{
    /// <summary>
    /// Saves a phone-call note of the open chart as an EHR document.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPhoneCallManager : IService
    {
        /// <summary>
        /// Saves the note on today's unlocked encounter; null when there is none.
        /// </summary>
        [OperationContract]
        EHRPatientDocument SavePhoneCall(string content);
    }
}
