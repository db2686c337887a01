using System;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.DataAccess.PersonLookup;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.PersonAccessibility
{
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IPersonRules
    {
        [OperationContract]
        AccessRules Get(FilterCriteria criteria);

        [OperationContract]
        bool IsEnterpriseChart(string enterpriseId, Guid personId);
    }

    /// <summary>
    /// Which persons a user may find: those above the user's privacy level only with the secure
    /// lookup permission; and where the user's patient share type keeps to the patients shared
    /// with them (Usual, ExcludeSensitive), the others only with the permission to add them to
    /// the inclusion list.
    /// </summary>
    [InProcServiceBehavior]
    public class PersonRules : InProcServiceBase, IPersonRules
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public AccessRules Get(FilterCriteria criteria)
        {
            PatientShareType share = UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId);
            return new AccessRules
            {
                MaxPrivacyLevel = criteria.HasSecureLookupPermission ? (int?)null : criteria.PrivacyLevel,
                SharedOnly = (share == PatientShareType.Usual || share == PatientShareType.ExcludeSensitive) && !criteria.HasAdd2InclusionPermission
            };
        }

        /// <summary>
        /// A person registered as a patient in more than one practice of the enterprise has one
        /// chart across the enterprise.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool IsEnterpriseChart(string enterpriseId, Guid personId)
        {
            using (var db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                return Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(DISTINCT practice_id) FROM patient WHERE enterprise_id = @enterpriseId AND person_id = @personId", new SmartParam("@enterpriseId", enterpriseId), new SmartParam("@personId", personId))) > 1;
            }
        }
    }
}
