using System.Linq;

namespace GalraNo.iFX.Formatter
{
    /// <summary>
    /// Formats a person's name for display and audit: "Last, First Middle", or "First Middle" when
    /// there is no last name.
    /// </summary>
    public static class Formatter
    {
        public static string ToFullName(this string lastName, string firstName, string middleName)
        {
            var first = firstName == null ? string.Empty : firstName.Trim();
            var middle = middleName == null ? string.Empty : middleName.Trim();
            if (string.IsNullOrEmpty(lastName))
                return string.Format("{0} {1}", first, middle).Trim();
            return string.Format("{0}, {1} {2}", lastName.Trim(), first, middle).Trim();
        }

        /// <summary>
        /// "City, ST 12345"; parts that are empty are left out.
        /// </summary>
        public static string ToCityStateZip(this string city, string state, string zipCode)
        {
            string stateZip = string.Join(" ", new[] { state, zipCode }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
            return string.Join(", ", new[] { city, stateZip }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        /// <summary>
        /// The address lines and the city, state and zip code on one line, separated by commas;
        /// parts that are empty are left out.
        /// </summary>
        public static string ToFullAddress(this string addressLine1, string addressLine2, string city, string state, string zipCode)
        {
            return string.Join(", ", new[] { addressLine1, addressLine2, city.ToCityStateZip(state, zipCode) }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        /// <summary>
        /// A US number of ten digits as "(555) 123-4567", of seven digits as "123-4567"; any other
        /// number stays as it is.
        /// </summary>
        public static string ToUSPhoneNumber(this string phoneNumber)
        {
            string digits = new string((phoneNumber ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digits.Length == 10)
                return string.Format("({0}) {1}-{2}", digits.Substring(0, 3), digits.Substring(3, 3), digits.Substring(6));
            if (digits.Length == 7)
                return string.Format("{0}-{1}", digits.Substring(0, 3), digits.Substring(3));
            return phoneNumber;
        }
    }
}
