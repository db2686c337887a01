using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalTasking;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.Mobile.ClinicalTasking
{
    /// <summary>
    /// The current user's clinical tasks for the mobile app.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IClinicalTaskingManager : IService
    {
        [OperationContract]
        ClinicalTaskingSettings GetSettings();

        [OperationContract]
        IEnumerable<ToDoTask> GetAllTasks(DateTime startDate, DateTime endDate, bool showCompleted);

        /// <summary>
        /// selectedTab is meant to be the UniqueId of a TaskTab listed in GetSettings.
        /// </summary>
        [OperationContract]
        IEnumerable<ToDoTask> GetTasksByTab(DateTime startDate, DateTime endDate, bool showCompleted, Guid selectedTab);

        /// <summary>
        /// At most limitTasks open tasks of the first tab.
        /// </summary>
        [OperationContract]
        IEnumerable<ToDoTask> GetLimitedTasksByTab(DateTime startDate, DateTime endDate, int limitTasks);

        /// <summary>
        /// Returns a ClinicalTask, unlike Update, which returns nothing.
        /// </summary>
        [OperationContract]
        ClinicalTask Add(ClinicalTask task);

        [OperationContract]
        void Update(ClinicalTask task);

        /// <summary>
        /// Accept, Reject and Complete pass no user id, so the acting user is not given by the
        /// caller.
        /// </summary>
        [OperationContract]
        void Accept(Guid taskId);

        [OperationContract]
        void Reject(Guid taskId);

        [OperationContract]
        void Complete(Guid taskId);

        [OperationContract]
        ClinicalTask GetDetails(Guid taskId);

        [OperationContract]
        IEnumerable<SimpleUser> SearchUsers(string search);
    }
}
