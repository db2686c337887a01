/*
 * Serves reported lab panels for the person in the session's MobileContext in three forms: every
 * result for that person, the results of one order, or the results chosen by a ResultsFilter under
 * a ResultsMatchingMode. Each overload first checks the generic token
 * PatientOrderManager.LabPermissionID, so result access follows the same rule as viewing orders.
 * It then opens PatientResultEngine in-process for one query and disposes it when the using block
 * exits. A failed check throws ApplicationException with the NoViewPermission resource text before
 * any engine work.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Core;
using GalraNo.Contract.Common.Resulting;
using GalraNo.Engine.PatientOrders;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.EHR;
using GalraNo.iFX.Client.Audit;
using GalraNo.Contract.Mobile;

using GalraNo.Manager.Mobile.Orders.Properties;
using GalraNo.Manager.Mobile.Orders.Ordering;

namespace GalraNo.Manager.Mobile.Orders.Resulting
{
    /// <summary>
    /// Provides facilities for retrieving results in the application.
    /// </summary>
    [IntranetServiceBehavior]
    public class PatientResultManager : ServiceBase, IPatientResultManager
    {

        #region IPatientResultManager Members

        /// <summary>
        /// Gets the person results.
        /// </summary>
        public IEnumerable<GalraNo.Contract.ClinicalChart.ReportedPanel> Get()
        {
            // Throwing here means no engine is created for a user who lacks the token.
            if (!Session.User.HasPermission(PermissionType.Token, PermissionTokenType.Generic, PatientOrderManager.LabPermissionID))
                throw new ApplicationException(Resources.NoViewPermission);

            using (InProcService<PatientResultEngine, IPatientResultEngine> service = new InProcService<PatientResultEngine, IPatientResultEngine>())
            {
                // The person comes from the session context, never from the caller.
                return service.Proxy.GetPersonResults(Session.GetContext<MobileContext>().PersonId);
            }
        }

        /// <summary>
        /// Gets the order results.
        /// </summary>
        /// <param name="orderID">The order id.</param>
        public IEnumerable<GalraNo.Contract.ClinicalChart.ReportedPanel> Get(Guid orderID)
        {
            if (!Session.User.HasPermission(PermissionType.Token, PermissionTokenType.Generic, PatientOrderManager.LabPermissionID))
                throw new ApplicationException(Resources.NoViewPermission);

            using (InProcService<PatientResultEngine, IPatientResultEngine> service = new InProcService<PatientResultEngine, IPatientResultEngine>())
            {
                // The order ID is passed together with the session's PersonId rather than on its
                // own.
                return service.Proxy.GetOrderResults(Session.GetContext<MobileContext>().PersonId, orderID);
            }

        }

        /// <summary>
        /// Gets the person results.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public IEnumerable<GalraNo.Contract.ClinicalChart.ReportedPanel> Get(ResultsFilter filter, ResultsMatchingMode matchMode)
        {
            if (!Session.User.HasPermission(PermissionType.Token, PermissionTokenType.Generic, PatientOrderManager.LabPermissionID))
                throw new ApplicationException(Resources.NoViewPermission);

            using (InProcService<PatientResultEngine, IPatientResultEngine> service = new InProcService<PatientResultEngine, IPatientResultEngine>())
            {
                // The filter and match mode are forwarded unchanged, and the engine decides how
                // they combine.
                return service.Proxy.GetFilteredResults(Session.GetContext<MobileContext>().PersonId, filter, matchMode);
            }
        }

        #endregion

    }
}
