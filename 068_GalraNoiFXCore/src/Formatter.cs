using System.Linq;

namespace GalraNo.iFX.Formatter
{
    /// <summary>
    /// Formats names for display.
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// "Last, First Middle", leaving out the parts that are empty.
        /// </summary>
        public static string ToFullName(string lastName, string firstName, string middleName)
        {
            string given = string.Join(" ", new[] { firstName, middleName }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            string last = string.IsNullOrWhiteSpace(lastName) ? string.Empty : lastName.Trim();
            if (last.Length == 0 || given.Length == 0)
            {
                return last + given;
            }

            return last + ", " + given;
        }
    }
}
