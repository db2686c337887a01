using System.Linq;

namespace GalraNo.iFX.Formatter
{
    /// <summary>
    /// Formats values for display.
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// A person's name as "Last, First Middle"; empty parts are left out.
        /// </summary>
        public static string ToFullName(string lastName, string firstName, string middleName)
        {
            string given = string.Join(" ", new[] { firstName, middleName }.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()));
            string last = (lastName ?? string.Empty).Trim();
            if (last.Length == 0 || given.Length == 0)
            {
                return last + given;
            }
            return last + ", " + given;
        }
    }
}
