using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ClinicalChart
{
    /// <summary>
    /// The application that generated an order.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "Application")]
    public enum Application
    {
        [EnumMember]
        Unknown
    }

    /// <summary>
    /// The kind of an order.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "OrderType")]
    public enum OrderType
    {
        [EnumMember]
        Diagnostic
    }

    /// <summary>
    /// The status a lab reports for a panel or a result.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ResultStatus")]
    public enum ResultStatus
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Preliminary,
        [EnumMember]
        Final,
        [EnumMember]
        Corrected,
        [EnumMember]
        Cancelled,
        [EnumMember]
        Pending
    }

    /// <summary>
    /// A lab or diagnostic order of the patient.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientOrder")]
    public class PatientOrder
    {
        [DataMember]
        public Guid OrderNumber { get; set; }

        [DataMember]
        public Guid EncounterID { get; set; }

        [DataMember]
        public Guid PersonID { get; set; }

        [DataMember]
        public string EnterpriseID { get; set; }

        [DataMember]
        public string PracticeID { get; set; }

        [DataMember]
        public string UFONumber { get; set; }

        [DataMember]
        public bool DeleteInd { get; set; }

        [DataMember]
        public Application GeneratedBy { get; set; }

        [DataMember]
        public OrderType OrderType { get; set; }

        [DataMember]
        public string GalraNoStatus { get; set; }

        [DataMember]
        public string InterfaceMessage { get; set; }

        [DataMember]
        public string SignoffPerson { get; set; }

        [DataMember]
        public Guid TestLocationID { get; set; }

        [DataMember]
        public string TestLocation { get; set; }

        [DataMember]
        public Guid OrderingProviderID { get; set; }

        [DataMember]
        public string OrderingProvider { get; set; }

        [DataMember]
        public string TestStatus { get; set; }

        [DataMember]
        public string OrderDescription { get; set; }

        [DataMember]
        public int LabID { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public bool HasComments { get; set; }

        [DataMember]
        public bool HasDocuments { get; set; }
    }

    /// <summary>
    /// A panel of lab results reported for an order.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ReportedPanel")]
    public class ReportedPanel
    {
        public ReportedPanel()
        {
            Results = new List<ReportedResult>();
        }

        [DataMember]
        public Guid PanelID { get; set; }

        [DataMember]
        public Guid OrderID { get; set; }

        [DataMember]
        public string PracticeID { get; set; }

        [DataMember]
        public string ObsBatteryID { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string GalraNoDescription { get; set; }

        [DataMember]
        public DateTime OrderCreateDateTime { get; set; }

        [DataMember]
        public DateTime CollectionDateTime { get; set; }

        [DataMember]
        public DateTime CreateDate { get; set; }

        [DataMember]
        public string PanelComment { get; set; }

        [DataMember]
        public ResultStatus ResultStatus { get; set; }

        [DataMember]
        public List<ReportedResult> Results { get; set; }

        /// <summary>
        /// A copy of the panel; with deep, its results are copies too, so removing or changing
        /// them leaves this panel's results as they are.
        /// </summary>
        public ReportedPanel Clone(bool deep)
        {
            ReportedPanel copy = (ReportedPanel)MemberwiseClone();
            copy.Results = deep
                ? Results.ConvertAll(r => (ReportedResult)r.Copy())
                : new List<ReportedResult>(Results);
            return copy;
        }

        /// <summary>
        /// True when the panel is left out by the filter's panel criteria (battery id and
        /// collection dates) under the matching mode.
        /// </summary>
        public bool IsFiltered(ResultsFilter filter, ResultsMatchingMode matchMode)
        {
            var matches = new List<bool>();
            if (!string.IsNullOrEmpty(filter.ObsBatteryID))
                matches.Add(string.Equals(ObsBatteryID, filter.ObsBatteryID, StringComparison.OrdinalIgnoreCase));
            if (filter.FromDate.HasValue)
                matches.Add(CollectionDateTime >= filter.FromDate.Value);
            if (filter.ToDate.HasValue)
                matches.Add(CollectionDateTime <= filter.ToDate.Value);
            return ResultsFilter.IsFiltered(matches, matchMode);
        }
    }

    /// <summary>
    /// One observation of a reported panel.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ReportedResult")]
    public class ReportedResult
    {
        [DataMember]
        public Guid PanelID { get; set; }

        [DataMember]
        public string ObservationID { get; set; }

        [DataMember]
        public int ObxSequence { get; set; }

        [DataMember]
        public int DisplaySequence { get; set; }

        [DataMember]
        public string ClinicalName { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string Flag { get; set; }

        [DataMember]
        public string Units { get; set; }

        [DataMember]
        public string Range { get; set; }

        [DataMember]
        public DateTime ObsDateTime { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public ResultStatus ResultStatus { get; set; }

        /// <summary>
        /// A copy of the result.
        /// </summary>
        internal object Copy()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// True when the result is left out by the filter's result criteria (observation id and
        /// abnormal flag) under the matching mode.
        /// </summary>
        public bool IsFiltered(ResultsFilter filter, ResultsMatchingMode matchMode)
        {
            var matches = new List<bool>();
            if (!string.IsNullOrEmpty(filter.ObservationID))
                matches.Add(string.Equals(ObservationID, filter.ObservationID, StringComparison.OrdinalIgnoreCase));
            if (filter.AbnormalOnly)
                matches.Add(!string.IsNullOrWhiteSpace(Flag) && Flag.Trim() != "N");
            return ResultsFilter.IsFiltered(matches, matchMode);
        }
    }

    /// <summary>
    /// The observation ids under which a panel carries a document or an image instead of a
    /// result.
    /// </summary>
    public static class ReportedDocument
    {
        public static string DocumentObsID
        {
            get { return "DOCUMENT"; }
        }

        public static string ImageObsID
        {
            get { return "IMAGE"; }
        }
    }
}
