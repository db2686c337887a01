using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalTasking;
using GalraNo.iFX.Contract;

namespace GalraNo.Engine.ClinicalTasking
{
    /// <summary>
    /// The rules of clinical tasks: validation, assignment answers, details, tabs and user search.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IClinicalTaskingEngine : IService
    {
        [OperationContract]
        ClinicalTask Add(ClinicalTask task);

        [OperationContract]
        void Update(ToDoTask task);

        [OperationContract]
        void Accept(Guid taskId, int taskOwnerId);

        [OperationContract]
        void Reject(Guid taskId, int taskOwnerId);

        [OperationContract]
        ClinicalTask GetDetails(ToDoTask task);

        [OperationContract]
        IEnumerable<TaskTab> GetTabs();

        [OperationContract]
        IEnumerable<Guid> GetCategoriesByTab(IEnumerable<TaskTab> allTabs, Guid selectedTab);

        [OperationContract]
        bool IsPatientRestricted(int privacyLevel, string includeInd, string excludeInd);

        /// <summary>
        /// Active users other than the current one whose first or last name contains the search
        /// text; byPractice keeps only those of the current enterprise and practice.
        /// </summary>
        [OperationContract]
        IEnumerable<SimpleUser> SearchUsers(bool byPractice, string search);
    }
}
