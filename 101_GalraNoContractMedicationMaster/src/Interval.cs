namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// How a custom dosage order's Interval reads: a count of doses per unit
    /// (FrequencyInterval), or one dose every so many units (IntervalPeriod).
    /// </summary>
    public enum Interval
    {
        FrequencyInterval,
        IntervalPeriod
    }
}
