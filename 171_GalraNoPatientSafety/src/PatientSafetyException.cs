using System;

namespace GalraNo.Contract.Mobile.ClinicalChart
{
    /// <summary>
    /// Raised when a record read back within a write's transaction is not what was written, or is
    /// still there after a delete; the write is then rolled back.
    /// </summary>
    [Serializable]
    public class PatientSafetyException : Exception
    {
        public PatientSafetyException(string message)
            : base(message)
        {
        }
    }
}
