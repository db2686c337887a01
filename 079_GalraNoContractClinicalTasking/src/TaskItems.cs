using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.ClinicalTasking
{
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class SimpleUser
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string MiddleInitial { get; set; }
    }

    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class TaskCategory
    {
        [DataMember, Column("categ_id")]
        public Guid UniqueId { get; set; }

        [DataMember, Column("categ_name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A tab of the task list, showing the tasks of its categories.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class TaskTab
    {
        [DataMember]
        public Guid UniqueId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public IEnumerable<TaskCategory> Categories { get; set; }
    }

    /// <summary>
    /// A workgroup that tasks can be assigned to, with its members.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class TaskWorkgroup
    {
        [DataMember]
        public int GroupId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public IEnumerable<SimpleUser> Users { get; set; }
    }

    /// <summary>
    /// A favourite recipient of the user's tasks: a user or, when IsGroup, a workgroup.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class TaskFavorite
    {
        [DataMember]
        public int FavoriteId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }
    }

    /// <summary>
    /// A user's answer to a task and when it was given.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class UserResponse
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public TaskResponse Response { get; set; }

        [DataMember]
        public DateTime? Date { get; set; }
    }

    /// <summary>
    /// A workgroup's answer to a task, with the answers of its members.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalTasking")]
    public class GroupResponse
    {
        [DataMember]
        public int GroupId { get; set; }

        [DataMember]
        public TaskResponse Response { get; set; }

        [DataMember]
        public IEnumerable<UserResponse> UserResponses { get; set; }
    }
}
