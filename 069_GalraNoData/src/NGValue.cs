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

        /// <summary>
        /// True for a null value or empty text.
        /// </summary>
        public bool IsNullOrEmpty
        {
            get { return string.IsNullOrEmpty(GetString()); }
        }

        /// <summary>
        /// The value as text; a null value gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return GetString() ?? string.Empty;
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

        /// <summary>
        /// The id as text; a null value gives null.
        /// </summary>
        public string GetGuid()
        {
            return GetString();
        }

        public Guid GetSysGuid()
        {
            return Value is Guid ? (Guid)Value : new Guid(GetString());
        }

        /// <summary>
        /// Gives Guid.Empty for a null value.
        /// </summary>
        public Guid GetSysGuidSafe()
        {
            return Value == null ? Guid.Empty : GetSysGuid();
        }

        public T ConvertTo<T>()
        {
            return (T)ConvertTo(typeof(T));
        }

        /// <summary>
        /// The value as the given type. Null gives the type's default (DateTime.MinValue for a
        /// date); Y/N read as true/false, and text is parsed into Guids, dates and numbers.
        /// </summary>
        public object ConvertTo(Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (Value == null)
            {
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            }

            if (target.IsInstanceOfType(Value))
            {
                return Value;
            }

            if (target == typeof(Guid))
            {
                return GetSysGuid();
            }

            if (target == typeof(bool) && Value is string)
            {
                return GetString() == "Y" || GetString() == "1" || string.Equals(GetString(), bool.TrueString, StringComparison.OrdinalIgnoreCase);
            }

            if (target == typeof(DateTime) && Value is string)
            {
                // Dates kept as text: empty means none, eight digits are yyyyMMdd.
                DateTime date;
                return GetString().Length == 0 ? DateTime.MinValue : DateTime.TryParseExact(GetString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.Parse(GetString(), CultureInfo.InvariantCulture);
            }

            if (target == typeof(char))
            {
                return GetChar();
            }

            if (target.IsEnum)
            {
                return Value is string ? Enum.Parse(target, GetString(), true) : Enum.ToObject(target, Value);
            }

            return Convert.ChangeType(Value, target, CultureInfo.InvariantCulture);
        }

        public int GetInt32()
        {
            return ConvertTo<int>();
        }

        public DateTime GetDateTime()
        {
            return (DateTime)ConvertTo(typeof(DateTime));
        }

        /// <summary>
        /// Gives 0 for a null value.
        /// </summary>
        public double GetDoubleSafe()
        {
            return Value == null ? 0 : Convert.ToDouble(Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives 0 for a null value.
        /// </summary>
        public decimal GetDecimalSafe()
        {
            return Value == null ? 0 : Convert.ToDecimal(Value, CultureInfo.InvariantCulture);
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
