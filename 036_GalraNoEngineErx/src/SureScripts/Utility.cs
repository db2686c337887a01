using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace GalraNo.Engine.Erx.SureScripts
{
    /// <summary>
    /// Conversions between message text and values: dates, ids, mailbox addresses and the NCPDP
    /// codes of dose forms and strength units.
    /// </summary>
    public static class Utility
    {
        private static readonly string[] DateFormats =
        {
            "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.f", "yyyy-MM-ddTHH:mm:ss.fZ", "yyyy-MM-ddTHH:mm:ssZ",
            "yyyy-MM-ddTHH:mm:ss.ff", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ"
        };

        private static readonly Dictionary<string, string> DoseForms = new Dictionary<string, string>
        {
            { "C42998", "Tablet" }, { "C25158", "Capsule" }, { "C42986", "Solution" }, { "C42994", "Suspension" },
            { "C28944", "Cream" }, { "C42966", "Ointment" }, { "C42933", "Gel" }, { "C42944", "Inhalant" }
        };

        private static readonly Dictionary<string, string> Units = new Dictionary<string, string>
        {
            { "C28253", "mg" }, { "C28254", "mL" }, { "C48155", "g" }, { "C28251", "mcg" }, { "C48579", "unit" }
        };

        /// <summary>
        /// The date that stands for "no date" in messages.
        /// </summary>
        public static DateTime DefaultDate()
        {
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// A message date (yyyy-MM-dd, yyyyMMdd or a UTC time stamp); DefaultDate when it is none
        /// of these.
        /// </summary>
        public static DateTime ConvertToDate(string value)
        {
            DateTime date;
            if (DateTime.TryParseExact((value ?? string.Empty).Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date))
            {
                return date;
            }

            return DefaultDate();
        }

        /// <summary>
        /// A message id as SureScripts writes it: 32 hex digits.
        /// </summary>
        public static string ToSSGuid(Guid id)
        {
            return id.ToString("N");
        }

        /// <summary>
        /// The party id of a mailbox address ("mailto:1234567.ncpdp@surescripts.com" gives
        /// "1234567"); a bare id is given back as it is.
        /// </summary>
        public static string GetIDFromEMail(string address)
        {
            var id = (address ?? string.Empty).Trim();
            if (id.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                id = id.Substring("mailto:".Length);
            }

            int end = id.IndexOfAny(new[] { '.', '@' });
            return end < 0 ? id : id.Substring(0, end);
        }

        /// <summary>
        /// The mailbox address of a party id and its kind ("ncpdp" for pharmacies, "spi" for
        /// prescribers).
        /// </summary>
        public static string ToEMail(string id, string kind)
        {
            return string.Format("mailto:{0}.{1}@surescripts.com", id, kind);
        }

        /// <summary>
        /// The description of an NCPDP dose-form code; the code itself when it is not known.
        /// </summary>
        public static string GetDoseFormDescription(string code)
        {
            string description;
            return DoseForms.TryGetValue(code ?? string.Empty, out description) ? description : code;
        }

        /// <summary>
        /// The description of an NCPDP strength-unit code; the code itself when it is not known.
        /// </summary>
        public static string GetUnitDescription(string code)
        {
            string description;
            return Units.TryGetValue(code ?? string.Empty, out description) ? description : code;
        }

        /// <summary>
        /// A hash of the text (SHA-1, Base64), to tell medications apart.
        /// </summary>
        public static string HashValue(string value)
        {
            using (var sha = SHA1.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
            }
        }
    }
}
