namespace GalraNo.Contract.EHR
{
    /// <summary>
    /// A session's clinical context: the chart it has open.
    /// </summary>
    public class ClinicalContext
    {
        public GalraNo.Contract.ClinicalChart.ClinicalChart Chart { get; set; }
    }
}
