namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// The kinds of note on a prescription.
    /// </summary>
    public enum RxNoteTypeId
    {
        None,
        General,
        Patient,
        Prescribe,
        Stop
    }
}
