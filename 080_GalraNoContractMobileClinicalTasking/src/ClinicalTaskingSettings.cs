using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalraNo.Contract.ClinicalTasking;

namespace GalraNo.Contract.Mobile.ClinicalTasking
{
    /// <summary>
    /// What the mobile task list needs to start: the choices for a new task, the user's tabs and
    /// whether completed tasks are shown.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Mobile.ClinicalTasking")]
    public class ClinicalTaskingSettings
    {
        [DataMember]
        public List<TaskPriority> Priorities { get; set; }

        [DataMember]
        public List<PatientItemType> AttachmentTypes { get; set; }

        [DataMember]
        public IEnumerable<TaskCategory> Categories { get; set; }

        [DataMember]
        public IEnumerable<TaskWorkgroup> Workgroups { get; set; }

        [DataMember]
        public IEnumerable<TaskFavorite> Favorites { get; set; }

        [DataMember]
        public bool ShowCompleted { get; set; }

        [DataMember]
        public Guid AllTasksTabId { get; set; }

        [DataMember]
        public IEnumerable<TaskTab> Tabs { get; set; }
    }
}
