using System;
using System.Globalization;

namespace GalraNo.Data
{
    /// <summary>
    /// A value read from the database, with typed getters; DBNull reads as null.
    /// </summary>
    public class NGValue
    {
        public NGValue(object value)
        {
            Value = value is DBNull ? null : value;
        }

        public object Value { get; private set; }

        public bool IsNull
        {
            get { return Value == null; }
        }

        public string GetString()
        {
            return Value == null ? null : Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The first character of the text; a null or empty value gives '\0'.
        /// </summary>
        public char GetChar()
        {
            string text = GetString();
            return string.IsNullOrEmpty(text) ? '\0' : text[0];
        }

        public Guid GetSysGuid()
        {
            return Value is Guid ? (Guid)Value : new Guid(GetString());
        }

        /// <summary>
        /// Gives 0 for a null value.
        /// </summary>
        public int GetInt32Safe()
        {
            return Value == null ? 0 : Convert.ToInt32(Value, CultureInfo.InvariantCulture);
        }
    }
}
