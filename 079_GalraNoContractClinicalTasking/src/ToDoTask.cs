using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ClinicalTasking
{
    /// <summary>
    /// A task of a user's task list, with the patient item it is attached to.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class ToDoTask
    {
        [DataMember]
        public Guid UniqueId { get; set; }

        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        /// <summary>
        /// The user who made the task.
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// The user who accepted the task, if any.
        /// </summary>
        [DataMember]
        public int? OwnerId { get; set; }

        [DataMember]
        public TaskPriority Priority { get; set; }

        [DataMember]
        public DateTime DueDate { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public TaskStatus Status { get; set; }

        [DataMember]
        public bool IsAssigned { get; set; }

        [DataMember]
        public bool IsCompleted { get; set; }

        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public bool IsRead { get; set; }

        [DataMember]
        public bool IsRejected { get; set; }

        [DataMember]
        public Guid? AttachedPersonId { get; set; }

        [DataMember]
        public Guid? AttachedEncounterId { get; set; }

        [DataMember]
        public PatientItemType AttachedItemType { get; set; }

        [DataMember]
        public string AttachedItemId { get; set; }

        [DataMember]
        public string AttachedItemDescription { get; set; }

        [DataMember]
        public string AttachedPersonLastName { get; set; }

        [DataMember]
        public string AttachedPersonFirstName { get; set; }

        [DataMember]
        public string AttachedPersonMiddleName { get; set; }

        [DataMember]
        public int PrivacyLevel { get; set; }

        [DataMember]
        public string IncludeInd { get; set; }

        [DataMember]
        public string ExcludeInd { get; set; }

        /// <summary>
        /// Whether the attached patient is hidden from the current user.
        /// </summary>
        [DataMember]
        public bool IsRestricted { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public DateTime CreateTimestamp { get; set; }

        [DataMember]
        public DateTime ModifyTimestamp { get; set; }
    }

    /// <summary>
    /// A task with its assignees and categories, and what the current user may do with it.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class ClinicalTask : ToDoTask
    {
        [DataMember]
        public SimpleUser Creator { get; set; }

        [DataMember]
        public List<SimpleUser> AssignedUsers { get; set; }

        [DataMember]
        public List<TaskWorkgroup> AssignedGroups { get; set; }

        /// <summary>
        /// The ids of the categories the task is placed into.
        /// </summary>
        [DataMember]
        public List<Guid> Categories { get; set; }

        [DataMember]
        public bool IsAssignedTo { get; set; }

        [DataMember]
        public bool IsAssignedBy { get; set; }

        [DataMember]
        public bool CanAccept { get; set; }

        [DataMember]
        public bool CanReject { get; set; }

        [DataMember]
        public bool CanRefillRequest { get; set; }

        [DataMember]
        public bool CanComplete { get; set; }
    }
}
