namespace GalraNo.Contract.EHR
{
    /// <summary>
    /// The session's clinical state: the chart loaded for the patient that is open.
    /// </summary>
    public class ClinicalContext
    {
        public GalraNo.Contract.ClinicalChart.ClinicalChart Chart { get; set; }
    }
}
