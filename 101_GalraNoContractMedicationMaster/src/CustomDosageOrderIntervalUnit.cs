namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// The time units of a custom dosage order's interval and duration.
    /// </summary>
    public enum CustomDosageOrderIntervalUnit
    {
        Hour,
        Day,
        Week,
        Month
    }
}
