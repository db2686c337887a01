namespace GalraNo.iFX.Cache
{
    /// <summary>
    /// The preferences a prescription is validated against: which fields are required, whether
    /// the quantity may be text, and the controlled-substance refill limit of the medication.
    /// </summary>
    public class ValidationPreferences
    {
        public bool SigRequired { get; set; }

        public bool StopDateRequired { get; set; }

        public bool DiagnosisRequired { get; set; }

        public bool AllowNonNumericQuantity { get; set; }

        /// <summary>
        /// The DEA class of the medication; "0" when it is not controlled.
        /// </summary>
        public string DeaId { get; set; }

        public bool CheckDeaRefillLimit { get; set; }

        public bool DeaRefillLimitUserOverride { get; set; }
    }
}
