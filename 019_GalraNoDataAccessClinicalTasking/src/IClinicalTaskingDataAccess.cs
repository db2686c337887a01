/*
 * Declares the WCF service contract for clinical task data. Its operations cover reading tasks
 * over a date range with filters, adding, fetching and updating a single task, and switching a
 * task's deleted, accepted, completed, read and all-rejected flags by id. It also reads lookup
 * lists and each task's user and group responses.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalTasking;

namespace GalraNo.DataAccess.ClinicalTasking
{
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IClinicalTaskingDataAccess
    {
        /// <summary>
        /// The three Boolean switches, the category ids and limitTasks narrow the query beyond the
        /// startDate to endDate window.
        /// </summary>
        [OperationContract]
        IEnumerable<ToDoTask> GetTasks(DateTime startDate, DateTime endDate, Boolean showCompleted, Boolean showDeleted, Boolean showAssignedToOthers, IEnumerable<Guid> categories, int limitTasks);

        [OperationContract]
        void Add(ClinicalTask task);

        [OperationContract]
        ToDoTask Get(Guid taskId);

        [OperationContract]
        void Update(ToDoTask task);        

        [OperationContract]
        void SetDeletedFlag(Guid taskId, Boolean deleteTask);

        [OperationContract]
        void SetAcceptedFlag(Guid taskId, Int32 taskOwnerId, Boolean acceptTask);

        [OperationContract]
        void SetCompletedFlag(Guid taskId, Boolean completeTask);

        [OperationContract]
        void SetAllRejectedFlag(Guid taskId);

        [OperationContract]
        void SetReadFlag(Guid taskId);

        [OperationContract]
        IEnumerable<TaskFavorite> GetFavorites(IEnumerable<TaskWorkgroup> groups);

        [OperationContract]
        IEnumerable<TaskCategory> GetCategoriesMaster();

        [OperationContract]
        IEnumerable<Guid> GetCategoriesByTask(Guid taskId);

        [OperationContract]
        IEnumerable<TaskTab> GetTabs();

        [OperationContract]
        IEnumerable<TaskWorkgroup> GetWorkgroups();

        [OperationContract]
        IEnumerable<UserResponse> GetUserResponses(Guid taskId);

        [OperationContract]
        IEnumerable<GroupResponse> GetGroupResponses(Guid taskId);

        /// <summary>
        /// Takes taskOwnerId alongside the responses, as SetAcceptedFlag does.
        /// </summary>
        [OperationContract]
        void UpdateGroupResponses(Guid taskId, IEnumerable<GroupResponse> groupResponses, Int32 taskOwnerId);
    }
}
