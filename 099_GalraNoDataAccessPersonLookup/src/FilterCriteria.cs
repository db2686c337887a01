using System;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.DataAccess.PersonLookup
{
    /// <summary>
    /// A person search in the database's terms, with what the searching user may see.
    /// </summary>
    public class FilterCriteria
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string HomePhone { get; set; }

        public string SSN { get; set; }

        public bool ReturnPatientsOnly { get; set; }

        public int PrivacyLevel { get; set; }

        public bool HasSecureLookupPermission { get; set; }

        public bool HasAdd2InclusionPermission { get; set; }
    }

    /// <summary>
    /// Which persons a search leaves out: those above a privacy level, and, where the user sees
    /// only the patients shared with them, those not shared.
    /// </summary>
    public class AccessRules
    {
        /// <summary>
        /// The highest privacy level shown; null shows every level.
        /// </summary>
        public int? MaxPrivacyLevel { get; set; }

        public bool SharedOnly { get; set; }
    }

    /// <summary>
    /// A person row that a search found.
    /// </summary>
    public class PersonRow
    {
        [Column("person_id")]
        public Guid PersonId { get; set; }

        [Column("last_name")]
        public string LastName { get; set; }

        [Column("first_name")]
        public string FirstName { get; set; }

        [Column("middle_name")]
        public string MiddleName { get; set; }

        [Column("date_of_birth")]
        public DateTime DateOfBirth { get; set; }

        [Column("home_phone")]
        public string HomePhone { get; set; }
    }
}
