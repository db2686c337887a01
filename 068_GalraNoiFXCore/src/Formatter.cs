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
    }
}
