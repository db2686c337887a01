namespace GalraNo.Data
{
    /// <summary>
    /// A cell of a SmartRow; assigning a new SmartValue to a cell marks the row changed.
    /// </summary>
    public class SmartValue : NGValue
    {
        public SmartValue(object value)
            : base(value)
        {
        }

        public SmartValue(string value)
            : base(value)
        {
        }

        public static implicit operator SmartValue(string value)
        {
            return new SmartValue(value);
        }
    }
}
