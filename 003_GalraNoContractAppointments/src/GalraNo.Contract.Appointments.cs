/*
 * Defines the data contracts and the service contract for an appointments service. The contracts
 * are appointment, event, resource and status-color records, plus a settings bundle that holds
 * options, permission flags and lists of resources, appointments and status colors. Clients can
 * read that bundle with GetSettings and then write single parts of it back through the Update
 * operations. Every class implements IExtensibleDataObject, so members that this code does not
 * declare still survive a read and re-send.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

using GalraNo.iFX.Contract;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.Appointments
{
    /// <summary>
    /// Namespace and Name fix the wire identity, so renaming the class keeps the contract intact.
    /// Each DataMember has no Name of its own, so renaming a property renames its member on the
    /// wire and breaks existing clients.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Appointments", Name = "Appointment")]
    public class Appointment : IExtensibleDataObject
    {
        /// <summary>
        /// The serializer stores members it receives but does not recognize here, and writes them
        /// back out when the object is serialized again.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #region Fields
        /// <summary>
        /// Properties tagged with Column carry the name of a source column alongside their data
        /// member. ApptDate, DisplayColorString and Restricted carry no column name.
        /// </summary>
        [DataMember, Column("appt_id")]
        public Guid UniqueId { get; set; }
        [Column("event_id"), DataMember]
        public Guid EventId { get; set; }
        /// <summary>
        /// ApptDateShort, BeginTime and EndTime are plain strings, so no date or time format is
        /// enforced. ApptDate carries the date as a DateTime.
        /// </summary>
        [Column("appt_date"), DataMember]
        public string ApptDateShort { get; set; }
        [DataMember, Column("begintime")]
        public string BeginTime { get; set; }
        [DataMember, Column("endtime")]
        public string EndTime { get; set; }
        [Column("duration"), DataMember]
        public int Duration { get; set; }
        [Column("details"), DataMember]
        public string Reason { get; set; }
        [Column("event"), DataMember]
        public string Subject { get; set; }
        [DataMember, Column("workflow_room")]
        public string Room { get; set; }
        [Column("workflow_status"), DataMember]
        public string Status { get; set; }
        [DataMember, Column("cancel_ind")]
        public bool Cancelled { get; set; }
        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }
        [Column("last_name"), DataMember]
        public string PersonLastName { get; set; }
        [Column("first_name"), DataMember]
        public string PersonFirstName { get; set; }
        [DataMember, Column("middle_name")]
        public string PersonMiddleName { get; set; }
        [Column("rendering_provider_id"), DataMember]
        public Guid ProviderId { get; set; }
        [Column("location_id"), DataMember]
        public Guid LocationId { get; set; }
        [Column("resource_id"), DataMember]
        public Guid ResourceId { get; set; }
        [Column("description"), DataMember]
        public string ResourceDescription { get; set; }
        [Column("privacy_level"), DataMember]
        public int PrivacyLevel { get; set; }
        /// <summary>
        /// IncludeInd and ExcludeInd are strings, unlike the bool Cancelled flag, so their allowed
        /// values are not fixed by the type.
        /// </summary>
        [Column("incl_ind"), DataMember]
        public string IncludeInd { get; set; }
        [DataMember, Column("excl_ind")]
        public string ExcludeInd { get; set; }
        [DataMember]
        public DateTime ApptDate { get; set; }
        [DataMember]
        public string DisplayColorString { get; set; }
        [DataMember]
        public bool Restricted { get; set; }
        #endregion
    }

    /// <summary>
    /// Bundles everything returned by GetSettings in one message: option values, permission flags
    /// and three collections.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Appointments", Name = "AppointmentsSettings")]
    public class AppointmentsSettings : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        #region Fields
        [DataMember]
        public bool ShowCancelled { get; set; }
        [DataMember]
        public int RefreshInterval { get; set; }
        [DataMember]
        public bool CanViewAppointments { get; set; }
        [DataMember]
        public bool CanAddStatusColor { get; set; }
        [DataMember]
        public bool CanUpdateStatusColor { get; set; }
        [DataMember]
        public bool CanDeleteStatusColor { get; set; }
        /// <summary>
        /// Each collection is typed as IEnumerable, so nothing here guarantees a non-null or
        /// non-empty value.
        /// </summary>
        [DataMember]
        public IEnumerable<Resource> Resources { get; set; }
        [DataMember]
        public IEnumerable<Appointment> Appointments { get; set; }
        [DataMember]
        public IEnumerable<StatusColor> StatusColors { get; set; }
        #endregion
    }

    /// <summary>
    /// Every property maps to a column, unlike Resource, which maps none.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Appointments", Name = "Event")]
    public class Event : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        #region Fields

        [DataMember, Column("event_id")]
        public Guid EventId { get; set; }
        [DataMember, Column("event")]
        public string Name { get; set; }
        [DataMember, Column("event_short")]
        public string Abbreviation { get; set; }
        [DataMember, Column("duration")]
        public int Duration { get; set; }
        [DataMember, Column("details")]
        public String Details { get; set; }
        /// <summary>
        /// SuccessorEvent and DefaultClassId are Guid value types, so they can never be null,
        /// unlike the string members.
        /// </summary>
        [DataMember, Column("suc_event_id")]
        public Guid SuccessorEvent { get; set; }
        [DataMember, Column("suppress_appt_reminder_ind")]
        public bool SuppressApptReminderInd { get; set; }
        [DataMember, Column("def_class_id")]
        public Guid DefaultClassId { get; set; }
        [DataMember, Column("require_linked_appt_ind")]
        public Boolean RequireLinkedApptInd { get; set; }
        [Column("print_og_ind"), DataMember]
        public Boolean PrintOutguideInd { get; set; }
        [Column("delete_ind"), DataMember]
        public Boolean DeleteInd { get; set; }
        [Column("req_note_template_ind"), DataMember]
        public Boolean RequireNoteTemplateInd { get; set; }
        [Column("req_marketing_data"), DataMember]
        public bool RequireMarketingDataInd { get; set; }
        #endregion
    }

    /// <summary>
    /// None of the members carry a Column attribute, so this type is not tied to column names the
    /// way Appointment and Event are.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Appointments", Name = "Resource")]
    public class Resource : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        #region Fields

        [DataMember]
        public Guid ResourceId { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ResourceType ResourceType { get; set; }
        [DataMember]
        public string Details { get; set; }
        [DataMember]
        public Guid ProviderId { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public bool DailyTemplateInd { get; set; }
        [DataMember]
        public bool DeleteInd { get; set; }
        [DataMember]
        public bool AvailHolidayInd { get; set; }
        [DataMember]
        public int Interval { get; set; }
        #endregion
    }

    /// <summary>
    /// Only members marked EnumMember can be serialized, and they go by name. Reordering members is
    /// harmless, but renaming or removing one breaks clients that send it.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Appointments", Name = "ResourceType")]
    public enum ResourceType
    {
        [EnumMember]
        Person,
        [EnumMember]
        Place,
        [EnumMember]
        Thing,
    }

    /// <summary>
    /// Pairs a status text with a color text. Both are free strings with no format enforced.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Appointments", Name = "StatusColor")]
    public class StatusColor : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public string Color { get; set; }
    }

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IAppointmentsManager : IService
    {
        [OperationContract]
        AppointmentsSettings GetSettings();

        /// <summary>
        /// Takes the resource ids to query, a start and stop date, and a flag for whether cancelled
        /// appointments are wanted.
        /// </summary>
        [OperationContract]
        IEnumerable<Appointment> Get(IEnumerable<Guid> resources, DateTime startDate, DateTime stopDate, bool showCancelled);

        [OperationContract]
        int GetAppointmentCount(Guid resourceId);

        [OperationContract]
        IEnumerable<Resource> GetResources();

        [OperationContract]
        IEnumerable<Event> GetEvents();

        /// <summary>
        /// Each Update operation returns nothing, so a caller learns of failure only through a
        /// fault. UpdateUserResources takes bare ids, while GetSettings returns full Resource
        /// objects.
        /// </summary>
        [OperationContract]
        void UpdateShowCancelled(bool showCancelled);

        [OperationContract]
        void UpdateRefreshInterval(int interval);

        [OperationContract]
        void UpdateStatusColors(IEnumerable<StatusColor> statusColors);

        [OperationContract]
        void UpdateUserResources(IEnumerable<Guid> resources);
    }
}
