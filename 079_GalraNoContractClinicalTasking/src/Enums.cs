namespace GalraNo.Contract.ClinicalTasking
{
    public enum TaskPriority
    {
        Normal,
        Low,
        High
    }

    /// <summary>
    /// The kind of patient item a task is attached to; None when it has none.
    /// </summary>
    public enum PatientItemType
    {
        None,
        Person,
        Encounter,
        Visit,
        CareEvent,
        Document,
        Image,
        ICS,
        Template,
        Medication,
        RefillRequest,
        UnmatchedRequest
    }

    /// <summary>
    /// Where a task stands: not assigned, waiting on its assignees, or resolved.
    /// </summary>
    public enum TaskStatus
    {
        NotAssigned,
        Unassigned,
        Pending,
        Assigned,
        Accepted,
        Rejected,
        Completed
    }

    /// <summary>
    /// A user's or a group's answer to a task assignment; NoResponse is the same as None.
    /// </summary>
    public enum TaskResponse
    {
        None,
        NoResponse = None,
        Accepted,
        Rejected
    }
}
