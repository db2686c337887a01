/*
 * Returns reported panels from the chart held in the session's clinical context, limited to the
 * session's practice unless the chart is enterprise-wide. Person results and filtered results
 * share that scoping and then pass through Sort, which orders panels by a per-user preference.
 * Before that sort, filtered results go through FilterResults, which keeps copies of the panels
 * that pass the filter and strips filtered results from them. Order results come from a data
 * access service once the order is found in the chart under the same scoping.
 */
namespace GalraNo.Engine.PatientOrders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using GalraNo.DataAccess.ClinicalChart;
    using GalraNo.iFX.Server.Core;
    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.EHR;
	using GalraNo.iFX.Cache;

	[InProcServiceBehavior]
	public class PatientResultEngine : InProcServiceBase, IPatientResultEngine
    {
		/// <summary>
		/// Preference key whose per-user value is read in Sort: "1" sorts by ObsBatteryID, "2"
		/// sorts by description, and any other value leaves the order unchanged.
		/// </summary>
		private static readonly string LabsViewLongDesc = "LABS_VIEW_LONG_DESC";
		private static readonly string LabsViewResultsOnly = "LABS_VIEW_RESULTS_ONLY";

         #region IService Members

        public void Dispose()
        {
        }

        #endregion

        #region IPatientResultEngine Members

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ReportedPanel> GetPersonResults(Guid personID)
        {
            // An empty person ID is rejected here; beyond this check personID is not used, because
            // the chart comes from the session context.
            if (personID == Guid.Empty)
            {
                throw new ArgumentException(Properties.Resources.EmptyPersonGuid1);
            }

            IEnumerable<ReportedPanel> listToSort = null;

            ClinicalChart clinicalChart = this.Session.GetContext<ClinicalContext>().Chart;

            if (clinicalChart.EnterpriseChart)
            {
                listToSort = clinicalChart.OrderResults;
            }
            else
            {
                // This query is deferred, so it runs again each time the sequence is enumerated,
                // including the Count call in Sort.
                listToSort = clinicalChart.OrderResults.Where(r => r.PracticeID == this.Session.PracticeId);
            }

            return Sort(listToSort);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ReportedPanel> GetOrderResults(Guid personID, Guid orderID)
        {
            if (orderID == Guid.Empty)
            {
                throw new ArgumentException(Properties.Resources.EmptyOrderGuid1);
            }

            ClinicalChart clinicalChart = this.Session.GetContext<ClinicalContext>().Chart;

            //only orders of the open chart, limited to this practice unless the chart is enterprise-wide
            PatientOrder order = clinicalChart.Orders.FirstOrDefault(s => s.OrderNumber == orderID &&
                (clinicalChart.EnterpriseChart || s.PracticeID == this.Session.PracticeId));
            // A null order covers two cases: the order number is missing, or the order belongs to
            // another practice on a non-enterprise chart. Both raise the same not-found error.
            if (order == null)
            {
                throw new ApplicationException(string.Format(Properties.Resources.OrderNotFound1, orderID));
            }

            // The chart lookup above only validates the order; the panels returned here come from
            // the data access service for orderID and are not passed through Sort.
            using (InProcService<PatientResultDataAccess, IPatientResultCrud> outPut = new InProcService<PatientResultDataAccess, IPatientResultCrud>())
            {
                return outPut.Proxy.GetResults(orderID, true);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ReportedPanel> GetFilteredResults(Guid personID, ResultsFilter filter, ResultsMatchingMode matchMode)
        {
            if (personID == Guid.Empty)
            {
                throw new ArgumentException(Properties.Resources.EmptyPersonGuid1);
            }

            if (filter == null)
            {
                throw new ArgumentNullException("filter", Properties.Resources.EmptyFilterObject1);
            }
            
            //filter
            IEnumerable<ReportedPanel> filteredList = GetPersonResults(personID);
            // GetPersonResults has already applied practice scoping and a sort; FilterResults
            // builds a new list, which is sorted again below.
            IEnumerable<ReportedPanel> listToSort = FilterResults(filteredList, filter, matchMode);

            //sort
            return Sort(listToSort);
        }
        
        private IEnumerable<ReportedPanel> Sort(IEnumerable<ReportedPanel> resultsToSort)
        {
            // An empty sequence is returned before the user preference is read.
            if(resultsToSort.Count() == 0)
            {
                return resultsToSort;
            }

            //get the preferences value
            string labsViewLongDescValue = PreferenceHelper.GetUserPreference<String>("0",
                LabsViewLongDesc, string.Empty, string.Empty, Session.UserId);

            //sort based on value
			if (labsViewLongDescValue == "1")
			{
				// OrderBy is stable, so panels with equal keys keep their incoming order.
				return resultsToSort.OrderBy<ReportedPanel, string>((ReportedPanel r) => r.ObsBatteryID);
			}
			else if (labsViewLongDescValue == "2")
			{
				// GalraNoDescription is the sort key, falling back to Description when it is null
				// or empty.
				return resultsToSort.OrderBy<ReportedPanel, string>((ReportedPanel r) =>
						(string.IsNullOrEmpty(r.GalraNoDescription) ? r.Description : r.GalraNoDescription));
			}

            //otherwise just return the list unsorted
            return resultsToSort;
        }

        /// <summary>
        /// Panels that are filtered as a whole are skipped; each remaining panel is cloned, and
        /// filtered results are removed from the clone's Results only.
        /// </summary>
        private IEnumerable<ReportedPanel> FilterResults(IEnumerable<ReportedPanel> resultsToFilter,
            ResultsFilter filter, ResultsMatchingMode matchMode)
        {
            if (resultsToFilter == null)
            {
                throw new ArgumentNullException("resultsToFilter", Properties.Resources.InternalErrorNullResultsList1);
            }

            List<ReportedPanel> filteredResults = new List<ReportedPanel>();

            //filter our a list of tests first
            //then filter the reported results
            for (int i = 0; i < resultsToFilter.Count(); i++)
            {
                ReportedPanel panel = resultsToFilter.ElementAt(i);

                if (panel.IsFiltered(filter, matchMode) == false)
                {
                    ReportedPanel newPanel = panel.Clone(true);

                    //apply any filter
                    int j = 0;
                    int k = 0;
                    // j walks the original panel's results while k indexes the clone, whose list
                    // shrinks with each removal; k is stepped back so that it lands on the item
                    // that moved into the removed slot. Example with three results where the
                    // second is filtered: j=0,k=0 keeps it; j=1,k=1 removes it and k returns to 1;
                    // j=2,k=1 reads the former third result. This relies on the clone starting
                    // with the same results in the same order.
                    while (j < panel.Results.Count)
                    {
                        ReportedResult result = newPanel.Results[k];
                        if (result.IsFiltered(filter, matchMode))
                        {
                            k--;
                            newPanel.Results.Remove(result);
                        }
                        j++;
                        k++;
                    }
                    // Panels left with no results after filtering are dropped.
                    if (newPanel.Results.Count > 0)
                    {
                        filteredResults.Add(newPanel);
                    }
                }
            }

            return filteredResults;
        }
        #endregion
    }
}
