namespace GalraNo.iFX.Core
{
    /// <summary>
    /// One field that differs between two versions of a record.
    /// </summary>
    public class CompareResult
    {
        public string FieldName { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
