/*
 * A WCF service contract for the medication master. Each method is an OperationContract that
 * clients call remotely, and this interface carries only the signatures. The operations build
 * medications from search results, produce sig lists and sig text, look up providers, locations,
 * units and PRN reasons, and check dosing for a provider.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.MedicationMaster;
using GalraNo.iFX.Contract;

namespace GalraNo.Engine.MedicationMaster
{
    /// <summary>
    /// The medication master's rules: medications from search results, sigs and dosage orders,
    /// dose limits and their checks, quantity and duration of a prescription.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IMedicationMasterEngine : IService
    {
        [OperationContract]
        Contract.MedicationMaster.MedicationMaster GetMedicationFromSearchResult(MedicationMasterSearchResult msd);

        [OperationContract]
        string GetDosingInformation(DosingCriteria criteria);

        [OperationContract]
        string ValidateDosing(Guid providerId, DosingCriteria criteria);

        [OperationContract]
        IEnumerable<Sig> GetSimpleSigList(int medId, Guid providerId);

        /// <summary>
        /// Takes two provider ids, the second passed as currentProviderId; the simple list is keyed
        /// by medId instead of gcnSeqNo.
        /// </summary>
        [OperationContract]
        IEnumerable<Sig> GetFullSigList(int gcnSeqNo, Guid providerId, Guid currentProviderId);

        [OperationContract]
        IEnumerable<string> GetPrnReasonList();

        [OperationContract]
        IEnumerable<ProviderInformation> GetProviderList();

        [OperationContract]
        IEnumerable<LocationInformation> GetLocationList();

        [OperationContract]
        IEnumerable<SigUnit> GetSigUnitList();

        [OperationContract]
        string GetDeaId(int medId, int gcnSeqNo);

        /// <summary>
        /// Computes quantity and duration from a stored dosage order, identified by its integer id.
        /// </summary>
        [OperationContract]
        DosingQuantityAndDuration CalculateDosingQuantityAndDurationFromDosageOrder(int poeostrid);

        /// <summary>
        /// Computes quantity and duration from a custom dosage order, the same type that
        /// GetCustomDosageOrderFromDosageOrder returns.
        /// </summary>
        [OperationContract]
        DosingQuantityAndDuration CalculateDosingQuantityAndDurationFromCustomDosageOrder(CustomDosageOrder customDosageOrder);

        [OperationContract]
        CustomDosageOrder GetCustomDosageOrderFromDosageOrder(int poeostrid);

        /// <summary>
        /// Looks a custom dosage order up by its id together with a transaction id.
        /// </summary>
        [OperationContract]
        CustomDosageOrder GetCustomDosageOrderForId(Guid id, Guid transactionId);

        /// <summary>
        /// Gives a result object for a custom order, while GetSigFromDosageOrder gives plain text
        /// for a stored one.
        /// </summary>
        [OperationContract]
        SigFromCustomDosageOrderResult GetSigFromCustomDosageOrder(CustomDosageOrder customDosageOrder);

        [OperationContract]
        string GetSigFromDosageOrder(DosageOrder dosageOrder);
    }
}
