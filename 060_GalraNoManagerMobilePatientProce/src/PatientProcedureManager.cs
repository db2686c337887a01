/*
 * Exposes the patient procedures of the chart cached in the session to a mobile client, so it can
 * list, add, update and delete them. Get and the three writes check the user's permission at a
 * fixed position, and the writes also check the cached chart's practice and encounter lock. Each
 * write runs the procedure-charge engine inside a smart transaction, rereads the saved records
 * through FillConfirmation in that same transaction, and then commits or rolls back. It then
 * reloads the procedures section of the cached chart and writes an audit entry. FillConfirmation
 * leaves confirmation messages in MobileContext, and the next GetSettings call returns them once
 * and then clears them.
 */
namespace GalraNo.Manager.Mobile.PatientProcedure
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;

    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.EHR;
    using GalraNo.Contract.Mobile;
    using GalraNo.Contract.Mobile.ClinicalChart;
    using GalraNo.DataAccess.ClinicalChart;
    using GalraNo.Engine.PatientHistory;
    using GalraNo.Engine.ProcedureCharge;
    using GalraNo.Engine.ServiceItem;
    using GalraNo.iFX.Cache;
    using GalraNo.iFX.Client.Audit;
    using GalraNo.iFX.Contract;
    using GalraNo.iFX.Contract.Audit;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Data;
    using GalraNo.iFX.Formatter;
    using GalraNo.iFX.PermissionSets;
    using GalraNo.iFX.Server.Core;

    #endregion

    /// <summary>
    ///     The patient procedure manager.
    /// </summary>
    [IntranetServiceBehavior]
    public class PatientProcedureManager : ServiceBase, IPatientProcedureManager
    {
        #region Static Fields

        /// <summary>
        /// The patient procedures permission perm pos.
        /// </summary>
        internal static int PatientProceduresPermissionPermPos = 26;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Release Service Resources
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // A second Dispose call returns here, so base.Dispose runs only once.
            if (Disposed)
            {
                return;
            }

            base.Dispose();
        }

        /// <summary>
        /// The get settings.
        /// </summary>
        /// <returns>
        /// The GalraNo.Contract.Mobile.ClinicalChart.PatientProcedureSettings.
        /// </returns>
        public PatientProcedureSettings GetSettings()
        {
            // Location and provider names come from the MobileContext held in the session, so that
            // context must already hold a location and a provider.
            var patientProcedureSettings = new PatientProcedureSettings
                {
                    UseDentalProc = false, 
                    CurrentLocationName =
                        Session.GetContext<MobileContext>().Location.LocationName, 
                    CurrentProviderName =
                        Session.GetContext<MobileContext>().Provider.Description
                };
            // Each flag is checked at the same permission position and differs only in the
            // permission type, so the client can enable or disable its add, delete, view and
            // update actions.
            patientProcedureSettings.AddAllowed =
                Session.User.HasPermission(PermissionType.Add, PermissionTokenType.Default, PatientProceduresPermissionPermPos);
            patientProcedureSettings.DeleteAllowed =
                Session.User.HasPermission(PermissionType.Delete, PermissionTokenType.Default, PatientProceduresPermissionPermPos);
            patientProcedureSettings.ViewAllowed =
                Session.User.HasPermission(PermissionType.View, PermissionTokenType.Default, PatientProceduresPermissionPermPos);
            patientProcedureSettings.UpdateAllowed =
                Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Default, PatientProceduresPermissionPermPos);

            // Pending messages are returned only when the last write came from this manager and
            // left at least one message; otherwise ConfirmationMessages stays unset.
            if (Session.GetContext<MobileContext>().ConfirmationItemType == ConfirmationItemType.PatientProcedure
                && Session.GetContext<MobileContext>().ConfirmationMessages != null
                && Session.GetContext<MobileContext>().ConfirmationMessages.Any())
            {
                patientProcedureSettings.ConfirmationMessages = Session.GetContext<MobileContext>().ConfirmationMessages;
            }

            // The context is reset whether or not messages were returned, so each batch of
            // confirmations reaches the client at most once. A second GetSettings call after one
            // write returns no messages.
            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Unknown;
            Session.GetContext<MobileContext>().ConfirmationMessages = new List<ConfirmationMessage>();

            return patientProcedureSettings;
        }

        /// <summary>
        /// The get.
        /// </summary>
        /// <returns>
        /// The IEnumerable&lt;PatientProcedureMobile&gt;.
        /// </returns>
        public IEnumerable<PatientProcedureMobile> Get()
        {
            // Reads the chart already cached in the session; this method does not load it, so an
            // earlier step must have filled ClinicalContext.Chart.
            ClinicalChart clinicalChart = null;
            clinicalChart = Session.GetContext<ClinicalContext>().Chart;

            // The GroupJoin, DefaultIfEmpty and null filter together keep only procedures whose
            // EncounterId matches an encounter in the chart, and list them newest encounter first.
            // A procedure with no matching encounter is left out, and one whose id matches two
            // encounters appears twice.
            IEnumerable<PatientProcedureMobile> patientProcedures =
                clinicalChart.Procedures.GroupJoin(
                    clinicalChart.Encounters,
                    m => m.EncounterId,
                    e => e.EncounterId,
                    (m, temp) => new { m, temp }).SelectMany(
                        d => d.temp.DefaultIfEmpty(), 
                        (d, t) => new { d, t }).Where(d => d.t != null).OrderByDescending(
                            d => d.t.EncounterTimestamp).Select(
                                d =>
                                d.d.m.MapDown<PatientProcedure, PatientProcedureMobile>(
                                    m =>
                                        {
                                            // The query is lazy, so this mapping callback runs
                                            // only when ToArray is called at the end of the
                                            // method.
                                            if (m != null)
                                            {
                                                if (d.t != null)
                                                {
                                                    // A row is editable only when it belongs to the
                                                    // user's practice and its encounter is unlocked.
                                                    // These are the same conditions that Update and
                                                    // Delete enforce before changing anything.
                                                    m.IsReadOnly =
                                                        !(m.PracticeId == Session.User.PracticeId && !d.t.LockedIndicator);
                                                }

                                                // Names are looked up in the cached provider and
                                                // location lists. SingleOrDefault gives null when no
                                                // entry matches and throws when more than one entry
                                                // shares the id.
                                                m.ProviderName =
                                                    ListCache.Lists.Providers.Where(
                                                        pl => pl.ProviderId == d.d.m.ProviderId)
                                                        .Select(pl => pl.Description)
                                                        .SingleOrDefault();
                                                m.LocationName =
                                                    ListCache.Lists.Locations.Where(
                                                        ll => ll.LocationId == d.d.m.LocationId)
                                                        .Select(ll => ll.LocationName)
                                                        .SingleOrDefault();
                                            }

                                            return m;
                                        }));

            // The audit entry for viewing all procedures is written before the query runs, so it
            // is logged even if mapping later fails.
            string personName = Formatter.ToFullName(
                Session.GetContext<ClinicalContext>().Chart.Person.LastName,
                Session.GetContext<ClinicalContext>().Chart.Person.FirstName,
                Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);
            AuditLog.Context[Session.SessionId].ChartSummary.ProcedureViewAll(
                Session.GetContext<MobileContext>().PersonId, personName);

            // The whole result is built by ToArray and only then cut to the first 1000 rows. With
            // 1200 matching procedures, all 1200 are mapped and the 1000 most recent are returned.
            return patientProcedures.ToArray().Take(1000);
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="patientProcedure">
        /// The patient procedure.
        /// </param>
        /// <returns>
        /// The bool.
        /// </returns>
        public bool Add(PatientProcedureMobile patientProcedure)
        {
            // A null argument throws, but a missing permission only returns false, so callers must
            // check the result.
            if (patientProcedure == null)
            {
                throw new ArgumentException("PatientProcedureManager.Add: "
                                            + Resources.ExceptionPatientProcedureRequired);
            }

            if (!Session.User.HasPermission(
                PermissionType.Add, PermissionTokenType.Default, PatientProceduresPermissionPermPos))
            {
                return false;
            }

            // Ownership and placement fields are always taken from the session and the mobile
            // context, which overwrites whatever the client sent.
            patientProcedure.EnterpriseId = Session.User.EnterpriseId;
            patientProcedure.PracticeId = Session.User.PracticeId;
            patientProcedure.PersonId = Session.GetContext<MobileContext>().PersonId;
            patientProcedure.ProviderId = Session.GetContext<MobileContext>().ProviderId;
            patientProcedure.LocationId = Session.GetContext<MobileContext>().LocationId;
            patientProcedure.SourceProductId = Session.ProductId.ToString();

            PatientEncounter encounter = null;
            bool returnValue = true;
            // The encounter lookup, every charge add and the safety rereads all share this
            // transaction id, so a failure in any of them rolls back all of them.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (
                    var phServiceProxy =
                        new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
                {
                    // Gets today's unlocked encounter for the current person, provider and
                    // location, passing true as the fourth argument.
                    encounter =
                        phServiceProxy.Proxy.GetUnlockedEncounterForToday(
                            Session.GetContext<MobileContext>().PersonId,
                            Session.GetContext<MobileContext>().ProviderId,
                            Session.GetContext<MobileContext>().LocationId,
                            true,
                            smartTransactionId);
                }

                // Without an encounter the exception is caught below, the transaction is rolled
                // back and the exception is rethrown.
                if (encounter == null)
                {
                    throw new ApplicationException(
                        string.Format(
                            CultureInfo.CurrentUICulture, Resources.ExceptionEncounterNotAvailable));
                }

                // Service date and encounter timestamp are both set from the encounter time, and
                // the payer is the encounter's Cob1PayerId.
                patientProcedure.EncounterId = encounter.EncounterId;
                patientProcedure.EncTimestamp = encounter.EncounterTimestamp;
                patientProcedure.ServiceDate = encounter.EncounterTimestamp;
                patientProcedure.PayerId = encounter.Cob1PayerId;

                using (
                    var simServiceProxy =
                        new InProcService<ServiceItemEngine, IServiceItemEngine>())
                {
                    // The service-item engine returns one or more Sim entries for the requested
                    // item and encounter, and each one becomes a separate procedure row.
                    IEnumerable<Contract.ServiceItem.Sim> sims =
                        simServiceProxy.Proxy.GetSimInfo(
                            patientProcedure.MapUp<PatientProcedureMobile, PatientProcedure>(), encounter);
                    List<PatientProcedure> copies = new List<PatientProcedure>();

                    using (
                        var procedureChargeProxy =
                            new InProcService<
                                ProcedureChargeEngine, 
                                IProcedureChargeEngine>())
                    {
                        foreach (Contract.ServiceItem.Sim sim in sims)
                        {
                            // The same mobile object is reused for every sim and only UniqId is
                            // always renewed. Fields a sim does not set, such as PlaceOfService
                            // when the sim's value is empty, or ServiceItemId and Units for a sim
                            // that is not a group member, keep the value from the previous sim or
                            // from the client.
                            patientProcedure.UniqId = Guid.NewGuid();
                            if (sim.SimGroupMember)
                            {
                                patientProcedure.ServiceItemId = sim.ServiceItemId;
                                patientProcedure.Units = sim.DefQuantity;
                            }

                            if (!string.IsNullOrEmpty(sim.PlaceOfService))
                            {
                                patientProcedure.PlaceOfService = sim.PlaceOfService;
                            }

                            patientProcedure.ServiceItemDesc = sim.Description;
                            patientProcedure.Cpt4CodeId = sim.CPT4Code;
                            // The amount is the unit price times the current units; a price of 50
                            // with 3 units gives 150.
                            patientProcedure.Amount = sim.Price * patientProcedure.Units;
                            patientProcedure.ModifierId1 = sim.ModifierId1;
                            patientProcedure.ModifierId2 = sim.ModifierId2;

                            // Each sim's state is mapped up and collected here, and nothing is
                            // written until every sim has been processed.
                            copies.Add(patientProcedure.MapUp<PatientProcedureMobile, PatientProcedure>());
                        }

                        // Every collected row is added in the shared transaction before any of
                        // them is reread.
                        foreach (PatientProcedure copy in copies)
                        {
                            procedureChargeProxy.Proxy.Add(copy, smartTransactionId);
                        }

                        // The rows are reread in the same transaction and checked before the
                        // commit, so a failed check throws and undoes every add.
                        FillConfirmation(copies, ConfirmationAction.Add, smartTransactionId);
                    }
                }

                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                // Any failure, including a missing encounter or a failed safety check, rolls back
                // the whole transaction and is passed on to the caller.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            var dataAccess =
                new ClinicalChartDataAccess();
            // After the commit, the procedures section of the cached chart is reloaded so that
            // later Get, Update and Delete calls see the new rows.
            Session.GetContext<ClinicalContext>().Chart =
                dataAccess.GetClinicalChart(
                    Session.GetContext<ClinicalContext>().Chart, ChartSection.ProceduresClinical);

            string personName = Formatter.ToFullName(
                Session.GetContext<ClinicalContext>().Chart.Person.LastName,
                Session.GetContext<ClinicalContext>().Chart.Person.FirstName,
                Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);
            // When several sims were processed, patientProcedure now holds the last sim's values,
            // so the audit entry records that row's UniqId and description.
            IEnumerable<DataTrail> dataTrail = patientProcedure.ToDataTrail(OmitType.Encounter);
            AuditLog.Context[Session.SessionId].ChartSummary.ProcedureAdded(
                Session.GetContext<MobileContext>().PersonId,
                patientProcedure.UniqId,
                personName,
                patientProcedure.ServiceItemDesc,
                dataTrail);

            // Reaching this line always returns true, because every failure above throws.
            return returnValue;
        }

        /// <summary>
        /// The update.
        /// </summary>
        /// <param name="patientProcedure">
        /// The patient procedure.
        /// </param>
        /// <returns>
        /// The bool.
        /// </returns>
        public bool Update(PatientProcedureMobile patientProcedure)
        {
            if (patientProcedure == null)
            {
                throw new ArgumentException(
                    "PatientProcedureManager.Update: " + Resources.ExceptionPatientProcedureRequired);
            }

            if (!Session.User.HasPermission(
                PermissionType.Update, PermissionTokenType.Default, PatientProceduresPermissionPermPos))
            {
                return false;
            }

            var chart = Session.GetContext<ClinicalContext>().Chart;
            // Without a cached chart, its procedures or its encounters, the update is refused and
            // false is returned, with no exception.
            if (chart == null || chart.Procedures == null || chart.Encounters == null)
            {
                return false;
            }

            // The procedure is matched by UniqId in the cached chart, and it must belong to the
            // user's practice. SingleOrDefault throws if two cached rows share the id.
            var cachedProcedure =
                chart.Procedures.Where(pp => pp.UniqId == patientProcedure.UniqId).SingleOrDefault();
            if (cachedProcedure == null || cachedProcedure.PracticeId != Session.User.PracticeId)
            {
                return false;
            }

            var cachedEncounter =
                chart.Encounters.Where(e => e.EncounterId == cachedProcedure.EncounterId).SingleOrDefault();
            // A missing or locked encounter refuses the update; this is the same rule that marks a
            // row read-only in Get.
            if (cachedEncounter == null || cachedEncounter.LockedIndicator)
            {
                return false;
            }

            // Person, practice and encounter come from the cached record, so the client cannot
            // move the procedure to another patient, practice or encounter.
            patientProcedure.EnterpriseId = Session.User.EnterpriseId;
            patientProcedure.PracticeId = cachedProcedure.PracticeId;
            patientProcedure.PersonId = cachedProcedure.PersonId;
            patientProcedure.EncounterId = cachedProcedure.EncounterId;

            bool returnValue = true;
            // The mapped record is built before the transaction starts, and it is used for the
            // engine update, the safety reread and the audit comparison.
            var tempProcedure =
                patientProcedure.MapUp<PatientProcedureMobile, PatientProcedure>();
            var smartTransactionId =
                SmartTransactionManager.Begin();

            try
            {
                using (
                    var procedureChargeProxy =
                        new InProcService<ProcedureChargeEngine, IProcedureChargeEngine>())
                {
                    procedureChargeProxy.Proxy.Update(tempProcedure, smartTransactionId);
                    // The confirmation message has action Save. The reread inside FillConfirmation
                    // runs before the commit, so a failed check rolls the update back.
                    FillConfirmation(new List<PatientProcedure> { tempProcedure }, ConfirmationAction.Save, smartTransactionId);
                }

                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            // Both names are set to empty on the mapped record before it is compared with the
            // cached record, so they do not come from the client's values.
            tempProcedure.LocationName = string.Empty;
            tempProcedure.ProviderName = string.Empty;

            // The data trail compares the values cached before the update with the values just
            // saved. cachedProcedure is the object read before the chart reload below.
            var dataTrail =
                cachedProcedure.CompareTo(tempProcedure).ToDataTrail();

            var dataAccess =
                new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart =
                dataAccess.GetClinicalChart(
                    Session.GetContext<ClinicalContext>().Chart, ChartSection.ProceduresClinical);

            string personName = Formatter.ToFullName(
                Session.GetContext<ClinicalContext>().Chart.Person.LastName,
                Session.GetContext<ClinicalContext>().Chart.Person.FirstName,
                Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);
            AuditLog.Context[Session.SessionId].ChartSummary.ProcedureModified(
                patientProcedure.PersonId,
                patientProcedure.UniqId,
                personName,
                patientProcedure.ServiceItemDesc,
                dataTrail.ToArray());

            return returnValue;
        }

        /// <summary>
        /// The delete.
        /// </summary>
        /// <param name="patientProcedureId">
        /// The patient procedure id.
        /// </param>
        /// <returns>
        /// The bool.
        /// </returns>
        public bool Delete(Guid patientProcedureId)
        {
            // Only an empty id throws; a missing permission returns false.
            if (patientProcedureId == Guid.Empty)
            {
                throw new ArgumentException(
                    "PatientProcedureManager.Delete: " + Resources.ExceptionPatientProcedureIdRequired);
            }

            if (!Session.User.HasPermission(
                PermissionType.Delete, PermissionTokenType.Default, PatientProceduresPermissionPermPos))
            {
                return false;
            }

            // The person name and the cached record are read before the chart is reloaded further
            // down, and the name stays empty if the chart has no person.
            var personName = string.Empty;
            PatientProcedure cachedProcedure = null;
            var context = Session.GetContext<ClinicalContext>().Chart;
            if (context != null)
            {
                if (context.Person != null)
                {
                    personName = Formatter.ToFullName(
                        context.Person.LastName, context.Person.FirstName, context.Person.MiddleName);
                }

                if (context.Procedures != null)
                {
                    cachedProcedure =
                        context.Procedures.Where(pp => pp.UniqId == patientProcedureId).SingleOrDefault();
                }
            }

            // If the id is not in the cached chart, nothing is deleted and no audit entry is
            // written, yet the method still returns true.
            if (cachedProcedure != null)
            {
                if (cachedProcedure.PracticeId != Session.User.PracticeId)
                {
                    return false;
                }

                // The encounter must exist in the cached chart and be unlocked, the same rule used
                // by Get and Update.
                var cachedEncounter = context.Encounters == null
                    ? null
                    : context.Encounters.Where(e => e.EncounterId == cachedProcedure.EncounterId).SingleOrDefault();
                if (cachedEncounter == null || cachedEncounter.LockedIndicator)
                {
                    return false;
                }

                using (
                    var procedureChargeProxy =
                        new InProcService<ProcedureChargeEngine, IProcedureChargeEngine>())
                {
                    // The transaction is opened inside the proxy's using block, so the proxy is
                    // still alive for the commit or the rollback.
                    var smartTransactionId =
                        SmartTransactionManager.Begin();

                    try
                    {
                        procedureChargeProxy.Proxy.Delete(
                            Session.GetContext<MobileContext>().PersonId,
                            patientProcedureId,
                            smartTransactionId);
                        // For a delete, FillConfirmation rereads the row in this transaction and
                        // throws unless its DeleteIndicator is set. Either way the deletion is
                        // checked before the commit.
                        FillConfirmation(new List<PatientProcedure> { cachedProcedure }, ConfirmationAction.Delete, smartTransactionId);

                        SmartTransactionManager.Commit(smartTransactionId);
                    } 
                    catch (Exception)
                    {
                        SmartTransactionManager.Rollback(smartTransactionId);
                        throw;
                    }
                }

                var dataAccess =
                    new ClinicalChartDataAccess();
                Session.GetContext<ClinicalContext>().Chart =
                    dataAccess.GetClinicalChart(
                        Session.GetContext<ClinicalContext>().Chart, ChartSection.ProceduresClinical);

                // The audit entry uses the cached record read before the delete, because the
                // deleted row's fields come from that copy.
                var dataTrail = cachedProcedure.ToDataTrail(OmitType.Encounter);
                AuditLog.Context[Session.SessionId].ChartSummary.ProcedureRemoved(
                    cachedProcedure.PersonId,
                    cachedProcedure.UniqId,
                    personName,
                    cachedProcedure.ServiceItemDesc,
                    dataTrail);
            }

            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The perform patient safety comparison.
        /// </summary>
        /// <param name="cachedProcedure">
        /// The cached procedure.
        /// </param>
        /// <param name="smartTransactionId">
        /// The smart transaction id.
        /// </param>
        private void PerformPatientSafetyComparison(PatientProcedure cachedProcedure,  Guid smartTransactionId)
        {
            // Rereads the saved procedure by its UniqId using the caller's transaction id, then
            // passes the submitted record and the reread record to PatientSafetyCheck.Check.
            PatientProcedure inMemRecord = null;

            using (
                var dataAccessProxy =
                    new InProcService<PatientProcedureDataAccess, IPatientProcedureGet>())
            {
                inMemRecord =
                    dataAccessProxy.Proxy.GetByUniqueId(
                       cachedProcedure.UniqId, smartTransactionId);
            }

            PatientSafetyCheck.Check(cachedProcedure, inMemRecord);

        }

        /// <summary>
        /// The perform patient safety comparison for delete.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        /// <param name="smartTransactionId">
        /// The smart transaction id.
        /// </param>
        private void PerformPatientSafetyComparisonForDelete(Guid identifier, Guid smartTransactionId)
        {
            // Rereads the procedure in the caller's transaction after the engine delete. The
            // delete counts as done only if the reread row has DeleteIndicator set.
            PatientProcedure inMemRecord =null;

            using (
                var dataAccessProxy =
                    new InProcService<PatientProcedureDataAccess, IPatientProcedureGet>())
            {
                inMemRecord =
                    dataAccessProxy.Proxy.GetByUniqueId(
                       identifier, smartTransactionId);
            }

           // A row without the delete flag raises PatientSafetyException, which the caller's catch
           // block turns into a rollback.
           if(!inMemRecord.DeleteIndicator)
           {
               throw new PatientSafetyException("Delete operation failed for patient procedure id '" + identifier.ToString()+ "'");
           }

        }

        /// <summary>
        /// The fill confirmation.
        /// </summary>
        /// <param name="procedures">
        /// The procedures.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="smartTransactionId">
        /// The smart transaction id.
        /// </param>
        private void FillConfirmation(List<PatientProcedure> procedures, ConfirmationAction type, Guid smartTransactionId)
        {
            // Builds one message per procedure and runs a safety check on each one. The first
            // failed check throws before the context is changed.
            List<ConfirmationMessage> messages = new List<ConfirmationMessage>();
            foreach (var patientProcedure in procedures)
            {
                var message = new ConfirmationMessage
                    {
                        ConfirmationAction = type,
                        ItemDescription = patientProcedure.ServiceItemDesc,
                        ItemId = patientProcedure.UniqId,
                        ItemSelectable = true
                    };
                // Delete messages are marked not selectable and use the delete-flag check, while
                // Add and Save use the full record comparison.
                if (type==ConfirmationAction.Delete)
                {
                    PerformPatientSafetyComparisonForDelete(patientProcedure.UniqId, smartTransactionId);
                    message.ItemSelectable = false;
                }
                else
                {
                    PerformPatientSafetyComparison(patientProcedure, smartTransactionId); 

                }
                messages.Add(message);
            }

            // Replaces any earlier pending messages and tags them as procedure confirmations,
            // which is the tag GetSettings looks for before returning them.
            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.PatientProcedure;
            Session.GetContext<MobileContext>().ConfirmationMessages = messages;
        }

        #endregion
    }
}
