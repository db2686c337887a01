namespace GalraNo.Engine.PatientOrders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using GalraNo.iFX.Server.Core;
    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.EHR;
    
	/// <summary>
    /// Provides a PatientOrder to most other engines in the system
    /// </summary>
	[InProcServiceBehavior]
    public class PatientOrderEngine : InProcServiceBase, IPatientOrderEngine
    {
        #region IPatientOrderEngine Members

        /// <summary>
        /// Checks if a Patient order is a read only order
        /// </summary>
        /// <param name="personID">The GUID of the person in question.</param>
        /// <param name="orderID">The orderID of the order to be retrieved.</param>
        /// <returns>True if the order belongs to another practice and is readonly; false otherwise</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool IsReadOnly(Guid personID, Guid orderID)
        {
            bool isReadOnly = false;
            if (personID == Guid.Empty)
            {
                throw new ArgumentException(Properties.Resources.EmptyPersonGuid1);
            }
            if (orderID == Guid.Empty)
            {
                throw new ArgumentException(Properties.Resources.EmptyOrderGuid1);
            }

            ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;

            // Only the first order with this number is used; any further orders sharing the number
            // are ignored.
            var filteredOrders = chart.Orders.Where(s => s.OrderNumber == orderID);
            PatientOrder order = filteredOrders.ElementAtOrDefault(0);
            if (order == null)
            {
                throw new ApplicationException(string.Format(Properties.Resources.OrderNotFound1, orderID));
            }

            // An order from another practice is read-only unless the chart is enterprise-wide.
            // Read-only orders skip the encounter check below.
            if (!chart.EnterpriseChart && order.PracticeID != this.Session.PracticeId)
            {
                isReadOnly = true;
            }
            else
            {
                // An editable order's encounter must be in the open chart. If it is not, the call
                // throws instead of returning false.
                var filteredEncounters = chart.Encounters.Where(e => e.EncounterId == order.EncounterID);
                PatientEncounter encounter = filteredEncounters.ElementAtOrDefault(0);
                if (encounter == null)
                {
                    throw new ApplicationException(string.Format(Properties.Resources.EncounterNotFound1, order.EncounterID));
                }
            }

            return isReadOnly;
        }
        /// <summary>
        /// Gets the PatientOrders for a given person
        /// </summary>
        /// <param name="personID">Person whose chart we are looking it</param>
        /// <returns>A list of orders for this person</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<PatientOrder> Get(Guid personID)
        {
            if (personID == Guid.Empty)
            {
                throw new ArgumentException(Properties.Resources.EmptyPersonGuid1);
            }

            // The chart comes from the session's clinical context. personID is only checked
            // against Guid.Empty and does not select the chart.
            ClinicalChart clinicalChart = this.Session.GetContext<ClinicalContext>().Chart;

            //orders of this practice, or all orders for an enterprise chart
            var practiceOrders = from s in clinicalChart.Orders
                                 join e in clinicalChart.Encounters on s.EncounterID equals e.EncounterId into temp
                                 from t in temp.DefaultIfEmpty<PatientEncounter>()
                                 where this.Session.PracticeId == s.PracticeID || clinicalChart.EnterpriseChart
                                 select s;
            // The query is deferred, so it runs against the session and chart as they are when the
            // caller enumerates it. The left join keeps orders with no matching encounter. An
            // order that matches several encounters is yielded once per match.
            return practiceOrders;
        }

        #endregion

        #region IService Members

        public void Dispose()
        {
        }

        #endregion
    }
}
