/*
 * Defines the Person data contract, one row of the person table in wire form, with a fixed name
 * and namespace. Each member is both serialized through DataMember and tied to its column through
 * Column. The race, language, religion and ethnicity items each come as an id column plus a text
 * column, so a reader gets the description without a second lookup.
 */
using System;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.Persons
{
    /// <summary>
    /// A person: name, address, contact, birth and the master-list items (race, language,
    /// religion, ethnicity) with their descriptions.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Persons", Name = "Person")]
    public class Person
    {
        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }

        [DataMember, Column("person_nbr")]
        public string PersonNbr { get; set; }

        [DataMember, Column("other_id_number")]
        public string OtherIdNumber { get; set; }

        [DataMember, Column("last_name")]
        public string LastName { get; set; }

        [DataMember, Column("first_name")]
        public string FirstName { get; set; }

        [DataMember, Column("middle_name")]
        public string MiddleName { get; set; }

        [DataMember, Column("address_line_1")]
        public string AddressLine1 { get; set; }

        [DataMember, Column("address_line_2")]
        public string AddressLine2 { get; set; }

        [DataMember, Column("city")]
        public string City { get; set; }

        [DataMember, Column("state")]
        public string State { get; set; }

        [DataMember, Column("zip")]
        public string Zip { get; set; }

        [DataMember, Column("country")]
        public string Country { get; set; }

        [DataMember, Column("home_phone")]
        public string HomePhone { get; set; }

        [DataMember, Column("email_address")]
        public string Email { get; set; }

        /// <summary>
        /// Non-nullable, so an unset birth date stays DateTime.MinValue. PersonLookup.Find skips
        /// that same default through its Ticks check.
        /// </summary>
        [DataMember, Column("date_of_birth")]
        public DateTime DateOfBirth { get; set; }

        [DataMember, Column("sex")]
        public string Sex { get; set; }

        [DataMember, Column("ssn")]
        public string Ssn { get; set; }

        [DataMember, Column("marital_status")]
        public string MaritalStatus { get; set; }

        /// <summary>
        /// Only the provider's id is kept, with no name member beside it; it is Guid.Empty when
        /// unset.
        /// </summary>
        [DataMember, Column("primarycare_prov_id")]
        public Guid PrimaryCareProviderId { get; set; }

        /// <summary>
        /// Each list item is a pair: the Guid key from its _id column and the description text from
        /// the column named for the item.
        /// </summary>
        [DataMember, Column("race_id")]
        public Guid RaceId { get; set; }

        [DataMember, Column("race")]
        public string Race { get; set; }

        [DataMember, Column("language_id")]
        public Guid LanguageId { get; set; }

        [DataMember, Column("language")]
        public string Language { get; set; }

        [DataMember, Column("religion_id")]
        public Guid ReligionId { get; set; }

        [DataMember, Column("religion")]
        public string Religion { get; set; }

        [DataMember, Column("ethnicity_id")]
        public Guid EthnicityId { get; set; }

        [DataMember, Column("ethnicity")]
        public string Ethnicity { get; set; }
    }
}
