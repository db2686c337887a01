namespace GalraNo.Contract.EHR
{
    /// <summary>
    /// The clinical state a session keeps between calls: the chart of the patient it has open.
    /// </summary>
    public class ClinicalContext
    {
        /// <summary>
        /// The open patient's chart; null until a chart is loaded.
        /// </summary>
        public ClinicalChart.ClinicalChart Chart { get; set; }
    }
}
