/*
 * Declares the WCF service contracts for reading and changing a person's clinical chart data, with
 * asynchronous client-side twins for several of the read contracts. Read contracts take a person
 * id and an enterpriseChart flag. Write contracts mostly carry a transaction id alongside the
 * entity. Each internal Async interface sets its contract Name to that of a public synchronous
 * contract, so a client can reach the same service operation through a Begin/End pair while the
 * service implements only the plain method. Because of this pairing, the parameters and return
 * type of an async twin must stay in step with its synchronous contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.VitalSigns;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.DataAccess.Persons;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Internal set of encounter actions whose three values match the names of the Lock, Unlock and
    /// Delete operations on IEncounterHistoryDataAccess.
    /// </summary>
    internal enum enumEncounterAudit
    {
        LOCK,
        UNLOCK,
        DELETE
    }

    /// <summary>
    /// The contract Name IEncounterHistoryGet makes this the async client view of
    /// IEncounterHistoryGet, so BeginGetHistory/EndGetHistory address its GetHistory operation.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IEncounterHistoryGet")]
    interface IEncounterHistoryAsync
    {
        /// <summary>
        /// With AsyncPattern = true, WCF treats this Begin method and the End method of the same
        /// base name as one operation named GetHistory; the callback and state parameters do not go
        /// over the wire.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetHistory(Guid personId, bool enterpriseChart, AsyncCallback callBack, object state);

        /// <summary>
        /// The End half carries no OperationContract attribute; WCF finds it by name, and its
        /// return type must match GetHistory's result.
        /// </summary>
        Dictionary<Guid, PatientEncounter> EndGetHistory(IAsyncResult result);
    }

    /// <summary>
    /// Async client view of IPatientGet; EndGet must keep the string-keyed dictionary that
    /// IPatientGet.Get returns.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IPatientGet")]
    interface IPatientAsync
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGet(Guid personId, bool enterpriseChart, AsyncCallback callBack, object state);

        Dictionary<string, GalraNo.Contract.ClinicalChart.Patient> EndGet(IAsyncResult result);
    }

    /// <summary>
    /// Async client form of IPatientExtendedGet sharing its contract name; the result type is
    /// PatientExtended.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IPatientExtendedGet")]
    interface IPatientExtendedGetAsync
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGet(Guid personId, bool enterpriseChart, AsyncCallback callBack, object state);

        Dictionary<string, PatientExtended> EndGet(IAsyncResult result);
    }

    /// <summary>
    /// Async client form of IPatientHistoriesGet sharing its contract name.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IPatientHistoriesGet")]
    interface IPatientHistoriesGetAsync
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGet(Guid personId, bool enterpriseChart, AsyncCallback callBack, object state);

        Dictionary<Guid, PatientHistories> EndGet(IAsyncResult result);
    }

    /// <summary>
    /// Async client view of IPatientOrderGet through the shared contract name.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IPatientOrderGet")]
    interface IPatientOrderAsync
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGet(Guid personId, bool enterpriseChart, AsyncCallback callBack, object state);

        Dictionary<Guid, PatientOrder> EndGet(IAsyncResult result);
    }

    /// <summary>
    /// Async client view of IPatientMedicationGet; it covers only Get, so GetByUniqueId and
    /// GetNoteByUniqueId have no Begin/End form here.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IPatientMedicationGet")]
    interface IPatientMedicationAsync
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGet(Guid personId, bool enterpriseChart, AsyncCallback callBack, object state);

        Dictionary<Guid, PatientMedication> EndGet(IAsyncResult result);
    }

    /// <summary>
    /// Synchronous contract that IEncounterHistoryAsync binds to by name; renaming this interface
    /// or GetHistory breaks that binding.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IEncounterHistoryGet
    {
        [OperationContract]
        Dictionary<Guid, PatientEncounter> GetHistory(Guid personId, bool enterpriseChart);
    }

    /// <summary>
    /// Write contract for encounters; Lock and Unlock take the encounter id first and the person id
    /// second, while Delete takes the person id first.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IEncounterHistoryDataAccess
    {
        /// <summary>
        /// Returns a PatientEncounter, and the addSettings and transaction id travel with the new
        /// encounter.
        /// </summary>
        [OperationContract]
        PatientEncounter Add(PatientEncounter encounter, EncounterAddSettings addSettings, Guid smartTransactionId);

        [OperationContract]
        ClinicalChartResult Delete(Guid personId, Guid encounterId);

        [OperationContract]
        ClinicalChartResult Update(PatientEncounter encounter);

        [OperationContract]
        ClinicalChartResult Lock(Guid encounterId, Guid personId);

        [OperationContract]
        ClinicalChartResult Unlock(Guid encounterId, Guid personId);

        /// <summary>
        /// Returns the person ids that belong to a group id.
        /// </summary>
        [OperationContract]
        List<Guid> GetGroupsPersonIds(Guid groupId);
    }

    /// <summary>
    /// Chart-level contract: GetClinicalChart fills an existing chart for the ChartSection flags it
    /// is given, while Load builds a chart from a person id and enterprise, practice and user ids.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IClinicalChartDataAccess
    {
        /// <summary>
        /// ChartSection is a flags enum, so a caller can ask for several sections at once, for
        /// example Header | Documents.
        /// </summary>
        [OperationContract]
        GalraNo.Contract.ClinicalChart.ClinicalChart GetClinicalChart(GalraNo.Contract.ClinicalChart.ClinicalChart chart, ChartSection chartSection);

        [OperationContract]
        GalraNo.Contract.ClinicalChart.ClinicalChart Load(Guid personId, string enterpriseId, string practiceId, string userId);
    }

    /// <summary>
    /// Write contract for allergies; each change carries a smart transaction id, and the two List
    /// operations return lookup values for reactions and severities.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientAllergyDataAccess
    {
        [OperationContract]
        void Update(PatientAllergy allergy, Guid smartTransactionId);

        [OperationContract]
        void Add(PatientAllergy allergy, Guid smartTransactionId);

        [OperationContract]
        void AddAllergies(IEnumerable<PatientAllergy> allergies, Guid smartTransactionId);

        [OperationContract]
        void Delete(Guid personId, Guid allergyUniqId, Guid smartTransactionId);

        /// <summary>
        /// ReviewAll takes a collection of allergies and reports the outcome as a bool, with no
        /// transaction id.
        /// </summary>
        [OperationContract]
        bool ReviewAll(IEnumerable<PatientAllergy> patientAllergy);

        [OperationContract]
        IEnumerable<AllergyReaction> ListReactions();

        [OperationContract]
        IEnumerable<AllergySeverity> ListSeverities();
    }

    /// <summary>
    /// Read contract for allergies; unlike most Get contracts here, it also takes a smart
    /// transaction id.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientAllergyGet
    {
        /// <summary>
        /// Results are keyed by Guid, and the enterpriseChart flag selects between enterprise-wide
        /// and practice-level data.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, PatientAllergy> Get(Guid personId, bool enterpriseChart, Guid smartTransactionId);

        [OperationContract]
        PatientAllergy GetByUniqueId(Guid uniqueId, Guid smartTransactionId);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientDiagnosisDataAccess
    {
        [OperationContract]
        void Update(PatientDiagnosis diagnosis, Guid smartTransactionId);

        [OperationContract]
        void Add(PatientDiagnosis diagnosis, Guid smartTransactionId);

        [OperationContract]
        void Delete(Guid personId, Guid patientDiagnosisId, Guid smartTransactionId);

        [OperationContract]
        IEnumerable<DiagnosisStatus> ListStatus();

        [OperationContract]
        IEnumerable<DiagnosisSeverity> ListSeverities();
    }

    /// <summary>
    /// Read contract for diagnoses, shaped like IPatientAllergyGet: Get by person and
    /// GetByUniqueId, both with a transaction id.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientDiagnosisGet
    {
        [OperationContract]
        Dictionary<Guid, PatientDiagnosis> Get(Guid personId, bool enterpriseChart, Guid smartTransactionId);

        [OperationContract]
        PatientDiagnosis GetByUniqueId(Guid patientDiagnosisIds, Guid smartTransactionId);
    }

    /// <summary>
    /// Patient read contract; unlike most Get contracts in this file, it keys its results by string
    /// rather than Guid.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientGet
    {
        [OperationContract]
        Dictionary<string, GalraNo.Contract.ClinicalChart.Patient> Get(Guid personId, bool enterpriseChart);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientExtendedGet
    {
        [OperationContract]
        Dictionary<string, PatientExtended> Get(Guid personId, bool enterpriseChart);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientHistoriesGet
    {
        [OperationContract]
        Dictionary<Guid, PatientHistories> Get(Guid personId, bool enterpriseChart);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientOrderGet
    {
        [OperationContract]
        Dictionary<Guid, PatientOrder> Get(Guid personId, bool enterpriseChart);
    }

    /// <summary>
    /// Write contract for medications; its operations name the transaction parameter transactionId
    /// rather than smartTransactionId.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientMedicationDataAccess
    {
        [OperationContract]
        bool Update(PatientMedication medication, Guid transactionId);

        /// <summary>
        /// Add and Renew take canCreateEncounter and a user id; Add reports success as a bool.
        /// </summary>
        [OperationContract]
        bool Add(PatientMedication medication, bool canCreateEncounter, string userId, Guid transactionId);

        /// <summary>
        /// Renew returns a Guid rather than a bool.
        /// </summary>
        [OperationContract]
        Guid Renew(PatientMedication medication, bool canCreateEncounter, string userId, Guid transactionId);

        [OperationContract]
        string GetLastNote(Guid uniqueId, Guid personId);

        [OperationContract]
        void AddNote(RxNote note, Guid transactionId);

        [OperationContract]
        bool IsMedicationAvailable(int medId);

        /// <summary>
        /// The flag is passed as a string, together with the practice id and person id.
        /// </summary>
        [OperationContract]
        void SetNoActiveMedsInd(Guid personId, string practiceId, string flag, Guid transactionid);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientMedicationGet
    {
        [OperationContract]
        Dictionary<Guid, PatientMedication> Get(Guid personId, bool enterpriseChart);

        [OperationContract]
        PatientMedication GetByUniqueId(Guid medicationUniqueId, Guid smartTransactionId);

        [OperationContract]
        RxNote GetNoteByUniqueId(Guid noteId, Guid smartTransactionId);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientProcedureDataAccess
    {
        [OperationContract]
        void Add(PatientProcedure procedure, Guid smartTransactionId);

        [OperationContract]
        void Update(PatientProcedure procedure, Guid smartTransactionId);

        [OperationContract]
        void Delete(Guid personId, Guid procedureUniqId, Guid smartTransactionId);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientProcedureGet
    {
        [OperationContract]
        Dictionary<Guid, PatientProcedure> Get(Guid personId, bool enterpriseChart, Guid smartTransactionId);

        [OperationContract]
        PatientProcedure GetByUniqueId(Guid patientProcedureId, Guid smartTransactionId);
    }

    /// <summary>
    /// Order writes expose only AddOrder, which takes no transaction id.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientOrderCrud
    {
        [OperationContract]
        void AddOrder(PatientOrder order);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientResultGet
    {
        [OperationContract]
        Dictionary<Guid, ReportedPanel> Get(Guid personId, bool enterpriseChart);
    }

    /// <summary>
    /// Async client view of IPatientResultGet through the shared contract name.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IPatientResultGet")]
    interface IPatientResultAsync
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGet(Guid personId, bool enterpriseChart, AsyncCallback callBack, object state);

        Dictionary<Guid, ReportedPanel> EndGet(IAsyncResult result);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientResultCrud
    {
        [OperationContract]
        void AddPanel(ReportedPanel panel);

        /// <summary>
        /// The Name setting exposes this method as GetOrderResults on the wire, so clients must
        /// call GetOrderResults even though the method is GetResults.
        /// </summary>
        [OperationContract(Name="GetOrderResults")]
        IEnumerable<ReportedPanel> GetResults(Guid orderID, bool showConfidential);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientReportGet
    {
        [OperationContract]
        Dictionary<Guid, PatientReport> Get(Guid personId, bool enterpriseChart);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientVitalSignsDataAccess
    {
        [OperationContract]
        GalraNo.Contract.VitalSigns.VitalSigns GetLatestVitalSigns(Guid personId);

        [OperationContract]
        IEnumerable<GalraNo.Contract.VitalSigns.VitalSigns> GetVitalSigns(Guid personId);
    }

    /// <summary>
    /// Async client view of IPatientVitalSignsDataAccess that covers only GetLatestVitalSigns;
    /// GetVitalSigns cannot be reached through this interface.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com", Name = "IPatientVitalSignsDataAccess")]
    interface IPatientVitalSignsDataAccessAsync
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetLatestVitalSigns(Guid personId, AsyncCallback callBack, object state);

        GalraNo.Contract.VitalSigns.VitalSigns EndGetLatestVitalSigns(IAsyncResult result);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientEquipmentReportGet
    {
        [OperationContract]
        Dictionary<Guid, PatientEquipmentReport> Get(Guid personId, bool enterpriseChart);
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface ITemplateAuditGet
    {
        [OperationContract]
        Dictionary<Guid, TemplateAudit> Get(Guid personId, bool enterpriseChart);
    }

    /// <summary>
    /// Mode checks for a person's chart; EditMode also takes a session id and source application
    /// name.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IActiveModules
    {
        [OperationContract]
        bool EditMode(Guid personId, string sessionId, string sourceApplication);

        [OperationContract]
        bool ReadOnlyMode(Guid personId);
    }
}
