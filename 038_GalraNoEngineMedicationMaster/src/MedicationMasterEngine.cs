/*
 * Serves medication-master requests in process. It reads dosing rows, sig lists, units and orders
 * from the data-access service through a proxy that each call opens and disposes, then turns them
 * into display text or computed values. GetDosingInformation and ValidateDosing pick pediatric,
 * geriatric or adult rows by the patient's age; ValidateDosing compares a daily total built from a
 * sig found through GetFullSigList and GetTimesPerDay. Two calculators turn a stored dosage order
 * or a user-edited CustomDosageOrder into a dispense quantity and a duration in whole days.
 * GetSigFromCustomDosageOrder validates, then recomputes the dosage, then builds sig text, in that
 * order; provider, location and reason lists come from the list cache or resource strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;
using GalraNo.Core.Logging;
using GalraNo.Contract.MedicationMaster;
using DataAccessProxy = GalraNo.iFX.Server.Core.InProcService<GalraNo.DataAccess.MedicationMaster.MedicationMasterDataAccess, GalraNo.DataAccess.MedicationMaster.IMedicationMasterDataAccess>;

namespace GalraNo.Engine.MedicationMaster
{
    /// <summary>
    /// Every data lookup in this class opens its own DataAccessProxy in a using block and disposes
    /// it before the method returns, so no proxy outlives a call. The only shared member is the
    /// NO_DATA constant, which is why Dispose below has nothing to release.
    /// </summary>
    [InProcServiceBehavior()]
    public class MedicationMasterEngine : InProcServiceBase, IMedicationMasterEngine
    {
        /// <summary>
        /// Marker compared by exact double equality against dosing quantities and units. When both
        /// the min and max quantity equal it, the not-available resource text replaces the range.
        /// CalculatePediatricDosing also overwrites single fields equal to it with 0 before
        /// formatting, so the marker never reaches the displayed numbers.
        /// </summary>
        private const double NO_DATA = 999999.999999;

        /// <summary>
        /// Gets the medication item from the search result data.
        /// </summary>
        /// <param name="msd">The search result data.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Contract.MedicationMaster.MedicationMaster GetMedicationFromSearchResult(MedicationMasterSearchResult msd)
        {
            // Starts null, so whatever the data layer returns, null included, is passed back
            // unchanged after the proxy is disposed.
            Contract.MedicationMaster.MedicationMaster med = null;

            using (var proxy = new DataAccessProxy())
            {
                // The search result is forwarded as is; turning it into a MedicationMaster happens
                // entirely in the data-access layer.
                med = proxy.Proxy.GetMedicationFromSearchResult(msd);
            }

            return med;
        }

        /// <summary>
        /// Returns the dosing information.
        /// </summary>
        /// <param name="criteria">The DosingCriteria (Patient information).</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetDosingInformation(DosingCriteria criteria)
        {
            // Starts empty, so a null or empty row set from the data layer yields an empty string,
            // not the not-available text. Age bands are tested in order: an age below
            // PediatricAgeInYears counts as pediatric even if it also reaches GeriatricAgeInYears,
            // an age at or above GeriatricAgeInYears is geriatric, and anything between is adult.
            string dosing = string.Empty;

            #region Pediatric
            if (criteria.PatientAgeInYears < criteria.PediatricAgeInYears)
            {
                IEnumerable<PediatricDosingInformation> pediatricDosing = null;
                using (var proxy = new DataAccessProxy())
                {
                    // Rows are keyed only by GcnSeqNo; the age filtering happens in the loop
                    // below, not in the query.
                    pediatricDosing = proxy.Proxy.GetPediatricDosingInformation(criteria.GcnSeqNo);
                    if (pediatricDosing != null)
                    {
                        foreach (PediatricDosingInformation pdi in pediatricDosing)
                        {
                            // Passing 'Is NULL' for both the columns in the Where clause results in multiple rows returned. The following 'if' should eliminate all the ranges except the one we are looking for
                            if ((pdi.MinAge >= 0 && pdi.MaxAge > 0 && criteria.PatientAgeInDays > pdi.MinAge && criteria.PatientAgeInDays <= pdi.MaxAge) || (pdi.MinAge == 0 && pdi.MaxAge == 0))
                            {
                                // Each matching row overwrites dosing, so with several matches the
                                // last one in the returned order wins. Example: an age of 10 days
                                // matches MinAge 0 and MaxAge 30 (10 > 0 and 10 <= 30), but an age
                                // of exactly 0 days does not, because the lower bound is
                                // exclusive. A row with MinAge and MaxAge both 0 matches any age.
                                dosing = CalculatePediatricDosing(criteria.PatientWeightInKg, pdi);
                            }
                        }
                    }
                }
            }
            #endregion

            #region Geriatric
            else if (criteria.PatientAgeInYears >= criteria.GeriatricAgeInYears)
            {
                IEnumerable<GeriatricDosingInformation> geriatricDosing = null;

                using (var proxy = new DataAccessProxy())
                {
                    geriatricDosing = proxy.Proxy.GetGeriatricDosingInformation(criteria.GcnSeqNo);
                    if (geriatricDosing != null)
                    {
                        // Geriatric rows have no age filter: every row is formatted and replaces
                        // the previous text, so the last row returned decides the result.
                        foreach (GeriatricDosingInformation gdi in geriatricDosing)
                        {
                            // Don't display anything if the quantities are NO DATA/NULL
                            if (gdi.MinQuantity == NO_DATA && gdi.MaxQuantity == NO_DATA)
                            {
                                dosing = Resources.DOSAGE_NOT_AVAILABLE;
                            }
                            else
                            {
                                // Quantities pass through double.ToString, so they show in the
                                // current culture's default format, such as 2.5 or 0.25. A null
                                // DoseUnits becomes empty, and BuildDosageInfo then chooses its
                                // non-/DAY format.
                                dosing = BuildDosageInfo(gdi.MinQuantity.ToString(), gdi.MaxQuantity.ToString(), gdi.DoseUnits == null ? String.Empty : gdi.DoseUnits);
                            }
                        }
                    }
                }
            }
            #endregion

            #region Adult
            else
            {
                IEnumerable<DosingInformation> dosingInformation = null;

                using (var proxy = new DataAccessProxy())
                {
                    dosingInformation = proxy.Proxy.GetDosingInformation(criteria.GcnSeqNo);
                    if (dosingInformation != null)
                    {
                        // Same rule as the geriatric branch: all rows are formatted in turn and
                        // only the last one's text survives.
                        foreach (DosingInformation di in dosingInformation)
                        {
                            if (di.MinQuantity == NO_DATA && di.MaxQuantity == NO_DATA)
                            {
                                dosing = Resources.DOSAGE_NOT_AVAILABLE;
                            }
                            else
                            {
                                // Only the max-and-min-both-missing case becomes not-available. If
                                // just one side equals NO_DATA, that number is printed as stored.
                                dosing = BuildDosageInfo(di.MinQuantity.ToString(), di.MaxQuantity.ToString(), di.DoseUnits == null ? String.Empty : di.DoseUnits);
                            }
                        }
                    }
                }
            }
            #endregion

            // Returns String.Empty when no branch assigned anything, which callers cannot tell
            // apart from a range that formats to empty.
            return dosing;
        }

        /// <summary>
        /// Determines if dosing information is within suggested range.
        /// </summary>
        /// <param name="providerId">The provider information.</param>
        /// <param name="criteria">The DosingCriteria (Patient information).</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string ValidateDosing(Guid providerId, DosingCriteria criteria)
        {
            // Null means no warning. It is returned when the sig is not found, when no row
            // applies, or when no row's MaxQuantity is below the daily total.
            string validation = null;

            // The sig is found by rebuilding the full sig list with providerId passed as both the
            // medication provider and the current provider, then matching PoeostrId and
            // CustomSigId.
            Sig sig = GetSigById(providerId, criteria);
            if (sig != null)
            {
                // Daily total is one dose times doses per day. Example: Dosage 500, IntervalUnit
                // "hour", Interval 6, Frequency 1 gives 24 / 6 = 4 doses, so 2000. An interval
                // unit that GetTimesPerDay does not recognise yields 0, a total of 0, and so never
                // triggers a warning.
                double dosageTotal = sig.Dosage * GetTimesPerDay(sig.IntervalUnit, sig.Interval, sig.Frequency);

                #region Pediatric
                if (criteria.PatientAgeInYears < criteria.PediatricAgeInYears)
                {
                    IEnumerable<PediatricDosingInformation> pediatricDosing = null;
                    using (var proxy = new DataAccessProxy())
                    {
                        pediatricDosing = proxy.Proxy.GetPediatricDosingInformation(criteria.GcnSeqNo);
                        // The age filter inside is the same as in GetDosingInformation.
                        // MaxQuantity is compared as stored and is not scaled by the patient's
                        // weight the way CalculatePediatricDosing scales it for display.
                        foreach (PediatricDosingInformation pdi in pediatricDosing)
                        {
                            // Passing 'Is NULL' for both the columns in the Where clause results in multiple rows returned. The following 'if' should eliminate all the ranges except the one we are looking for
                            if ((pdi.MinAge >= 0 && pdi.MaxAge > 0 && criteria.PatientAgeInDays > pdi.MinAge && criteria.PatientAgeInDays <= pdi.MaxAge) || (pdi.MinAge == 0 && pdi.MaxAge == 0))
                            {
                                // Warns when the daily total exceeds the row's maximum, for
                                // example 2000 against 1500. Each exceeding row replaces the
                                // previous message, so the last one wins, and a later row that is
                                // not exceeded does not clear an earlier warning.
                                if (pdi.MaxQuantity < dosageTotal)
                                {
                                    // The message gets the single dose and its unit from the sig,
                                    // then the row's limit and units; the computed daily total
                                    // itself is not passed to the format string.
                                    validation = String.Format(Resources.DOSAGE_WARNING, sig.Dosage, sig.DosageUnit, pdi.MaxQuantity, pdi.DoseUnits == null ? String.Empty : pdi.DoseUnits);
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Geriatric
                else if (criteria.PatientAgeInYears >= criteria.GeriatricAgeInYears)
                {
                    IEnumerable<GeriatricDosingInformation> geriatricDosing = null;

                    using (var proxy = new DataAccessProxy())
                    {
                        geriatricDosing = proxy.Proxy.GetGeriatricDosingInformation(criteria.GcnSeqNo);
                        // No age filter for geriatric rows; every row is checked against the same
                        // daily total.
                        foreach (GeriatricDosingInformation gdi in geriatricDosing)
                        {
                            if (gdi.MaxQuantity < dosageTotal)
                            {
                                // Same message layout as the pediatric branch, with a null
                                // DoseUnits shown as empty.
                                validation = String.Format(Resources.DOSAGE_WARNING, sig.Dosage, sig.DosageUnit, gdi.MaxQuantity, gdi.DoseUnits == null ? String.Empty : gdi.DoseUnits);
                            }
                        }
                    }
                }
                #endregion

                #region Adult
                else
                {
                    IEnumerable<DosingInformation> dosingInformation = null;

                    using (var proxy = new DataAccessProxy())
                    {
                        dosingInformation = proxy.Proxy.GetDosingInformation(criteria.GcnSeqNo);
                        // Adult rows are checked exactly like geriatric rows: every row, last
                        // exceeding row wins.
                        foreach (DosingInformation di in dosingInformation)
                        {
                            if (di.MaxQuantity < dosageTotal)
                            {
                                validation = String.Format(Resources.DOSAGE_WARNING, sig.Dosage, sig.DosageUnit, di.MaxQuantity, di.DoseUnits == null ? String.Empty : di.DoseUnits);
                            }
                        }
                    }
                }
                #endregion
            }

            // Null when nothing was exceeded, otherwise the formatted DOSAGE_WARNING text.
            return validation;
        }

        /// <summary>
        /// Gets Sigs from the database.
        /// </summary>
        /// <param name="medId">The medication database identifiers.</param>
        /// <param name="providerId">The provider identifier.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Sig> GetSimpleSigList(int medId, Guid providerId)
        {
            // A new list is filled per call. An empty order set from the data layer gives an empty
            // list.
            List<Sig> sigs = new List<Sig>();

            using (var proxy = new DataAccessProxy())
            {
                // Orders are keyed by medId and providerId, not by GcnSeqNo as the other sig
                // queries are.
                IEnumerable<DosageOrder> dosageOrders = proxy.Proxy.GetBasicDefaultOrderList(medId, providerId);
                foreach (DosageOrder dosageOrder in dosageOrders)
                {
                    // Only category, description and key are copied. Interval, frequency and
                    // dosage fields stay as a new Sig has them, so these entries are not suited to
                    // the daily-total check that ValidateDosing runs on GetFullSigList results.
                    Sig sig = new Sig();
                    sig.SigCategory = dosageOrder.SigCategory;
                    sig.SigDescription = dosageOrder.SigDescription;
                    sig.SigKey = dosageOrder.PoeOstrId;
                    sigs.Add(sig);
                }
            }

            return sigs;
        }

        /// <summary>
        /// Gets Sigs from the database.
        /// </summary>
        /// <param name="gcnSeqNo">The medication database identifiers.</param>
        /// <param name="providerId">The provider identifier.</param>
        /// <param name="currentProviderId">The currently connected provider identifier.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Sig> GetFullSigList(int gcnSeqNo, Guid providerId, Guid currentProviderId)
        {
            // The rules for Sigs are as follows.
            // 1. A default sig is always returned.
            // 2. Non-default sigs are returned.
            // 3. Most used sigs are always included.
            // 4. Custom sigs for the current provider and possibly for the medication provider are returned.
            List<Sig> sigs = new List<Sig>();
            // Holds the merged orders. It is replaced by a new list after each Union rather than
            // changed in place.
            List<DosageOrder> dosageOrders = new List<DosageOrder>();

            using (var proxy = new DataAccessProxy())
            {
                // The default order may be null, for example when none is stored; it is then left
                // out below.
                DosageOrder defaultDosageOrder = proxy.Proxy.GetDefaultOrder(gcnSeqNo);
                IEnumerable<DosageOrder> nonDefaultOrders = proxy.Proxy.GetNonDefaultOrders(gcnSeqNo);
                IEnumerable<DosageOrder> customDosageOrdersProviderEntered = null;
                IEnumerable<DosageOrder> customDosageOrdersMedicationProviderEntered = null;

               // Custom orders for the connected provider are always fetched. The second query,
               // for the medication's provider, runs only when the two ids differ, so the same set
               // is never fetched twice and the variable stays null otherwise.
               customDosageOrdersProviderEntered = proxy.Proxy.GetCustomOrdersForProvider(gcnSeqNo, currentProviderId);
               if (currentProviderId != providerId)
               {
                  customDosageOrdersMedicationProviderEntered = proxy.Proxy.GetCustomOrdersForProvider(gcnSeqNo, providerId);
               }
               // Most-used orders are keyed to providerId, the medication's provider, not to the
               // connected provider.
               IEnumerable<DosageOrder> mostUsedDosageOrders = proxy.Proxy.GetMostUsedOrders(gcnSeqNo, providerId);

                // Merge order fixes output order: default first, then non-default, most used, and
                // the two custom sets. Enumerable.Union keeps first occurrences in that order and
                // drops later elements that are equal under DosageOrder's own equality. Each null
                // set is simply skipped.
                if (defaultDosageOrder != null)
                {
                    dosageOrders.Add(defaultDosageOrder);
                }
                if (nonDefaultOrders != null)
                {
                    dosageOrders = dosageOrders.Union(nonDefaultOrders).ToList();
                }
                if (mostUsedDosageOrders != null)
                {
                    dosageOrders = dosageOrders.Union(mostUsedDosageOrders).ToList();
                }
                if (customDosageOrdersProviderEntered != null)
                {
                    dosageOrders = dosageOrders.Union(customDosageOrdersProviderEntered).ToList();
                }
                if (customDosageOrdersMedicationProviderEntered != null)
                {
                    dosageOrders = dosageOrders.Union(customDosageOrdersMedicationProviderEntered).ToList();
                }
            }
            
            foreach (DosageOrder dosageOrder in dosageOrders)
            {
                // Only the Low side of each range is carried over: Interval, IntervalUnit,
                // Frequency, Dosage and DosageUnit come from the Low fields, and these are what
                // ValidateDosing passes to GetTimesPerDay. CustomSigId takes UniqueId, which
                // together with SigKey lets GetSigById pick one entry.
                Sig sig = new Sig()
                {
                    SigCategory = dosageOrder.SigCategory,
                    SigDescription = GetSigTextFromDosageOrder(dosageOrder),
                    SigKey = dosageOrder.PoeOstrId,
                    Interval = dosageOrder.IntervalLow,
                    IntervalUnit = dosageOrder.IntervalUnitLow,
                    Frequency = dosageOrder.FrequencyLow,
                    CustomSigId = dosageOrder.UniqueId,
                    Dosage = dosageOrder.DosageLow,
                    DosageUnit = dosageOrder.DosageUnitLow
                };
                sigs.Add(sig);
            }

            return sigs;
        }

        /// <summary>
        /// Gets PRN Reasons from a static list.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> GetPrnReasonList()
        {
            // A new list is built per call from resource strings in a fixed order. The first entry
            // is String.Empty, so index 0 is a blank choice.
            List<string> reasons = new List<string>(){
                String.Empty,
                Resources.PRN_AGITATION,
                Resources.PRN_ANGINA,
                Resources.PRN_ANXIETY,
                Resources.PRN_BLEEDING,
                Resources.PRN_BRONCOSPASM,
                Resources.PRN_CHEST_CONGESTION,
                Resources.PRN_CHEST_CONGESTION_AND_COUGH,
                Resources.PRN_CONGESTION,
                Resources.PRN_CONGESTION_AND_COUGH,
                Resources.PRN_CONSTIPATION,
                Resources.PRN_COUGH,
                Resources.PRN_DIARRHEA,
                Resources.PRN_DIZZINESS,
                Resources.PRN_DRY_EYE,
                Resources.PRN_DRY_MOUTH,
                Resources.PRN_DRY_SKIN,
                Resources.PRN_EYE_PAIN,
                Resources.PRN_FEVER,
                Resources.PRN_HEADACHE,
                Resources.PRN_HEARTBURN,
                Resources.PRN_HEMORRHOIDS,
                Resources.PRN_INSOMNIA,
                Resources.PRN_INSULIN_COVERAGE_FOR_ELEV_BS,
                Resources.PRN_ITCHING,
                Resources.PRN_ITCHING_AND_RASH,
                Resources.PRN_ITCHING_AND_REDNESS,
                Resources.PRN_NAUSEA,
                Resources.PRN_NAUSEA_AND_VOMITING,
                Resources.PRN_PAIN,
                Resources.PRN_PAIN_AND_OR_FEVER,     
                Resources.PRN_PAIN_MILD_1_3_ON_PAIN_SCALE,
                Resources.PRN_PAIN_MODERATE_4_6_ON_PAIN_SCALE,
                Resources.PRN_PAIN_SEVERE_7_10_ON_PAIN_SCALE,
                Resources.PRN_RASH,
                Resources.PRN_REDNESS,
                Resources.PRN_RUNNY_NOSE,
                Resources.PRN_SLEEP,
                Resources.PRN_SNEEZING,
                Resources.PRN_SORE_THROAT,
                Resources.PRN_SORENESS,
                Resources.PRN_UPSET_STOMACH,
                Resources.PRN_VOMITING,
                Resources.PRN_WOUND_CARE
            };

            return reasons;
        }

        /// <summary>
        /// Gets Providers from the local cache.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ProviderInformation> GetProviderList()
        {
            // Reads the shared list cache rather than the data layer. A null cache list gives an
            // empty result.
            List<ProviderInformation> providers = new List<ProviderInformation>();

            IEnumerable<Provider> cacheProviders = ListCache.Lists.Providers;
            if (cacheProviders != null)
            {
                foreach (Provider provider in cacheProviders)
                {
                    ProviderInformation pi = new ProviderInformation();
                    StringBuilder name = new StringBuilder();
                    // Name is "Last, First Middle Degree". Example: last "L", first "F", middle
                    // "M", degree "MD" gives "L, F M MD". With no last name the comma is skipped
                    // and the text starts with the first name; with a last name but no first name
                    // it ends in ", ".
                    name.Append(provider.LastName);
                    if (!string.IsNullOrEmpty(provider.LastName))
                    {
                        name.Append(", ");
                    }
                    name.Append(provider.FirstName);
                    if (! string.IsNullOrEmpty(provider.MiddleName))
                    {
                        name.Append(" ");
                        name.Append(provider.MiddleName);
                    }
                    if (!string.IsNullOrEmpty(provider.Degree))
                    {
                        name.Append(" ");
                        name.Append(provider.Degree);
                    }
                    // ProviderId is copied unchanged, so the display name is the only derived
                    // field.
                    pi.ProviderId = provider.ProviderId;
                    pi.ProviderName = name.ToString();
                    providers.Add(pi);
                }
            }

            return providers;
        }

        /// <summary>
        /// Gets Locations from the local cache.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<LocationInformation> GetLocationList()
        {
            IEnumerable<LocationInformation> locations = null;
            // Select is deferred, so the cache is read and each LocationInformation built only
            // when the caller enumerates the result. Enumerating twice builds the objects twice.
            locations = GalraNo.iFX.Cache.ListCache.Lists.Locations.Select(lc => new LocationInformation()
            {
                LocationId = lc.LocationId,
                LocationName = lc.LocationName
            });
            return locations;
        }

        /// <summary>
        /// Gets Sig units from database.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SigUnit> GetSigUnitList()
        {
            using (var proxy = new DataAccessProxy())
            {
                // The value is obtained before the using block disposes the proxy; the engine adds
                // nothing to it.
                return proxy.Proxy.GetAllSigUnits();
            }
        }

        /// <summary>
        /// Gets the DEA Id from database.
        /// </summary>
        /// <param name="medId">Medication Identifier.</param>
        /// <param name="gcnSeqNo">GCN Sequence Number.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetDeaId(int medId, int gcnSeqNo)
        {
            using (var proxy = new DataAccessProxy())
            {
                // Pass-through lookup keyed by both identifiers.
                return proxy.Proxy.GetDeaId(medId, gcnSeqNo);
            }
        }

        /// <summary>
        /// Gets the DosingQuantityAndDuration from a dosage order.
        /// </summary>
        /// <param name="poeostrid">POEOSTID of the dosage order.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DosingQuantityAndDuration CalculateDosingQuantityAndDurationFromDosageOrder(int poeostrid)
        {
            // Every early return below hands back this object unchanged, so IsCalculated false
            // with zero quantity and duration means some input was missing or could not be
            // converted.
            DosingQuantityAndDuration dosingQnD = new DosingQuantityAndDuration { IsCalculated = false, Duration = 0, Quantity = 0 };

	        decimal dosageFormAmt = 0;
	        decimal duration = 0;
	        decimal adjtStrength = 0;
	        decimal intrvlStrength = 0;
	        decimal interval = 0;
	        decimal frequency = 0;
	        decimal calculatedQty = 0;
	        decimal calculatedDuration = 0;


	        int quantityResult = 0;
	        int durationResult = 0;


	        using (var proxy = new DataAccessProxy())
	        {
		        // A missing order is logged with the id and ends the calculation.
		        DosageOrder dosageOrder = proxy.Proxy.GetDosageOrderFromPoeostrid(poeostrid);

		        // must have dosageorder to continue  
		        if (dosageOrder == null)
		        {
			        GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "no dosage order", poeostrid));
			        return dosingQnD;
		        }

		        // calculate dosage form amount
		        try
		        {
                    // Convert.ToDecimal on a string uses the current culture and throws on
                    // non-numeric text, which the catch turns into a logged early return. The
                    // larger of low and high is used, so a range such as 1 to 2 tablets is sized
                    // for 2.
                    decimal low = Convert.ToDecimal(dosageOrder.DosageFormAmountLow);
                    decimal high = Convert.ToDecimal(dosageOrder.DosageFormAmountHigh);
			        dosageFormAmt = high > low ? high : low;
		        }
		        catch (Exception ex)
		        {
			        GalraNo.Core.Logging.Logger.Error(ex.Message);
			        GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "dosage form amount conversion error", poeostrid));
			        return dosingQnD;
		        }

		        // will need durationunit for either calculation method!
		        //  duration is always an integer
		        duration = 0;
		        try
		        {
                    // Duration likewise takes the larger of low and high, so "7-10 days" is sized
                    // for 10.
                    decimal low = Convert.ToDecimal(dosageOrder.DurationLow);
                    decimal high = Convert.ToDecimal(dosageOrder.DurationHigh);
			        decimal d = high > low ? high : low;
                    duration = Convert.ToDecimal(d);
		        }
		        catch (Exception ex)
		        {
			        GalraNo.Core.Logging.Logger.Error(ex.Message);
			        GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "duration conversion error", poeostrid));
			        return dosingQnD;
		        }

		        // The high-side unit wins when it is non-empty. Both sides are lowercased so the
		        // Contains checks below match "Week", "WEEKS" and "week" alike.
		        string durationUnit = dosageOrder.DurationUnitHigh.Length > 0 ? dosageOrder.DurationUnitHigh.ToLower() : dosageOrder.DurationUnitLow.ToLower();
		        if (durationUnit.Length == 0)
		        {
			        GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "duration unit missing", poeostrid));
			        return dosingQnD;
		        }

		        // Factor converting the duration to days. Units are tested in the order shown, and
		        // any unit not matched, "day" included, keeps the factor 1. Example: 2 weeks
		        // becomes 2 * 7 = 14 days, and 36 hours becomes 1.5 days.
		        adjtStrength = 1.0m;
		        if (durationUnit.Contains("minute"))
		        {
			        // 1440 minutes in a day
			        adjtStrength = 1m / 1440m;
		        }
		        else if (durationUnit.Contains("hour"))
		        {
			        // 24  hours in a day
			        adjtStrength = 1m / 24m;
		        }
		        else if (durationUnit.Contains("week"))
		        {
			        // 7 days in a week
			        adjtStrength = 7.0m;
		        }
		        else if (durationUnit.Contains("month"))
		        {
			        // 30 days in a month
			        adjtStrength = 30.0m;
		        }
		        else if (durationUnit.Contains("year"))
		        {
			        // 365 days in a year
			        adjtStrength = 365.0m;
		        }

		        calculatedDuration = duration * adjtStrength;

		        // A zero duration leaves nothing to size the quantity against, so the calculation
		        // stops here.
		        if (calculatedDuration == 0)
		        {
			        GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "duration missing", poeostrid));
			        return dosingQnD;
		        }


		        // calculate frequency
		        try
		        {
                    // High frequency is used whenever it is positive, otherwise the low one; a
                    // value of 0 is allowed through.
                    double d = dosageOrder.FrequencyHigh > 0 ? dosageOrder.FrequencyHigh : dosageOrder.FrequencyLow;
                    frequency = Convert.ToDecimal(d);
		        }
		        catch (Exception ex)
		        {
			        GalraNo.Core.Logging.Logger.Error(ex.Message);
			        GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "frequency conversion error", poeostrid));
			        return dosingQnD;
		        }

		        // calculate interval
		        try
		        {
			        // Same high-over-low rule for the interval. A 0 interval is not rejected here
			        // but only reaches the division below if it exceeds the frequency.
			        double d = dosageOrder.IntervalHigh > 0 ? dosageOrder.IntervalHigh : dosageOrder.IntervalLow;
                    interval = Convert.ToDecimal(d);
		        }
		        catch (Exception ex)
		        {
			        GalraNo.Core.Logging.Logger.Error(ex.Message);
			        GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "interval conversion error", poeostrid));
			        return dosingQnD;
		        }

		        // calculate adjustment strength
		        string intervalUnit = dosageOrder.IntervalUnitHigh.Length > 0 ? dosageOrder.IntervalUnitHigh.ToLower() : dosageOrder.IntervalUnitLow.ToLower();
		        // With no interval unit, the doses-per-day factor cannot be set, so the
		        // calculation stops.
		        if (intervalUnit.Length == 0)
		        {
			         GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "interval unit missing", poeostrid));
			        return dosingQnD;
		        }

		        // Doses-per-day factor for one interval unit: hours give 24, weeks 1/7. Unmatched
		        // units, "day" included, keep 1.
		        intrvlStrength = 1.0m;
		        if (intervalUnit.Contains("minute"))
		        {
			        // 1440 minutes in a day
			        intrvlStrength = 1440.0m;
		        }
		        else if (intervalUnit.Contains("hour"))
		        {
			        // 24  hours in a day
			        intrvlStrength = 24.0m;
		        }
		        else if (intervalUnit.Contains("week"))
		        {
			        // 7 days in a week
			        intrvlStrength = 1m / 7m;
		        }
		        else if (intervalUnit.Contains("month"))
		        {
			        // 30 days in a month
			        intrvlStrength = 1m / 30m;
		        }
		        else if (intervalUnit.Contains("year"))
		        {
			        // 365 days in a year
			        intrvlStrength = 1m / 365m;
		        }

	        }

	        // Interval larger than frequency means "every N units". Example: 1 tablet every 6
	        // hours for 10 days gives 1 * (10 * 24) / 6 = 40. Otherwise the frequency is a count
	        // per unit: 2 tablets 3 times a day for 7 days gives 2 * 7 * 1 * 3 = 42.
	        if (interval > frequency)
	        {
		        calculatedQty = dosageFormAmt * ((calculatedDuration * intrvlStrength) / interval);
	        }
	        else
	        {
		        // e.g. twice per day...
		        calculatedQty = dosageFormAmt * calculatedDuration * intrvlStrength * frequency;
	        }

	        // concerned with max allowed quantity, round up
	        if (calculatedQty > 0)
	        {
		        // Ceiling by hand: truncate, then add one if a fraction was dropped, so 12.1
		        // becomes 13 and 12.0 stays 12. The fraction is rounded first: a factor such as
		        // 1/7 leaves 21 days of a weekly sig at 3.0000...0009, which is 3. Casting to int
		        // can overflow for very large decimal products.
		        quantityResult = (int)calculatedQty;
		        if (decimal.Round(calculatedQty, 20) > quantityResult)
		        {
			        quantityResult++;
		        }
	        }

	        // concerned with max allowed duration, round up
	        if (calculatedDuration > 0)
	        {
		        // Duration is rounded up the same way as quantity. Example: 36 hours is 1.5 days,
		        // which becomes 2. 48 hours multiplies out to 2.000…0016 through the 1/24 factor,
		        // which rounds to 2 at twenty places and stays 2.
		        durationResult = (int)calculatedDuration;
		        if (decimal.Round(calculatedDuration, 20) > durationResult)
		        {
			        durationResult++;
		        }
	        }

            // Reached only after every input was present. A computed quantity of 0, for instance a
            // dosage form amount of 0, is still reported with IsCalculated true.
            dosingQnD.IsCalculated = true;
            dosingQnD.Quantity = quantityResult;
            dosingQnD.Duration = durationResult;

	        return dosingQnD;
        }

        /// <summary>
        /// Calculate the DosingQuantityAndDuration for a custom dosage order.
        /// </summary>
        /// <param name="customDosageOrder">The custom dosage order.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DosingQuantityAndDuration CalculateDosingQuantityAndDurationFromCustomDosageOrder(CustomDosageOrder customDosageOrder)
        {
           // Same contract as the dosage-order calculator: any early return yields IsCalculated
           // false and zeros. Here the values come from the user-editable text fields of the
           // custom order.
           DosingQuantityAndDuration dosingQnD = new DosingQuantityAndDuration { IsCalculated = false, Duration = 0, Quantity = 0 };

            decimal dosageFormAmt = 0;
            decimal duration = 0;
            decimal adjtStrength = 0;
            decimal intrvlStrength = 0;
            decimal interval = 0;
            decimal frequency = 0;
            decimal calculatedQty = 0;
            decimal calculatedDuration = 0;

            int quantityResult = 0;
            int durationResult = 0;


            // must have dosageorder to continue  
            if (customDosageOrder == null)
            {
                GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "no dosage order", String.Empty));
                return dosingQnD;
            }

            // calculate dosage form amount
            try
            {
                // Blank quantity text is logged and stops the calculation before parsing is
                // attempted.
                if (customDosageOrder.Quantity.Trim().Length == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "quantity missing", String.Empty));
                    return dosingQnD;
                }

                double low = 0, high = 0;
                // ParseHighLowValues fills low and high from the trimmed text. An exception from
                // it lands in the catch below, and the larger value is used as the amount per
                // dose.
                DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Quantity.Trim(), ref low, ref high);
                decimal lowValue = Convert.ToDecimal(low);
                decimal highValue = Convert.ToDecimal(high);
                dosageFormAmt = highValue > lowValue ? highValue : lowValue;

                // Unlike the dosage-order calculator, a zero amount is rejected here instead of
                // producing a zero quantity.
                if (dosageFormAmt == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "quantity is zero", String.Empty));
                    return dosingQnD;
                }
            }
            catch (Exception ex)
            {
                GalraNo.Core.Logging.Logger.Error(ex.Message);
                GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "quantity conversion error", String.Empty));
                return dosingQnD;
            }

            // will need durationunit for either calculation method!
            //  duration is always an integer
            duration = 0;
            try
            {
                if (customDosageOrder.Duration.Trim().Length == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "duration missing", String.Empty));
                    return dosingQnD;
                }

                double low = 0, high = 0;
                // Duration text is parsed the same way; the larger bound is used and a zero result
                // stops the calculation.
                DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Duration.Trim(), ref low, ref high);
                decimal lowValue = Convert.ToDecimal(low);
                decimal highValue = Convert.ToDecimal(high);
                decimal d = highValue > lowValue ? highValue : lowValue;
                duration = Convert.ToDecimal(d);

                if (duration == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "duration is zero", String.Empty));
                    return dosingQnD;
                }
            }
            catch (Exception ex)
            {
                GalraNo.Core.Logging.Logger.Error(ex.Message);
                GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "duration conversion error", String.Empty));
                return dosingQnD;
            }

            // this can't fail, we know it's safe...
            string durationUnit = customDosageOrder.DurationUnit.ToString().Trim().ToLower();

            // DurationUnit is an enum rendered with ToString and lowercased, so names such as
            // Hour, Week and Month match the Contains checks. Day, or any name not listed, keeps
            // the factor 1.
            adjtStrength = 1.0m;
            if (durationUnit.Contains("minute"))
            {
                // 1440 minutes in a day
                adjtStrength = 1m / 1440m;
            }
            else if (durationUnit.Contains("hour"))
            {
                // 24  hours in a day
                adjtStrength = 1m / 24m;
            }
            else if (durationUnit.Contains("week"))
            {
                // 7 days in a week
                adjtStrength = 7.0m;
            }
            else if (durationUnit.Contains("month"))
            {
                // 30 days in a month
                adjtStrength = 30.0m;
            }
            else if (durationUnit.Contains("year"))
            {
                // 365 days in a year
                adjtStrength = 365.0m;
            }

            // Duration in days. Example: Duration "10" with unit Week gives 70.
            calculatedDuration = duration * adjtStrength;

            if (calculatedDuration == 0)
            {
                GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "duration is zero", String.Empty));
                return dosingQnD;
            }


            // calculate frequency or interval
            if (customDosageOrder.IntervalType == Interval.FrequencyInterval)
            {
                // Frequency type: the parsed number is a count per interval unit, and interval is
                // fixed at 1. The high bound wins when it is positive, so "2-3" is sized for 3 if
                // the parse yields 2 and 3.
                interval = 1.0m;
                if (customDosageOrder.Interval.Trim().Length == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "interval missing", String.Empty));
                    return dosingQnD;
                }

                int low = 0, high = 0;
                // This parse sits outside the try, so an exception it throws propagates to the
                // caller; only the decimal conversion is inside the catch.
                DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Interval.Trim(), ref low, ref high);
                int dec = high > 0 ? high : low;
                try
                {
                    frequency = Convert.ToDecimal(dec);
                }
                catch (Exception ex)
                {
                    GalraNo.Core.Logging.Logger.Error(ex.Message);
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "frequency conversion error", String.Empty));
                    return dosingQnD;
                }

                if (frequency == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "frequency is zero", String.Empty));
                    return dosingQnD;
                }
            }
            else
            {
                // Any other interval type treats the number as "every N units", with frequency
                // fixed at 1.
                frequency = 1.0m;
                if (customDosageOrder.Interval.Trim().Length == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "interval missing", String.Empty));
                    return dosingQnD;
                }

                int low = 0, high = 0;
                DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Interval.Trim(), ref low, ref high);
                int dec = high > 0 ? high : low;
                try
                {
                    interval = Convert.ToDecimal(dec);
                }
                catch (Exception ex)
                {
                    GalraNo.Core.Logging.Logger.Error(ex.Message);
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "interval conversion error", String.Empty));
                    return dosingQnD;
                }

                if (interval == 0)
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format(Resources.ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION, "interval is zero", String.Empty));
                    return dosingQnD;
                }
            }

            // calculate adjustment strength
            string intervalUnit = customDosageOrder.IntervalUnit.ToString().ToLower();
            // The interval-unit enum is lowercased without Trim; the same factors as the
            // stored-order calculator apply, and Day stays 1.
            intrvlStrength = 1.0m;
            if (intervalUnit.Contains("minute"))
            {
                // 1440 minutes in a day
                intrvlStrength = 1440.0m;
            }
            else if (intervalUnit.Contains("hour"))
            {
                // 24  hours in a day
                intrvlStrength = 24.0m;
            }
            else if (intervalUnit.Contains("week"))
            {
                // 7 days in a week
                intrvlStrength = 1m / 7m;
            }
            else if (intervalUnit.Contains("month"))
            {
                // 30 days in a month
                intrvlStrength = 1m / 30m;
            }
            else if (intervalUnit.Contains("year"))
            {
                // 365 days in a year
                intrvlStrength = 1m / 365m;
            }


            // rate per X
            if (customDosageOrder.IntervalType == Interval.IntervalPeriod)
            {
                // Example: amount 2 every 8 hours for 10 days gives 2 * (10 * 24) / 8 = 60.
                // Interval is non-zero here because a 0 interval returned earlier.
                calculatedQty = dosageFormAmt * ((calculatedDuration * intrvlStrength) / interval);
            }
            else
            {
                // Example: amount 1, 3 times per day, for 7 days gives 1 * 7 * 1 * 3 = 21.
                calculatedQty = dosageFormAmt * calculatedDuration * intrvlStrength * frequency;
            }

            // concerned with max allowed quantity, round up
            if (calculatedQty > 0)
            {
                // Rounded up exactly as in the stored-order calculator, so 60.0 stays 60 and 60.2
                // becomes 61.
                quantityResult = (int)calculatedQty;
                if (decimal.Round(calculatedQty, 20) > quantityResult)
                {
                    quantityResult++;
                }
            }

            // concerned with max allowed duration, round up
            if (calculatedDuration > 0)
            {
                durationResult = (int)calculatedDuration;
                if (decimal.Round(calculatedDuration, 20) > durationResult)
                {
                    durationResult++;
                }
            }

            // Only reached when quantity, duration and the interval or frequency were all present
            // and non-zero.
            dosingQnD.IsCalculated = true;
            dosingQnD.Quantity = quantityResult;
            dosingQnD.Duration = durationResult;

            return dosingQnD;
        }

        /// <summary>
        /// Get the custom dosage order based on the dosage order identifier.
        /// </summary>
        /// <param name="poeostrid">The POEOSTID of the dosage order.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public CustomDosageOrder GetCustomDosageOrderFromDosageOrder(int poeostrid)
        {
            // Fetches the stored order and hands it to the private static overload of the same
            // name, which does the conversion.
            DosageOrder dosageOrder = null;

            using (var proxy = new DataAccessProxy())
            {
                dosageOrder = proxy.Proxy.GetDosageOrderFromPoeostrid(poeostrid);
            }

            if (dosageOrder == null)
            {
                GalraNo.Core.Logging.Logger.Error(String.Format("dosage order not found, unable to construct custom dosage order for ({0})", poeostrid));
                // A missing order is logged and returned as null, so callers must handle null.
                return null;
            }

            return GetCustomDosageOrderFromDosageOrder(dosageOrder);
        }

        /// <summary>
        /// Get the custom dosage order based on the ID.
        /// </summary>
        /// <param name="id">The ID of the custom dosage order.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public CustomDosageOrder GetCustomDosageOrderForId(Guid id, Guid transactionId)
        {
            // Builds a custom order from a stored custom order. Its rules differ from the static
            // overload below in dosage, interval type, unit lookup and additional text.
            GalraNo.Contract.MedicationMaster.CustomDosageOrder customDosageOrder = null;
            DosageOrder dosageOrder = null;

            using (var proxy = new DataAccessProxy())
            {
                // The transaction id is passed through to the data layer together with the custom
                // order id.
                dosageOrder = proxy.Proxy.GetCustomDosageOrder(id, transactionId);
            }

            if (dosageOrder == null)
            {
                GalraNo.Core.Logging.Logger.Error(String.Format("dosage order not found, unable to construct custom dosage order for ({0})", id));
                return null;
            }

            customDosageOrder = new GalraNo.Contract.MedicationMaster.CustomDosageOrder();
            customDosageOrder.GcnSeqNo = dosageOrder.GcnSeqNo.ToString();
            // Dosage uses the low value only, while the static overload takes the larger of high
            // and low.
            customDosageOrder.Dosage = dosageOrder.DosageLow;
            customDosageOrder.DosageUnit = dosageOrder.DosageUnitLow;

            try
            {
                // TryParse leaves 0 on unparsable text, so bad amounts skip the block below
                // instead of throwing.
                double low = 0.0, high = 0.0;
                Double.TryParse(dosageOrder.DosageFormAmountLow, out low);
                Double.TryParse(dosageOrder.DosageFormAmountHigh, out high);
                if (low > 0)
                {
                    customDosageOrder.Quantity = String.Format("{0}", low);
                    // Whole numbers drop their decimals: 2.0 gives "2". For 0 < low < 1, (int)low
                    // is 0 and low % 0 is NaN, so 0.5 stays "0.5". A larger high is appended,
                    // giving "1-2".
                    if (low % (int)low == 0)
                    {
                        customDosageOrder.Quantity = String.Format("{0}", (int)low);
                    }
                    if (high > low)
                    {
                        if (high % (int)high == 0)
                        {
                            customDosageOrder.Quantity = String.Format("{0}-{1}", customDosageOrder.Quantity, (int)high);
                        }
                        else
                        {
                            customDosageOrder.Quantity = String.Format("{0}-{1}", customDosageOrder.Quantity, high);
                        }
                    }

                    // Dose per unit of form, used later by CalculateDosage. Example: DosageLow 500
                    // over 2 tablets gives 250.
                    customDosageOrder.DosagePerUnit = dosageOrder.DosageLow / low;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Error(String.Format("quantity conversion error while constructing custom dosage order for ({0})", id));
            }

            // A DurationLow of 0 or less leaves Duration as the new object has it.
            if (dosageOrder.DurationLow > 0)
            {
                customDosageOrder.Duration = String.Format("{0}", dosageOrder.DurationLow);
                if (dosageOrder.DurationLow % (int)dosageOrder.DurationLow == 0)
                {
                    customDosageOrder.Duration = String.Format("{0}", (int)dosageOrder.DurationLow);
                }
                if (dosageOrder.DurationHigh > dosageOrder.DurationLow)
                {
                    // The high bound is appended as an int, so 10.5 shows as 10.
                    customDosageOrder.Duration = String.Format("{0}-{1}", customDosageOrder.Duration, (int)dosageOrder.DurationHigh);
                }
            }

            // Empty units clear Duration but leave DurationUnit as it was. Units containing
            // "minute" or "year" match none of the cases below and make the whole method return
            // null.
            string durationUnit = dosageOrder.DurationUnitHigh.Trim().Length > 0 ? dosageOrder.DurationUnitHigh.Trim().ToLower() : dosageOrder.DurationUnitLow.Trim().ToLower();
            if (durationUnit.Length == 0)
            {
                customDosageOrder.Duration = String.Empty;
            }
            else if (durationUnit.Contains("hour"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Hour;
            }
            else if (durationUnit.Contains("day"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Day;
            }
            else if (durationUnit.Contains("week"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Week;
            }
            else if (durationUnit.Contains("month"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Month;
            }
            else
            {
                GalraNo.Core.Logging.Logger.Error(String.Format("unsuppored duration unit ({0}) encountered while constructing custom dosage order for ({1})", durationUnit, id));
                return null;
            }

            // Uses the larger of each high/low pair. Frequency at most 1 with a positive interval
            // means "every N units"; anything else is counted as a frequency. Example: frequency
            // 1, interval 8 hours gives IntervalPeriod "8", and frequency 3, interval 1 day gives
            // FrequencyInterval "3".
            double frequency = dosageOrder.FrequencyHigh > dosageOrder.FrequencyLow ? dosageOrder.FrequencyHigh : dosageOrder.FrequencyLow;
            double interval = dosageOrder.IntervalHigh > dosageOrder.IntervalLow ? dosageOrder.IntervalHigh : dosageOrder.IntervalLow;
            if (frequency > 0 || interval > 0)
            {
                if (frequency <= 1 && interval > 0)
                {
                    if (dosageOrder.IntervalLow > 0)
                    {
                        // The interval text comes only from a positive IntervalLow; with
                        // IntervalLow 0 only IntervalType is set.
                        customDosageOrder.Interval = String.Format("{0}", (int)dosageOrder.IntervalLow);
                        if (dosageOrder.IntervalHigh > dosageOrder.IntervalLow)
                        {
                            customDosageOrder.Interval = String.Format("{0}-{1}", customDosageOrder.Interval, (int)dosageOrder.IntervalHigh);
                        }
                    }

                    customDosageOrder.IntervalType = Interval.IntervalPeriod;
                }
                else
                {
                    if (dosageOrder.FrequencyLow > 0)
                    {
                        // Frequency text likewise needs a positive FrequencyLow and appends a
                        // larger FrequencyHigh, for example "1-2".
                        customDosageOrder.Interval = String.Format("{0}", (int)dosageOrder.FrequencyLow);
                        if (dosageOrder.FrequencyHigh > dosageOrder.FrequencyLow)
                        {
                            customDosageOrder.Interval = String.Format("{0}-{1}", customDosageOrder.Interval, (int)dosageOrder.FrequencyHigh);
                        }
                    }

                    customDosageOrder.IntervalType = Interval.FrequencyInterval;
                }

                // Same unit mapping as duration: empty units clear Interval, and an unmatched unit
                // returns null.
                string intervalUnit = dosageOrder.IntervalUnitHigh.Trim().Length > 0 ? dosageOrder.IntervalUnitHigh.Trim().ToLower() : dosageOrder.IntervalUnitLow.Trim().ToLower();
                if (intervalUnit.Length == 0)
                {
                    customDosageOrder.Interval = String.Empty;
                }
                else if (intervalUnit.Contains("hour"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Hour;
                }
                else if (intervalUnit.Contains("day"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Day;
                }
                else if (intervalUnit.Contains("week"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Week;
                }
                else if (intervalUnit.Contains("month"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Month;
                }
                else
                {
                    GalraNo.Core.Logging.Logger.Error(String.Format("unsuppored interval unit ({0}) encountered while constructing custom dosage order for ({1})", intervalUnit, id));
                    return null;
                }
            }

            // Admin text is lowercased, then title-cased with the en-US culture, so "take with
            // food" becomes "Take With Food". The catch keeps the lowercased text if that fails.
            string admin = dosageOrder.AdminDirection.Trim().ToLower();
            if (admin.Length > 0)
            {
                try
                {
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US", false);
                    customDosageOrder.Admin = ci.TextInfo.ToTitleCase(admin);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    Logger.Error(String.Format("error formatting administration string while constructing custom dosage order for ({0})", id));
                    customDosageOrder.Admin = admin;
                }
            }

            // Quantity unit prefers the high side and is compared case-insensitively against every
            // sig unit. A match stores the table's own description, keeping its casing.
            string quantityUnit = dosageOrder.DosageFormAmountUnitHigh.Trim().Length > 0 ? dosageOrder.DosageFormAmountUnitHigh.Trim().ToLower() : dosageOrder.DosageFormAmountUnitLow.Trim().ToLower();
            if (quantityUnit.Length > 0)
            {
                IEnumerable<SigUnit> units = null;
                using (var proxy = new DataAccessProxy())
                {
                    units = proxy.Proxy.GetAllSigUnits();
                }

                SigUnit localUnit = units.Where(s => s.UnitDescription.ToLower().Trim() == quantityUnit).FirstOrDefault();
                if (localUnit != null)
                {
                    customDosageOrder.QuantityUnit = localUnit.UnitDescription;
                }
                else
                {
                    Logger.Error(String.Format("unknown quantity unit ({0}) encountered while constructing custom dosage order for ({1})", quantityUnit, id));
                }

                // Copied whether or not a match was found, so QuantityUnit and
                // OriginalQuantityUnit start equal and CalculateDosage keeps recomputing the
                // dosage until the user changes the unit.
                customDosageOrder.OriginalQuantityUnit = customDosageOrder.QuantityUnit;
            }

            string route = dosageOrder.Route.Trim().ToLower();
            if (route.Length > 0)
            {
                try
                {
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US", false);
                    // Route gets the same lowercase-then-title-case treatment and fallback as
                    // Admin.
                    customDosageOrder.Route = ci.TextInfo.ToTitleCase(route);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    Logger.Error(String.Format("error formatting route string while constructing custom dosage order for ({0})", id));
                    customDosageOrder.Route = route;
                }
            }

            string fdb = dosageOrder.AdditionalTextFdb.Trim();
            if (fdb.Length > 0)
            {
                customDosageOrder.AdditionalText = fdb;
            }
            string custom = dosageOrder.AdditionalTextCustom.Trim();
            if (custom.Length > 0)
            {
                // When both texts are present, the custom text replaces the stored text instead of
                // being appended as the static overload does.
                customDosageOrder.AdditionalText = custom;
            }

            return customDosageOrder;
        }

        /// <summary>
        /// Get and validate the Sig from a custom dosage order.
        /// </summary>
        /// <param name="customDosageOrder">The custom dosage order.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public SigFromCustomDosageOrderResult GetSigFromCustomDosageOrder(CustomDosageOrder customDosageOrder)
        {
            // Validation must come first: a failed result is returned with its error list and an
            // empty Sig, and the dosage is not recomputed.
            SigFromCustomDosageOrderResult sigResult = ValidateCustomDosageOrder(customDosageOrder);
            if (!sigResult.Succeeded)
            {
                return sigResult;
            }

            // Recomputes Dosage on the same object from its quantity and DosagePerUnit before the
            // text is built, so the sig reflects any quantity the user edited.
            customDosageOrder = CalculateDosage(customDosageOrder);
            sigResult.Sig = GetSigTextFromCustomDosageOrder(customDosageOrder);

            return sigResult;
        }

        /// <summary>
        /// Get a Sig from a dosage order.
        /// </summary>
        /// <param name="dosageOrder">The dosage order.</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetSigFromDosageOrder(DosageOrder dosageOrder)
        {
            // Public wrapper: returns the stored description when present, otherwise text
            // assembled from the order's fields.
            return GetSigTextFromDosageOrder(dosageOrder);
        }

        #region IDisposable Members

        /// <summary>
        /// Empty because every proxy is disposed inside the method that opened it.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Get the Sig text based on a dosage order.
        /// </summary>
        /// <param name="dosageOrder">The dosage order.</param>
        private string GetSigTextFromDosageOrder(DosageOrder dosageOrder)
        {
            // A non-empty SigDescription is returned as is, and none of the fields below are read.
            StringBuilder sig = new StringBuilder();
            if (!string.IsNullOrEmpty(dosageOrder.SigDescription))
            {
                // Don't rebuild the entire sig text if there is text to return.
                return dosageOrder.SigDescription;
            }
            // Route, dosage, frequency/interval and duration fragments are built first. The later
            // two already end in a space, which is why they are appended without separators.
            string route = GetRouteDescription(dosageOrder);
            string dosage = GetDosage(dosageOrder);
            string freqInt = GetFrequencyInterval(dosageOrder);
            string duration = GetDuration(dosageOrder);

            sig.Append(route);
            // Amounts are compared through ConvertFractionToDouble but printed through
            // TrimDecimalString. Example: low "1", high "2" gives "1 - 2". An equal high is
            // skipped, and a high with no positive low is added after a plain space.
            if (dosageOrder.DosageFormAmountLow.ConvertFractionToDouble() > 0)
            {
                sig.Append(sig.Length > 0 ? " " : "");
                sig.Append(TrimDecimalString(dosageOrder.DosageFormAmountLow));
            }
            if (dosageOrder.DosageFormAmountHigh.ConvertFractionToDouble() > 0 && dosageOrder.DosageFormAmountHigh.ConvertFractionToDouble() != dosageOrder.DosageFormAmountLow.ConvertFractionToDouble())
            {
                sig.Append(dosageOrder.DosageFormAmountLow.ConvertFractionToDouble() > 0 ? " - " : " ");
                sig.Append(TrimDecimalString(dosageOrder.DosageFormAmountHigh));
            }
            // Full example: admin "Take", amount "1", unit "tablet", dosage 500 "mg", route
            // "oral", every 6 hours gives "Take 1 tablet (500mg) by oral route every 6 hours".
            if (!string.IsNullOrEmpty(dosageOrder.DosageFormAmountUnitLow))
            {
                sig.Append(" ");
                sig.Append(dosageOrder.DosageFormAmountUnitLow);
            }
            if (!string.IsNullOrEmpty(dosage))
            {
                sig.Append(" ");
                sig.Append(dosage);
            }
            // The route fragment ends in a space so the frequency text can follow directly.
            if (!string.IsNullOrEmpty(dosageOrder.Route))
            {
                sig.Append(" by ");
                sig.Append(dosageOrder.Route);
                sig.Append(" route ");
            }
            sig.Append(freqInt);
            sig.Append(duration);
            // Each additional text is separated by one space unless the builder already ends in
            // one.
            if (!string.IsNullOrEmpty(dosageOrder.AdditionalTextFdb))
            {
                if (!sig.ToString().EndsWith(" "))
                {
                    sig.Append(" ");
                }
                sig.Append(dosageOrder.AdditionalTextFdb);
            }
            if (!string.IsNullOrEmpty(dosageOrder.AdditionalTextCustom))
            {
                if (!sig.ToString().EndsWith(" "))
                {
                    sig.Append(" ");
                }
                sig.Append(dosageOrder.AdditionalTextCustom);
            }
            // TrimEnd with an empty character array removes trailing white space, such as the
            // space left by the frequency or duration fragments.
            return sig.ToString().TrimEnd(new char[] { });
        }

        private string GetRouteDescription(DosageOrder dosageOrder)
        {
	        string descText = String.Empty;

	        // Only codes 2 and 3 map to text, the main or secondary admin direction. Any other
	        // code puts the literal "Unknown" at the start of the sig.
	        switch (dosageOrder.RouteDescriptionCode)
            {
	        case 2:
		        descText = dosageOrder.AdminDirection;
		        break;
	        case 3:
		        descText = dosageOrder.AdminDirectionSecondary;
		        break;
	        default:
		        descText = "Unknown";
		        break;
            }

	        return descText;
        }

        private string GetDosage(DosageOrder dosageOrder)
        {
	        StringBuilder dosageText = new StringBuilder();

	        // Needs a positive low dose and a unit. Example: 500 "mg" gives "(500mg)", and with
	        // DosageHigh 1000 "mg" it gives "(500mg to 1000 mg)", with a space before the high
	        // unit.
	        if (dosageOrder.DosageLow > 0 && !string.IsNullOrEmpty(dosageOrder.DosageUnitLow))
	        {
		        dosageText.Append("(");
		        dosageText.Append(dosageOrder.DosageLow.ToString());
		        dosageText.Append(dosageOrder.DosageUnitLow);
		        if (dosageOrder.DosageHigh > 0)
		        {
			       dosageText.Append(" to ");
                   dosageText.Append(dosageOrder.DosageHigh.ToString());
			       dosageText.Append(" ");
			       dosageText.Append(dosageOrder.DosageUnitHigh);
		        }
		        dosageText.Append(")");
	        }

	        return dosageText.ToString();
        }

        private string GetFrequencyInterval(DosageOrder dosageOrder)
        {
	        StringBuilder freqInterval = new StringBuilder();
            // The larger of each high/low pair decides the wording. When interval and frequency
            // are equal, both 1 for example, the frequency wording is used.
            double freq = dosageOrder.FrequencyHigh > dosageOrder.FrequencyLow ? dosageOrder.FrequencyHigh : dosageOrder.FrequencyLow;
            double interval = dosageOrder.IntervalHigh > dosageOrder.IntervalLow ? dosageOrder.IntervalHigh : dosageOrder.IntervalLow;
            // Interval wording, using IntervalUnitLow with a plain "s" added for plurals. Example:
            // low 4, high 6, unit "hour" gives "every 4 - 6 hours ". Low 1 gives "every hour ",
            // and low 8 gives "every 8 hours ".
            if (interval > freq)
            {
                if (dosageOrder.IntervalHigh > dosageOrder.IntervalLow)
                {
                    freqInterval.AppendFormat("every {0} - {1} ", dosageOrder.IntervalLow, dosageOrder.IntervalHigh);
                }
                else if (dosageOrder.IntervalLow == 1)
                {
                    freqInterval.Append("every ");
                }
                else
                {
                    freqInterval.AppendFormat("every {0} ", dosageOrder.IntervalLow);
                }

                if (dosageOrder.IntervalLow == 1)
                {
                    freqInterval.AppendFormat("{0} ", dosageOrder.IntervalUnitLow);
                }
                else
                {
                    freqInterval.AppendFormat("{0}s ", dosageOrder.IntervalUnitLow);
                }
	        }
	        else
	        {
		        // Frequency wording. Example: low 3, unit "day" gives "3 times every day ", low 1
		        // gives "every day ", and low 1, high 2 gives "1 - 2 times every day ".
		        if (dosageOrder.FrequencyHigh > dosageOrder.FrequencyLow)
		        {
                    freqInterval.AppendFormat("{0} - {1} times every ", dosageOrder.FrequencyLow, dosageOrder.FrequencyHigh);
		        }
                else if (dosageOrder.FrequencyLow == 1)
                {
                    freqInterval.Append("every ");
                }
		        else
                {
                    freqInterval.AppendFormat("{0} times every ", dosageOrder.FrequencyLow);
                }
                freqInterval.AppendFormat("{0} ", dosageOrder.IntervalUnitLow);
	        }

	        return freqInterval.ToString();
        }

        private string GetDuration(DosageOrder dosageOrder)
        {
	        StringBuilder durationText = new StringBuilder();

	        // Nothing is produced unless DurationLow is positive; then the text starts "for N ". A
	        // positive DurationHigh adds " to M ".
	        if (dosageOrder.DurationLow > 0)
	        {
		        durationText.Append("for ");
                durationText.Append(dosageOrder.DurationLow.ToString());
		        durationText.Append(" ");
		        if (dosageOrder.DurationHigh > 0)
		        {
			        durationText.Append(" to ");
			        durationText.Append(dosageOrder.DurationHigh.ToString());
			        durationText.Append(" ");
		        }
		        // Units stored without a trailing "s" get one only for counts above 1: 10 "day"
		        // gives "for 10 days ". Units stored with "s" are singularised for counts of 1 or
		        // less: 1 "days" gives "for 1 day".
		        if (dosageOrder.DurationUnitLow.EndsWith("s") == false)
		        {
			        durationText.Append(dosageOrder.DurationUnitLow);
			        if (dosageOrder.DurationLow > 1)
			        {
				        durationText.Append("s ");
			        }
		        }
		        else if (dosageOrder.DurationLow <= 1)
		        {
			        durationText.Append(dosageOrder.DurationUnitLow.Substring(0, dosageOrder.DurationUnitLow.Length - 1));
		        }
		        else
		        {
			        durationText.Append(dosageOrder.DurationUnitLow);
			        durationText.Append(" ");
		        }
	        }
	        return durationText.ToString();
        }

        /// <summary>
        /// Trim the trailing zeroes on a decimal string value.
        /// </summary>
        /// <param name="decimalString">The decimal to trim.</param>
        private string TrimDecimalString(string decimalString)
        {
            // Re-formats numeric text through double in the current culture, so "1.50" becomes
            // "1.5". Text that does not parse, such as a fraction, is returned unchanged.
            string returnValue = decimalString;

            double amount = 0;
            if (Double.TryParse(decimalString, out amount))
            {
                returnValue = amount.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Calculate observed pediatric dosing.
        /// </summary>
        /// <param name="weight">The weight of the patient.</param>
        /// <param name="pdi">The pediatric dosing information.</param>
        private string CalculatePediatricDosing(double weight, PediatricDosingInformation pdi)
        {
            // Taken from legacy VB code...
            // If weight is zero (i.e. patient weight has not been entered yet),
            // text should display Lower Limit - Upper Limit in drug form.
            // If weight has been entered, text should display as follows:
            //      Drug Form Scenario:
            //         If LOWER LIMIT calc QUANTITY in drug form < NOTE QUANTITY in drug form,
            //           then text = lower limit calc in drug form; else text = NOTE QUANTITY in drug form.
            //         In other words, we're calculating a range between upper and lower limits based on patient's weight
            //         If range quantity > NOTE QUANTITY, display NOTE QUANTITY as the max dose.  Recall that NOTE QUANTITY is the
            //         max dose allowed for this medication.
            //         If NOTE QUANTITY is excluded from database then set it equal to a high value (e.g. 999999)
            //         DEFAULT FORM:  DEFAULT UNITS/kg/day
            //      DrugDose Scenario:
            //         Simply calculates pediatric dosage based on weight as above EXCEPT lists in units/kg/day.
            //         If weight is not >0.1 or < 999 kg, then no quantity range is displayed.
            string dosing = String.Empty;
            // Null units are normalised first, so the string searches below cannot fail on them.
            string doseUnits = (pdi.DoseUnits == null ? String.Empty : pdi.DoseUnits);

            if (pdi.MinQuantity == NO_DATA && pdi.MaxQuantity == NO_DATA) // Don't display anything if the quantities are NO DATA/NULL
            {
                return Resources.DOSAGE_NOT_AVAILABLE;
            }

            // The trailing per-day part is cut off the display units: "MG/KG/DAY" becomes "MG/KG".
            // The search is case-sensitive and must find "/DAY" after position 0.
            if (doseUnits.IndexOf("/DAY") > 0)
            {
                doseUnits = doseUnits.Substring(0, doseUnits.LastIndexOf("/"));
            }

            // No weight yet: show the stored range in the trimmed dose units without scaling.
            if (weight == 0)
            {
                return BuildDosageInfo(pdi.MinQuantity.ToString(), pdi.MaxQuantity.ToString(), doseUnits);
            }

            // Weights outside 0.1 to 999 kg give the literal "N/A" instead of a range.
            if (weight < 0.1 || weight > 999)
            {
                return "N/A";
            }

            // Units not per kilogram are shown unscaled. Empty dose units fall back to the unit
            // range in DrugForm; otherwise the quantity range is used. Both ranges show as empty
            // text when both ends are 0 after the marker reset.
            if (doseUnits.IndexOf("/KG") == -1)
            {
                if (doseUnits.Length == 0)
                {
                    if (pdi.MinUnits == NO_DATA)
                    {
                        // These resets write into the passed pdi object, so the caller's row is
                        // changed as well.
                        pdi.MinUnits = 0; // Set NO DATA to 0 to avoid calculation errors
                    }
                    if (pdi.MaxUnits == NO_DATA)
                    {
                        pdi.MaxUnits = 0; // Set NO DATA to 0 to avoid calculation errors
                    }
                    if (pdi.MinUnits == 0 && pdi.MaxUnits == 0)
                    {
                        dosing = String.Empty;
                    }
                    else
                    {
                        dosing = BuildDosageInfo(pdi.MinUnits.ToString(), pdi.MaxUnits.ToString(), pdi.DrugForm);
                    }
                }
                else
                {
                    if (pdi.MinQuantity == NO_DATA)
                    {
                        pdi.MinQuantity = 0; // Set NO DATA to 0 to avoid calculation errors
                    }
                    if (pdi.MaxQuantity == NO_DATA)
                    {
                        pdi.MaxQuantity = 0; // Set NO DATA to 0 to avoid calculation errors
                    }
                    if (pdi.MinQuantity == 0 && pdi.MaxQuantity == 0)
                    {
                        dosing = String.Empty;
                    }
                    else
                    {
                        dosing = BuildDosageInfo(pdi.MinQuantity.ToString(), pdi.MaxQuantity.ToString(), doseUnits);
                    }
                }
            }
            else
            {
                // Per-kilogram case: scale both ends by weight. Example: 20 kg with 10 to 15 MG/KG
                // gives 200 to 300, and an NteQuantity of 250 caps the high end, so the range
                // shown is 200 to 250.
                double lowDose = weight * pdi.MinQuantity;
                double highDose = weight * pdi.MaxQuantity;
                double noteDose = pdi.NteQuantity;
                string noteUnits = pdi.NteDoseUnits;

                // With no NTE units, per-day dose units are rebuilt from the unit before the first
                // "/" plus the original tail. Example: DoseUnits "MG/KG/DAY", trimmed to "MG/KG",
                // gives ip1 2, ip2 5, and so "MG/DAY". Other units use the trimmed dose units.
                if (String.IsNullOrEmpty(noteUnits))
                {
                    if (pdi.DoseUnits.ToUpper().Contains("/DAY"))
                    {
                        int ip1 = doseUnits.IndexOf("/");
                        int ip2 = 0;
                        if (ip1 > 0)
                        {
                            ip2 = pdi.DoseUnits.LastIndexOf("/");
                        }
                        if (ip1 > 0 && ip2 > ip1)
                        {
                            noteUnits = doseUnits.Substring(0, ip1) + pdi.DoseUnits.Substring(ip2);
                        }
                    }
                    else
                    {
                        noteUnits = doseUnits;
                    }
                }

                // If the quantity fields give 0 at both ends, the unit fields and their NTE values
                // are used instead.
                if (0 == lowDose && 0 == highDose)
                {
                    lowDose = weight * pdi.MinUnits;
                    highDose = weight * pdi.MaxUnits;
                    noteUnits = pdi.NteUnitsForm;
                    noteDose = pdi.NteUnits;
                }

                // A positive note dose caps the high end; 0 or less applies no cap.
                if (noteDose > 0)
                {
                    highDose = noteDose < highDose ? noteDose : highDose;
                }

                // The low end is clamped so it never exceeds the high end after capping.
                lowDose = lowDose < highDose ? lowDose : highDose;
                dosing = BuildDosageInfo(lowDose.ToString(), highDose.ToString(), noteUnits);
            }

            return dosing;
        }

        /// <summary>
        /// Build the dosage information text.
        /// </summary>
        /// <param name="minDose">The minimum dosage.</param>
        /// <param name="maxDose">The maximum dosage.</param>
        /// <param name="units">The dose units.</param>
        private string BuildDosageInfo(string minDose, string maxDose, string units)
        {
            // Units containing "/DAY" in any case select DOSAGE_INFO, others DOSAGE_INFO_DAILY.
            // Both receive min, units, max, units in that order.
            string updatedUnits = (units == null ? String.Empty : units);
            if (updatedUnits.ToUpper().Contains("/DAY"))
            {
                return String.Format(Resources.DOSAGE_INFO, new object[] { minDose, updatedUnits, maxDose, updatedUnits });
            }

            return String.Format(Resources.DOSAGE_INFO_DAILY, new object[] { minDose, updatedUnits, maxDose, updatedUnits });
        }

        private double GetTimesPerDay(string intervalUnit, double interval, double frequency)
        {
            double timesPerDay = 0;

            // A missing unit counts as one dose per day, so the daily total equals the single
            // dose.
            if (String.IsNullOrEmpty(intervalUnit))
            {
                return 1;
            }

            // Units are matched exactly and case-sensitively, and unlisted units leave 0. With
            // frequency above 1, the number is a count per unit: 3 per "day" gives 3, 2 per "hour"
            // gives 48, and 2 per "week" gives about 0.29.
            if (frequency > 1)
            {
                switch (intervalUnit)
                {
                    case "minute":
                        timesPerDay = frequency * 1440;
                        break;
                    case "hour":
                        timesPerDay = frequency * 24;
                        break;
                    case "day":
                    case "morning":
                    case "bedtime":
                    case "evening":
                        timesPerDay = frequency;
                        break;
                    case "week":
                        timesPerDay = frequency / 7;
                        break;
                    case "month":
                        timesPerDay = frequency / 30;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Otherwise the interval divides the unit: every 8 "hour" gives 24 / 8 = 3, every
                // 2 "day" gives 0.5, and every 1 "week" gives 1/7.
                switch (intervalUnit)
                {
                    case "minute":
                        timesPerDay = 1440 / interval;
                        break;
                    case "hour":
                        timesPerDay = 24 / interval;
                        break;
                    case "day":
                    case "morning":
                    case "bedtime":
                    case "evening":
                        timesPerDay = 1 / interval;
                        break;
                    case "week":
                        timesPerDay = 1 / (interval * 7);
                        break;
                    case "month":
                        timesPerDay = 1 / (interval * 30);
                        break;
                    default:
                        break;
                }
            }

            return timesPerDay;
        }

        private Sig GetSigById(Guid providerId, DosingCriteria criteria)
        {
            using (var proxy = new DataAccessProxy())
            {
                // Passing providerId twice means only one custom-order query runs inside
                // GetFullSigList. The first entry whose key and custom id both match is returned,
                // or null.
                IEnumerable<Sig> medSigs = this.GetFullSigList(criteria.GcnSeqNo, providerId, providerId);
                return medSigs.Where(s => (s.SigKey == criteria.PoeostrId && s.CustomSigId == criteria.CustomSigId)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Build a CustomDosageOrder from DosageOrder.
        /// </summary>
        /// <param name="dosageOrder">The dosage order.</param>
        private static CustomDosageOrder GetCustomDosageOrderFromDosageOrder(DosageOrder dosageOrder)
        {
            // Converts a stored order into the editable form used by the custom sig and quantity
            // calculators.
            if (dosageOrder == null)
            {
                Logger.Error("dosage order not provided, unable to construct custom dosage order");
                return null;
            }

            CustomDosageOrder customDosageOrder = new CustomDosageOrder();
            customDosageOrder.GcnSeqNo = dosageOrder.GcnSeqNo.ToString();
            // Dosage takes the larger of high and low, while only the low unit is kept.
            customDosageOrder.Dosage = dosageOrder.DosageHigh > dosageOrder.DosageLow ? dosageOrder.DosageHigh : dosageOrder.DosageLow;
            customDosageOrder.DosageUnit = dosageOrder.DosageUnitLow;
            customDosageOrder.Admin = dosageOrder.AdminDirection;

            // Stored additional text is copied first so the custom text can be appended to it
            // below.
            if (dosageOrder.AdditionalTextFdb.Length > 0)
            {
                customDosageOrder.AdditionalText = dosageOrder.AdditionalTextFdb;
            }

            if (dosageOrder.AdditionalTextCustom.Length > 0)
            {
                // The custom text follows the standard text after a space.
                customDosageOrder.AdditionalText = String.Format("{0} {1}", customDosageOrder.AdditionalText, dosageOrder.AdditionalTextCustom);
            }

            customDosageOrder.Route = dosageOrder.Route;

            try
            {
                double quantityLow = Convert.ToDouble(dosageOrder.DosageFormAmountLow);
                double quantityHigh = Convert.ToDouble(dosageOrder.DosageFormAmountHigh);
                customDosageOrder.Quantity = quantityLow.ToString();
                if (quantityLow % (int)quantityLow == 0)
                {
                    customDosageOrder.Quantity = String.Format("{0}", (int)quantityLow);
                }
                if (quantityHigh > quantityLow)
                {
                    if (quantityHigh % (int)quantityHigh == 0)
                    {
                        customDosageOrder.Quantity = String.Format("{0}-{1}", customDosageOrder.Quantity, (int)quantityHigh);
                    }
                    else
                    {
                        customDosageOrder.Quantity = String.Format("{0}-{1}", customDosageOrder.Quantity, quantityHigh);
                    }
                }
                // DosagePerUnit is set only for a positive low amount, so CalculateDosage
                // multiplies by whatever the object otherwise holds.
                if (quantityLow > 0)
                {
                    customDosageOrder.DosagePerUnit = dosageOrder.DosageLow / quantityLow;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Error(String.Format("quantity conversion error while constructing custom dosage order for ({0})", dosageOrder.PoeOstrId));
            }

            // Without a form unit the quantity text is cleared, while both unit fields are still
            // set from the empty value.
            if (dosageOrder.DosageFormAmountUnitLow.Length == 0)
            {
                customDosageOrder.Quantity = String.Empty;
            }

            customDosageOrder.QuantityUnit = dosageOrder.DosageFormAmountUnitLow;
            customDosageOrder.OriginalQuantityUnit = dosageOrder.DosageFormAmountUnitLow;

            try
            {
                // Low is printed with double.ToString; a larger high is appended whole when it is
                // a whole number, for example "7-10", and with decimals otherwise.
                customDosageOrder.Duration = dosageOrder.DurationLow.ToString();
                if (dosageOrder.DurationHigh > dosageOrder.DurationLow)
                {
                    if (dosageOrder.DurationHigh % (int)dosageOrder.DurationHigh == 0)
                    {
                        customDosageOrder.Duration = String.Format("{0}-{1}", customDosageOrder.Duration, (int)dosageOrder.DurationHigh);
                    }
                    else
                    {
                        customDosageOrder.Duration = String.Format("{0}-{1}", customDosageOrder.Duration, dosageOrder.DurationHigh);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Error(String.Format("duration conversion error while constructing custom dosage order for ({0})", dosageOrder.PoeOstrId));
            }

            // Empty units default to Day and clear Duration. Units containing "minute" or "year"
            // fall to the final else, and the method returns null.
            string durationUnit = dosageOrder.DurationUnitHigh.Length > 0 ? dosageOrder.DurationUnitHigh.ToLower() : dosageOrder.DurationUnitLow.ToLower();
            if (durationUnit.Trim().Length == 0)
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Day;
                customDosageOrder.Duration = string.Empty;
            }
            else if (durationUnit.Contains("hour"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Hour;
            }
            else if (durationUnit.Contains("day"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Day;
            }
            else if (durationUnit.Contains("week"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Week;
            }
            else if (durationUnit.Contains("month"))
            {
                customDosageOrder.DurationUnit = CustomDosageOrderIntervalUnit.Month;
            }
            else
            {
                Logger.Error(String.Format("unsupported duration unit ({0}) encountered while constructing custom dosage order for ({1})", durationUnit, dosageOrder.PoeOstrId));
                return null;
            }

            // High wins whenever it is positive. Here an interval larger than the frequency means
            // "every N units". Example: frequency 2 with interval 4 hours is IntervalPeriod in
            // this method but FrequencyInterval in GetCustomDosageOrderForId, whose rule tests
            // frequency at most 1.
            double frequency = dosageOrder.FrequencyHigh > 0 ? dosageOrder.FrequencyHigh : dosageOrder.FrequencyLow;
            double interval = dosageOrder.IntervalHigh > 0 ? dosageOrder.IntervalHigh : dosageOrder.IntervalLow;
            if (frequency > 0 || interval > 0)
            {
                if (interval > frequency)
                {
                    customDosageOrder.IntervalType = Interval.IntervalPeriod;
                    StringBuilder intervalValue = new StringBuilder();
                    // Interval and frequency bounds are truncated to whole numbers: an IntervalLow
                    // of 1.5 is written as "1".
                    intervalValue.Append((int)dosageOrder.IntervalLow);
                    if (dosageOrder.IntervalHigh > dosageOrder.IntervalLow)
                    {
                        intervalValue.AppendFormat("-{0}", (int)dosageOrder.IntervalHigh);
                    }
                    customDosageOrder.Interval = intervalValue.ToString();
                }
                else
                {
                    customDosageOrder.IntervalType = Interval.FrequencyInterval;
                    StringBuilder frequencyValue = new StringBuilder();
                    frequencyValue.Append((int)dosageOrder.FrequencyLow);
                    if (dosageOrder.FrequencyHigh > dosageOrder.FrequencyLow)
                    {
                        frequencyValue.AppendFormat("-{0}", (int)dosageOrder.FrequencyHigh);
                    }
                    customDosageOrder.Interval = frequencyValue.ToString();
                }

                // Empty interval units default to Day and clear the interval text; unsupported
                // units return null exactly as for duration.
                string intervalUnit = dosageOrder.IntervalUnitHigh.Length > 0 ? dosageOrder.IntervalUnitHigh.ToLower() : dosageOrder.IntervalUnitLow.ToLower();
                if (intervalUnit.Trim().Length == 0)
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Day;
                    customDosageOrder.Interval = String.Empty;
                }
                else if (intervalUnit.Contains("hour"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Hour;
                }
                else if (intervalUnit.Contains("day"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Day;
                }
                else if (intervalUnit.Contains("week"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Week;
                }
                else if (intervalUnit.Contains("month"))
                {
                    customDosageOrder.IntervalUnit = CustomDosageOrderIntervalUnit.Month;
                }
                else
                {
                    Logger.Error(String.Format("unsupported interval unit ({0}) encountered while constructing custom dosage order for ({1})", intervalUnit, dosageOrder.PoeOstrId));
                    return null;
                }
            }

            return customDosageOrder;
        }

        /// <summary>
        /// Calculate dosage from custom dosage order.
        /// </summary>
        /// <param name="customDosageOrder">The custom dosage order.</param>
        private static CustomDosageOrder CalculateDosage(CustomDosageOrder customDosageOrder)
        {
            // A changed quantity unit, compared against a non-empty original, makes the per-unit
            // dose meaningless, so Dosage is zeroed. The sig text then omits the dosage part,
            // because it requires a positive Dosage.
            if (customDosageOrder.OriginalQuantityUnit != String.Empty && customDosageOrder.QuantityUnit != customDosageOrder.OriginalQuantityUnit)
            {
                customDosageOrder.Dosage = 0;
            }
            else
            {
                double quantityLow = 0.0;
                double quantityHigh = 0.0;
                try
                {
                    DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Quantity, ref quantityLow, ref quantityHigh);
                    // Dosage is the low quantity times the dose per unit: quantity "2" with 250
                    // per unit gives 500. A parse failure sets it to 0 instead of throwing.
                    customDosageOrder.Dosage = quantityLow * customDosageOrder.DosagePerUnit;
                }
                catch
                {
                    customDosageOrder.Dosage = 0;
                }
            }

            return customDosageOrder;
        }

        /// <summary>
        /// Validate a custom dosage order.
        /// </summary>
        /// <param name="customDosageOrder">The custom dosage order.</param>
        private static SigFromCustomDosageOrderResult ValidateCustomDosageOrder(CustomDosageOrder customDosageOrder)
        {
            // The error list is the same object stored in the result, so messages added below show
            // up in sigResult.Errors.
            List<string> validationMessages = new List<string>();
            SigFromCustomDosageOrderResult sigResult = new SigFromCustomDosageOrderResult() { Succeeded = true, Errors = validationMessages, Sig = string.Empty };
            int low = 0, high = 0;

            try
            {
                // Each field is checked only when non-blank, so empty quantity, interval or
                // duration text passes. Only a throw from ParseHighLowValues counts as invalid,
                // and its parsed values are discarded.
                if (customDosageOrder.Quantity.Trim().Length > 0)
                {
                    // Will error if invalid high/low values as passed in.
                    double quantityLow = 0.0, quantityHigh = 0.0;
                    DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Quantity, ref quantityLow, ref quantityHigh);
                }
            }
            catch (Exception)
            {
                validationMessages.Add(String.Format(Resources.SIG_ERROR, customDosageOrder.Quantity.Trim(), "Quantity"));
            }

            try
            {
                // The interval is parsed with int outputs, while quantity and duration use double
                // outputs.
                if (customDosageOrder.Interval.Trim().Length > 0)
                {
                    // Will error if invalid high/low values as passed in.
                    DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Interval, ref low, ref high);
                }
            }
            catch (Exception)
            {
                validationMessages.Add(String.Format(Resources.SIG_ERROR, customDosageOrder.Interval.Trim(), "Interval"));
            }

            try
            {
                if (customDosageOrder.Duration.Trim().Length > 0)
                {
                    // Will error if invalid high/low values as passed in.
                    double durationLow = 0.0, durationHigh = 0.0;
                    DataAccess.MedicationMaster.MedicationMasterDataAccess.ParseHighLowValues(customDosageOrder.Duration, ref durationLow, ref durationHigh);
                }
            }
            catch (Exception)
            {
                validationMessages.Add(String.Format(Resources.SIG_ERROR, customDosageOrder.Duration.Trim(), "Duration"));
            }
            
            // Any message turns Succeeded off; all three fields are checked before this, so the
            // caller gets every error at once.
            if (validationMessages.Count() > 0)
            {
                sigResult.Succeeded = false;
            }

            return sigResult;
        }

        /// <summary>
        /// Get a sig from the custom dosage order.
        /// </summary>
        /// <param name="customDosageOrder">The custom dosage order.</param>
        private static string GetSigTextFromCustomDosageOrder(CustomDosageOrder customDosageOrder)
        {
            // SIG CONSTRUCTION
            StringBuilder sig = new StringBuilder();
            // Nothing here trims the start of the text, so when Admin is empty the sig begins with
            // a space.
            if (customDosageOrder.Admin.Length > 0)
            {
                sig.Append(customDosageOrder.Admin);
            }

            if (customDosageOrder.Quantity.Trim().Length > 0)
            {
                // Example: admin "Take", quantity "1", unit "Tablet", dosage 500 "mg", route
                // "Oral", interval "8" every Hour, duration "10" Day gives "Take 1 tablet(s)
                // (500MG) by oral route every 8 hour(s) for 10 day(s)".
                sig.Append(String.Format(" {0} {1}(s)", customDosageOrder.Quantity.Trim(), customDosageOrder.QuantityUnit.ToLower()));
            }

            if (customDosageOrder.Dosage > 0 && customDosageOrder.DosageUnit.Trim().Length > 0)
            {
                string dosage = customDosageOrder.Dosage.ToString();
                // Whole doses drop their decimals, so 500.0 gives "500". For doses between 0 and
                // 1, (int) is 0 and x % 0 is NaN, so 0.5 stays "0.5".
                if (customDosageOrder.Dosage % (int)customDosageOrder.Dosage == 0)
                {
                    dosage = ((int)customDosageOrder.Dosage).ToString();
                }
                sig.Append(String.Format(" ({0}{1})", dosage, customDosageOrder.DosageUnit.Trim().ToUpper()));
            }

            if (customDosageOrder.Route.Length > 0)
            {
                sig.Append(String.Format(" by {0} route", customDosageOrder.Route.ToLower()));
            }

            // The frequency type gives "3 times per day". The period type uses the singular only
            // for the one-character value "1": "every 1 hour". "8" gives "every 8 hour(s)", and
            // longer text such as "12" or "4-6" always takes "(s)".
            if (customDosageOrder.Interval.Trim() != String.Empty)
            {
                if (customDosageOrder.IntervalType == Interval.FrequencyInterval)
                {
                    sig.Append(String.Format(" {0} times per {1}", customDosageOrder.Interval.Trim(), customDosageOrder.IntervalUnit.ToString().ToLower()));
                }

                if (customDosageOrder.IntervalType == Interval.IntervalPeriod)
                {
                    if (customDosageOrder.Interval.Trim().Length == 1)
                    {
                        int interval = Convert.ToInt32(customDosageOrder.Interval.Trim());
                        if (interval == 1)
                        {
                            sig.Append(String.Format(" every {0} {1}", customDosageOrder.Interval.Trim(), customDosageOrder.IntervalUnit.ToString().ToLower()));
                        }
                        else
                        {
                            string intervalUnit = String.Format("{0}(s)", customDosageOrder.IntervalUnit.ToString().ToLower());
                            sig.Append(String.Format(" every {0} {1}", customDosageOrder.Interval.Trim(), intervalUnit));
                        }
                    }
                    else
                    {
                        string intervalUnit = String.Format("{0}(s)", customDosageOrder.IntervalUnit.ToString().ToLower());
                        sig.Append(String.Format(" every {0} {1}", customDosageOrder.Interval.Trim(), intervalUnit));
                    }
                }
            }

            // Duration always uses the "(s)" plural form, whatever the number, for example "for 1
            // day(s)".
            if (customDosageOrder.Duration.Trim().Length > 0)
            {
                string durationUnit = String.Format("{0}(s)", customDosageOrder.DurationUnit.ToString().ToLower());
                sig.Append(String.Format(" for {0} {1}", customDosageOrder.Duration, durationUnit));
            }

            // Additional text is trimmed and added last, after a single space.
            if (customDosageOrder.AdditionalText.Trim().Length > 0)
            {
                sig.Append(String.Format(" {0}", customDosageOrder.AdditionalText.Trim()));
            }

            return sig.ToString();
        }
    }
}
