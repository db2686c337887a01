/*
 * Declares a WCF service contract with one operation, which builds a phone call document from
 * practice, location, provider, encounter, note and chart inputs and returns it as a memory
 * stream.
 */
#region Using Directives

using System;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.iFX.Contract;
using System.IO;

#endregion

namespace GalraNo.Engine.Mobile.PhoneCallDocumentGenerator
{
    /// <summary>
    /// Besides its one operation, the contract inherits the members of IService.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPhoneCallDocumentGeneratorEngine : IService
    {
        // ReSharper disable AssignNullToNotNullAttribute
        [OperationContract]
        MemoryStream PreparePhoneCallDocument(string enterpriseId, string practiceId, Guid locationId, Guid providerId, Guid encounterId, string note, PatientEncounter encounter, ClinicalChart chart);
        // ReSharper restore AssignNullToNotNullAttribute
    }
}
