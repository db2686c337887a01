using System;
using System.Runtime.Serialization ;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.Mobile.Appointments
{
    /// <summary>
    /// Members are serialized by name, so the property names here, not the column names, are what
    /// clients see.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Mobile.Appointments", Name = "ProviderAppointment")]
    public class ProviderAppointment : IExtensibleDataObject 
    {
        /// <summary>
        /// Round trips unknown members from newer contract versions instead of dropping them.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Unique id for the appointment
        /// </summary>
        [DataMember]
        [Column("pat_apt_hist_id")]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// Unique id of the person this appointment is for
        /// </summary>
        [DataMember]
        [Column("person_id")]
        public Guid PersonId
        {
            // The Column attributes map each property to a result column by name; renaming a
            // column in the query without updating its attribute leaves that property unset.
            get; set;
        }

        /// <summary>
        /// The date of the appointment
        /// </summary>
        [DataMember]
        [Column("appointment_date")]
        public DateTime ApptDate { get; set; }

        /// <summary>
        /// Last name of the person
        /// </summary>
        [DataMember]
        [Column("person_last_name")]
        public string PersonLastName { get; set; }

        /// <summary>
        /// First name of the person
        /// </summary>
        [DataMember]
        [Column("person_first_name")]
        public string PersonFirstName { get; set; }

        /// <summary>
        /// Middle name of the person
        /// </summary>
        [DataMember]
        [Column("person_middle_name")]
        public string PersonMiddleName { get; set; }

        /// <summary>
        /// Reason for the appointment
        /// </summary>
        [DataMember]
        [Column("reason")]
        public string Reason { get; set; }

        /// <summary>
        /// Subject of the appointment
        /// </summary>
        [DataMember]
        [Column("appt_subject")]
        public string Subject { get; set; }

        /// <summary>
        /// Room where the appointment will occur
        /// </summary>
        [DataMember]
        [Column("room")]
        public string Room { get; set; }

        /// <summary>
        /// The status of the appointment
        /// </summary>
        [DataMember]
        [Column("status")]
        public string Status { get; set; }

        /// <summary>
        /// The date the appointment was cancelled
        /// </summary>
        [DataMember]
        [Column("date_cancelled")]
        public DateTime DateCancelled { get; set; }

        /// <summary>
        /// A field specifying privacy level
        /// </summary>
        [DataMember]
        [Column("privacy_level")]
        public int PrivacyLevel { get; set; }

        /// <summary>
        /// A field specifying that the appointment was included by an
        /// availability template
        /// </summary>
        [DataMember]
        [Column("incl_ind")]
        public string IncludeInd { get; set; }

        /// <summary>
        /// A field specifying that the appointment was excluded by an
        /// availability template
        /// </summary>
        [DataMember]
        [Column("excl_ind")]
        public string ExcludeInd { get; set; }

        /// <summary>
        /// The description of the provider the appointment was with.
        /// If appts are shown by using provider columns, this description
        /// may be of a resource
        /// </summary>
        [Column("provider_description")]
        [DataMember]
        public string ProviderDescription { get; set; }

    }
}
