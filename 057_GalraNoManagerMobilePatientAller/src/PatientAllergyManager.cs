/*
 * Handles the allergy list of the patient held in the session for mobile clients, working against
 * the cached chart in ClinicalContext and the person, provider and location in MobileContext. Add,
 * Update and Delete each write through PatientAllergyDataAccess inside a SmartTransactionManager
 * transaction. Before committing, each reads the row back to check the result, and any exception
 * rolls the transaction back. After a write, the BasicAllergies section of the chart is reloaded,
 * audit entries are written, and a confirmation message list is stored in MobileContext.
 * GetSettings hands that list out once and then clears it. Add also runs an allergy-to-drug DUR
 * check after its commit, and the CreateDUR methods record audits for the problems found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.EHR;
using GalraNo.Contract.Mobile;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Factory.ClinicalChart;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.Engine.DrugUtilizationReview;
using GalraNo.Engine.PatientHistory;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Client.Audit;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Formatter;
using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.Server.Core;
using GalraNo.SigEvents;

namespace GalraNo.Manager.Mobile.PatientAllergy
{
    /// <summary>
    /// Manages patient allergies for mobile clients.
    /// </summary>
    [IntranetServiceBehavior]
    public class PatientAllergyManager : ServiceBase, IPatientAllergyManager
    {
        /// <summary>
        /// Modality position passed to every HasPermission check in this class, so view, add,
        /// update and delete permissions all hang off this one value.
        /// </summary>
        internal static int AllergiesPermissionPermPos = 23;

        /// <summary>
        /// Call Dispose explicitly without TransactionScopeRequired
        /// </summary>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // Skips base disposal when the instance is already marked disposed, so repeated
            // Dispose calls do not dispose twice.
            if (!Disposed) { base.Dispose(); }
        }
       
        /// <summary>
        /// Gets the patient allergy settings.
        /// </summary>
        public Contract.Mobile.ClinicalChart.PatientAllergySettings GetSettings()
        {
            // The resolved-allergy preference is stored as an int that defaults to 0, and any
            // non-zero value means resolved allergies are included. The two deletion-reason flags
            // default to false when the universal preference is unset.
            var settings = new Contract.Mobile.ClinicalChart.PatientAllergySettings
            {
                IncludeResolvedAllergies = PreferenceHelper.GetUserPreference<int>(0, "INCLUDE_RESOLVED_AllERGIES", Session.User.EnterpriseId, Session.User.PracticeId, Session.User.UserId) != 0,
                PromptForAllergyDeletionReason = PreferenceHelper.GetUniversalPreference(false, UniversalPreferenceKey.PromptForAllergyDeletionReason),
                RequireAllergyDeletionReason = PreferenceHelper.GetUniversalPreference(false, UniversalPreferenceKey.RequireAllergyDeletionReason)
            };

            // Reaction and severity lookup lists are fetched from data access on every call, not
            // from ListCache.
            using (var service = new InProcService<PatientAllergyDataAccess, IPatientAllergyDataAccess>())
            {
                settings.Reactions = service.Proxy.ListReactions();
                settings.Severities = service.Proxy.ListSeverities();
            }

            // Both names are read from MobileContext, so its Location and Provider must already be
            // set, or these lines throw.
            settings.CurrentLocationName = Session.GetContext<MobileContext>().Location.LocationName;
            settings.CurrentProviderName = Session.GetContext<MobileContext>().Provider.Description;

            // These flags only tell the client which actions to offer. Get, Add, Update and Delete
            // repeat the same checks on the server.
            settings.AddAllowed = Session.User.HasPermission(PermissionType.Add, PermissionTokenType.Modality, AllergiesPermissionPermPos);
            settings.DeleteAllowed = Session.User.HasPermission(PermissionType.Delete, PermissionTokenType.Modality, AllergiesPermissionPermPos);
            settings.ViewAllowed = Session.User.HasPermission(PermissionType.View, PermissionTokenType.Modality, AllergiesPermissionPermPos);
            settings.UpdateAllowed = Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Modality, AllergiesPermissionPermPos);

            //set confirmation messages
            if (Session.GetContext<MobileContext>().ConfirmationItemType == ConfirmationItemType.Allergy)
            {
                // Messages are passed on only when the pending confirmation is for allergies and
                // the list is non-null and non-empty. Otherwise settings.ConfirmationMessages
                // keeps its default.
                if (Session.GetContext<MobileContext>().ConfirmationMessages != null && Session.GetContext<MobileContext>().ConfirmationMessages.Any())
                {
                    settings.ConfirmationMessages = Session.GetContext<MobileContext>().ConfirmationMessages;
                }
            }
            // The reset runs whatever the item type was, so confirmations are one-shot. A second
            // GetSettings call returns none, and pending confirmations of other item types are
            // cleared as well.
            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.None;

            // update the list of confirmation responses in mobile context to nothing
            Session.GetContext<MobileContext>().ConfirmationMessages = new List<ConfirmationMessage>();

            return settings;
        }
      
        /// <summary>
        /// Gets the patient allergies.
        /// </summary>
        public IEnumerable<PatientAllergyMobile> Get(bool includeResolved)
        {
            // Without view permission this returns null, not an empty sequence, and no audit entry
            // is written.
            if (Session.User.HasPermission(PermissionType.View, PermissionTokenType.Modality, AllergiesPermissionPermPos))
            {
                // Uses the session's cached chart, which reflects the last reload done by Add,
                // Update, Delete or ReviewAll.
                var chart = Session.GetContext<ClinicalContext>().Chart;

                // Left outer join pairing each allergy with its encounter. For example, an allergy
                // whose EncounterId matches no entry in chart.Encounters yields { a, t = null }.
                var patientAllergies = from a in chart.Allergies
                                       join e in chart.Encounters on a.EncounterId equals e.EncounterId into temp
                                       from t in temp.DefaultIfEmpty()
                                       select new { a, t };

                // Keeps only allergies with a matching encounter and an AllergyTypeId other than
                // 6. Resolved ones are kept only when includeResolved is true, since
                // DateTime.MinValue marks an unresolved allergy. Results are sorted newest
                // encounter first.
                var allergies = from a in patientAllergies
                                where a.t != null
                                    && a.a.AllergyTypeId != 6
                                    && (a.a.DateResolved == DateTime.MinValue || includeResolved == true)
                                orderby a.t.EncounterTimestamp descending
                                select a.a.MapDown<Contract.ClinicalChart.PatientAllergy, PatientAllergyMobile>(d =>
                                {
                                    // Worked cases for the read-only rule below: same practice on
                                    // an unlocked encounter gives IsReadOnly false, same practice
                                    // on a locked encounter gives true, and another practice gives
                                    // true either way.
                                    if (a.t != null)
                                    {
                                        //allergies from other practices
                                        //are always readonly.
                                        if (d.PracticeId == Session.User.PracticeId)
                                        {
                                            //if they are not locked, then they should
                                            //be editable.  Otherwise lock visiblity 
                                            //should dictate read only condition
                                            d.IsReadOnly = a.t.LockedIndicator;
                                        }
                                        else { d.IsReadOnly = true; }

                                        // EncounterDate is the same timestamp the query sorts by.
                                        d.EncounterDate = a.t.EncounterTimestamp;
                                    }

                                    // Provider and location names are looked up in ListCache by
                                    // id. SingleOrDefault yields null when no entry matches and
                                    // throws if two entries share the id.
                                    d.ProviderName = ListCache.Lists.Providers.Where(pl => pl.ProviderId == a.a.ProviderId)
                                                                              .Select(pl => pl.Description).SingleOrDefault();
                                    d.LocationName = ListCache.Lists.Locations.Where(ll => ll.LocationId == a.a.LocationId)
                                                                              .Select(ll => ll.LocationName).SingleOrDefault();
                                    return d;
                                });

                var personLastName = Session.GetContext<ClinicalContext>().Chart.Person.LastName;
                var personFirstName = Session.GetContext<ClinicalContext>().Chart.Person.FirstName;
                var personMiddleName = Session.GetContext<ClinicalContext>().Chart.Person.MiddleName;

                // The patient's formatted full name, recorded in the view-all audit entry.
                var user = Formatter.ToFullName(personLastName, personFirstName, personMiddleName);
                // The query above is deferred, so this audit entry is written before the mapping
                // and cache lookups actually run at ToArray.
                AuditLog.Context[Session.SessionId].ChartSummary.AllergyViewAll(Session.GetContext<MobileContext>().PersonId, user);

                // Materialising here makes the returned array independent of later changes to the
                // session chart.
                return allergies.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Adds the patient allergy.
        /// </summary>
        /// <param name="patientAllergy">The patient allergy.</param>
        public PatientAllergyAddResultMobile Add(PatientAllergyMobile patientAllergy, bool acceptDuplicate)
        {
            // Missing add permission returns null quietly, while a null allergy throws.
            if (!Session.User.HasPermission(PermissionType.Add, PermissionTokenType.Modality, AllergiesPermissionPermPos))
                return null;
            if (patientAllergy == null)
            {
                throw new System.IO.InvalidDataException("PatientAllergy is Null");
            }
            // Ties the request to the patient in the session, and a mismatch throws before any
            // transaction is started.
            if (patientAllergy.PersonId != Session.GetContext<MobileContext>().PersonId)
            {
                throw new ApplicationException("PersonId in session doesn't match PersonId in Allergy to be added - This might be an indication that the session is compromised and it shouild be shut down immediately to avoid a person safety issue");
            }
            PatientAllergyAddResultMobile response = new PatientAllergyAddResultMobile();

            var savedAllergies = new List<Contract.ClinicalChart.PatientAllergy>();
            // Two-slot array, of which only slot 0 is filled and read in this method.
            var allergyInfo = new IEnumerable<Contract.AllergyMaster.AllergyMaster>[2] { null, null };

            // A type 2 request is expanded into base ingredients through the allergy master, so
            // one request can save several patient allergy rows. Any other type saves exactly one
            // row converted from the request.
            if (patientAllergy.AllergyTypeId == 2) // EPC drug class
            {
                using (var drugService = new InProcService<DataAccess.AllergyMaster.AllergyMasterDataAccess, DataAccess.AllergyMaster.IAllergyMasterDataAccess>())
                {
                    allergyInfo[0] = drugService.Proxy.GetBaseIngredients(ClinicalChartFactory.ConvertAllergyMaster(patientAllergy));
                }
            }
            else // allergy
            {
                allergyInfo[0] = new List<Contract.AllergyMaster.AllergyMaster>() { ClinicalChartFactory.ConvertAllergyMaster(patientAllergy) };
            }

            // Every step from the encounter lookup through commit shares txId, and the catch below
            // rolls back and rethrows on any exception.
            var txId = SmartTransactionManager.Begin();
            try
            {
                using (var peEngine = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
                {
                    var activeEncounter = peEngine.Proxy.GetUnlockedEncounterForToday(Session.GetContext<MobileContext>().PersonId,
                                                                                      Session.GetContext<MobileContext>().ProviderId,
                                                                                      Session.GetContext<MobileContext>().LocationId, true, txId);
                    // The new allergy is attached to today's unlocked encounter for this person,
                    // provider and location. If there is none, the add fails with the resource
                    // message and the catch rolls back.
                    if (activeEncounter != null)
                    {
                        patientAllergy.EncounterId = activeEncounter.EncounterId;
                    }
                    else
                    {
                        throw new ApplicationException(string.Format(CultureInfo.CurrentUICulture, Resources.ExceptionEncounterNotAvailable));
                    }
                }

                // The duplicate check is skipped when the client has already accepted duplicates.
                // Otherwise a non-empty message ends the add with SuccessFlag false, and the
                // client can resend with acceptDuplicate true.
                if (acceptDuplicate == false)
                {
                    response = CheckForDuplicate(allergyInfo[0], patientAllergy.EncounterId);
                    if (!string.IsNullOrEmpty(response.ResponseMessage))
                    {
                        response.SuccessFlag = false;
                        response.DrugInteractionProblems = null;
                        // An explicit rollback is needed because this early return bypasses the
                        // catch. DrugInteractionProblems is nulled because no DUR check has run.
                        SmartTransactionManager.Rollback(txId);
                        return response;
                    }
                }

                // Each master entry becomes a new row with a fresh UniqueId. Ownership fields
                // (enterprise, practice, person, provider, location) come from the session, while
                // the clinical details come from the request and are copied to every row.
                foreach (var allergy in allergyInfo[0])
                {
                    var savedAllergy = ClinicalChartFactory.ConvertPatientAllergy(allergy);
                    savedAllergy.UniqueId = Guid.NewGuid();
                    savedAllergy.EnterpriseId = Session.User.EnterpriseId;
                    savedAllergy.PracticeId = Session.User.PracticeId;
                    savedAllergy.PersonId = Session.GetContext<MobileContext>().PersonId;
                    savedAllergy.ProviderId = Session.GetContext<MobileContext>().ProviderId;
                    savedAllergy.LocationId = Session.GetContext<MobileContext>().LocationId;
                    savedAllergy.SourceProductId = Session.ProductId.ToString();
                    savedAllergy.AllergyComment = patientAllergy.AllergyComment;
                    savedAllergy.DateOnset = patientAllergy.DateOnset;
                    savedAllergy.DateResolved = patientAllergy.DateResolved;
                    savedAllergy.EncounterId = patientAllergy.EncounterId;
                    savedAllergy.IntoleranceIndicator = patientAllergy.IntoleranceIndicator;
                    savedAllergy.SeverityCode = patientAllergy.SeverityCode;
                    savedAllergy.CausativeAgent = patientAllergy.CausativeAgent;
                    savedAllergy.RxnDesc = patientAllergy.RxnDesc;

                    // The stored type fields are overwritten with the converted record's legacy
                    // type values, not taken from the request's AllergyTypeId.
                    savedAllergy.AllergyType = savedAllergy.LegacyType;
                    savedAllergy.AllergyTypeId = savedAllergy.LegacyTypeId;

                    savedAllergies.Add(savedAllergy);
                }

                using (var service = new InProcService<PatientAllergyDataAccess, IPatientAllergyDataAccess>())
                {
                    // All rows are inserted in one call inside txId, so a later failure in this
                    // try undoes all of them.
                    service.Proxy.AddAllergies(savedAllergies, txId);
                }
                
                var confirmationMessages = new List<ConfirmationMessage>();
                //set confirmation action
                Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Allergy;
                // Read once before the loop so every confirmation uses the same value.
                var resolvedPref = PreferenceHelper.GetUserPreference<int>(0, "INCLUDE_RESOLVED_AllERGIES", Session.User.EnterpriseId, Session.User.PracticeId, Session.User.UserId);
                //perform patient safety check
                foreach (var allergy in savedAllergies)
                {
                    //perform patient safety comparison
                    PerformPatientSafetyComparison(allergy, txId);

                    ConfirmationMessage confirmation = new ConfirmationMessage();
                    confirmation.ConfirmationAction = ConfirmationAction.AddAllergies;
                    confirmation.ItemDescription = allergy.Description;
                    confirmation.ItemId = allergy.UniqueId;
                    confirmation.ItemSelectable = true;

                    // A resolved allergy is marked not selectable when the user's preference hides
                    // resolved allergies. This is the same preference GetSettings turns into
                    // IncludeResolvedAllergies.
                    if (allergy.DateResolved != DateTime.MinValue && resolvedPref == 0)
                    {
                        confirmation.ItemSelectable = false;
                    }
                    confirmationMessages.Add(confirmation);
                }

                // Stored for the next GetSettings call, which returns it once and clears it.
                Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

                SmartTransactionManager.Commit(txId);
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(txId);
                throw;
            }

            // Reloaded after commit so that Get, CheckForDuplicate, Update and Delete see the new
            // rows.
            var dataAccess = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart = dataAccess.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.BasicAllergies);

            // Despite its name, auditUser holds the patient's formatted full name.
            var auditUser = Formatter.ToFullName(Session.GetContext<ClinicalContext>().Chart.Person.LastName, Session.GetContext<ClinicalContext>().Chart.Person.FirstName, Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);

            // One audit entry per saved row. Rows that already carry a DateResolved are logged
            // with the resolved-added event instead of the plain added event.
            foreach (var allergy in savedAllergies)
            {
                var dataTrails = allergy.ToDataTrail(OmitType.Omit);

                if (allergy.DateResolved != DateTime.MinValue)
                {
                    AuditLog.Context[Session.SessionId].ChartSummary.AllergyResolvedAdded(allergy.PersonId, allergy.UniqueId, auditUser, allergy.Description, dataTrails);
                }
                else
                {
                    AuditLog.Context[Session.SessionId].ChartSummary.AllergyAdded(allergy.PersonId, allergy.UniqueId, auditUser, allergy.Description, dataTrails);
                }
            }

            // DUR criteria are built from the master entries (the base ingredients for type 2),
            // using each entry's legacy type id and the request's PersonId.
            var allergies = new List<DURAllergyCriteria>();

            if (allergyInfo[0] != null)
            {
                foreach (var allergy in allergyInfo[0])
                {
                    var tempAllergy = new DURAllergyCriteria()
                    {
                        AllergyId = allergy.AllergyId,
                        AllergyTypeId = allergy.LegacyAllergyTypeId,
                        PersonId = patientAllergy.PersonId
                    };
                    allergies.Add(tempAllergy);
                }
            }

            // Both universal preferences default to false when unset.
            DURPreferences durPreferences = new DURPreferences()
            {
                IncludeStoppedToday = PreferenceHelper.GetUniversalPreference(false, UniversalPreferenceKey.IncludeStoppedTherapiesDuringAllergyCheck),
                TextRequiredForAllergy = PreferenceHelper.GetUniversalPreference(false, UniversalPreferenceKey.AllergyInteractionMonographTextRequired)
            };

            // The DUR check runs after commit, so an exception here does not undo the saved
            // allergies. On success the problems are returned with SuccessFlag true and an empty
            // message, in the DrugInteractionProblem form CreateDURAudit accepts.
            using (var durService = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
            {
                response.SuccessFlag = true;
                response.ResponseMessage = string.Empty;
                response.DrugInteractionProblems = durService.Proxy.PerformAllergyToDrugCheck(allergies, durPreferences).ToArray();
                return response;
            }
        }

        /// <summary>
        /// Deletes the specified patient allergy.
        /// </summary>
        /// <param name="patientAllergyId">The patient allergy id.</param>
        public void Delete(Guid patientAllergyId, string reason)
        {
            // Missing delete permission returns quietly, with nothing written and no confirmation
            // set.
            if (!Session.User.HasPermission(PermissionType.Delete, PermissionTokenType.Modality, AllergiesPermissionPermPos))
                return;
            // Despite its name, patientLastName receives the formatted full name. It stays empty
            // when the chart or person is missing.
            var patientLastName = string.Empty;
            var allergy = (Contract.ClinicalChart.PatientAllergy)null;
            var chart = Session.GetContext<ClinicalContext>().Chart;
            if (chart != null)
            {
                if (chart.Person != null)
                {
                    patientLastName = Formatter.ToFullName(chart.Person.LastName, chart.Person.FirstName, chart.Person.MiddleName);
                }
                if (chart.Allergies != null)
                {
                    // Null when the chart or its allergy list is missing or the id is not found.
                    // SingleOrDefault throws if two cached allergies share the UniqueId.
                    allergy = chart.Allergies.Where(pa => pa.UniqueId == patientAllergyId).SingleOrDefault();
                }
            }
            // Allergies of another practice or on a locked encounter are read-only.
            if (allergy != null && (allergy.PracticeId != Session.User.PracticeId
                || chart.Encounters.Any(e => e.EncounterId == allergy.EncounterId && e.LockedIndicator)))
                return;

            // When the allergy is not in the cached chart, the read-only guard above does not
            // apply and the delete still runs, scoped to the session's PersonId.
            var transactionId = SmartTransactionManager.Begin();
            try
            {
                using (var service = new InProcService<PatientAllergyDataAccess, IPatientAllergyDataAccess>())
                {
                    service.Proxy.Delete(Session.GetContext<MobileContext>().PersonId, patientAllergyId, transactionId);
                }
                // Reads the id back inside the same transaction. If the row still exists,
                // PatientSafetyException is thrown and the catch rolls back.
                PerformPatientSafetyDeleteCheck(patientAllergyId, transactionId);
                SmartTransactionManager.Commit(transactionId);
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(transactionId);
                throw;
            }

            // Reloads the BasicAllergies section so the cached chart no longer lists the deleted
            // allergy.
            var dataAccess = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart = dataAccess.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.BasicAllergies);

            //send confirmation details to client
            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Allergy;

            // The delete confirmation is never selectable, and its description is filled in only
            // when the allergy was found in the cached chart.
            var confirmation = new ConfirmationMessage();
            confirmation.ConfirmationAction = ConfirmationAction.DeleteAllergy;
            confirmation.ItemId = patientAllergyId;
            confirmation.ItemSelectable = false;
            
            if (allergy != null)
            {
                confirmation.ItemDescription = allergy.Description;
            }

            var confirmationMessages = new List<ConfirmationMessage>();
            confirmationMessages.Add(confirmation);

            Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

            // Audit and signal events are raised only for an allergy found in the cached chart.
            // The dates are sent as short date strings in the current culture.
            if (allergy != null)
            {
                var dataTrails = allergy.ToDataTrail(OmitType.Omit);
                AuditLog.Context[Session.SessionId].ChartSummary.AllergyRemoved(allergy.PersonId, allergy.UniqueId, patientLastName, allergy.Description, dataTrails);
                SigEventClient.Context[Session.SessionId].ChartSummary.AllergyDeleted(allergy.AllergyId,
                                                                                        allergy.PersonId,
                                                                                        allergy.EncounterId,
                                                                                        allergy.AllergyTypeId,
                                                                                        allergy.RxnDesc,
                                                                                        allergy.DateOnset.ToShortDateString(),
                                                                                        allergy.AllergyComment,
                                                                                        allergy.DateResolved.ToShortDateString(),
                                                                                        allergy.AuditId);
            }
        }

        /// <summary>
        /// Updates the patient allergies.
        /// </summary>
        /// <param name="patientAllergy">The patient allergy.</param>
        public void Update(PatientAllergyMobile patientAllergy)
        {
            // Missing update permission returns quietly.
            if (!Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Modality, AllergiesPermissionPermPos))
                return;
            if (patientAllergy == null)
            {
                throw new System.IO.InvalidDataException("PatientAllergy is Null");
            }
            if (patientAllergy.PersonId != Session.GetContext<MobileContext>().PersonId)
            {
                throw new ApplicationException("PersonId in session doesn't match PersonId in Allergy to be updated");
            }
            // The target must already be in the cached chart with the same UniqueId and PersonId.
            // A null allergy list also throws.
            var chartAllergies = Session.GetContext<ClinicalContext>().Chart.Allergies;
            if (chartAllergies == null || !chartAllergies.Any(pa => pa.UniqueId == patientAllergy.UniqueId && pa.PersonId == patientAllergy.PersonId))
            {
                throw new ApplicationException("Allergy to be updated is not part of the current patient chart");
            }
            // Read before the save so the confirmation below uses the preference in force at
            // update time.
            var resolvedPref = PreferenceHelper.GetUserPreference<int>(0, "INCLUDE_RESOLVED_AllERGIES", Session.User.EnterpriseId, Session.User.PracticeId, Session.User.UserId);
            // The client payload is mapped to the contract type and saved as sent.
            var allergy = patientAllergy.MapUp<PatientAllergyMobile, Contract.ClinicalChart.PatientAllergy>();
            var transactionId = SmartTransactionManager.Begin();
            try
            {
                using (var service = new InProcService<PatientAllergyDataAccess, IPatientAllergyDataAccess>())
                {
                    service.Proxy.Update(allergy, transactionId);
                }
                // Re-reads the updated row inside the transaction and compares it with what was
                // sent. An exception rolls the update back.
                PerformPatientSafetyComparison(allergy, transactionId);
                SmartTransactionManager.Commit(transactionId);
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(transactionId);
                throw;
            }

            //send confirmation details to client
            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Allergy;

            var confirmation = new ConfirmationMessage();
            confirmation.ConfirmationAction = ConfirmationAction.EditAllergy;
            // The description shown in the confirmation comes from the client payload.
            confirmation.ItemDescription = patientAllergy.Description;
            confirmation.ItemId = patientAllergy.UniqueId;
            confirmation.ItemSelectable = true;

            var confirmationMessages = new List<ConfirmationMessage>();
            confirmationMessages.Add(confirmation);

            Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

            // Taken from the cached chart before the reload below, so it is the pre-update
            // baseline for the diff. Moving it after the reload would compare the allergy with
            // itself.
            var originalAllergy = Session.GetContext<ClinicalContext>().Chart.Allergies.Where(pa => pa.UniqueId == allergy.UniqueId).SingleOrDefault();

            // Null out properties that are loaded with ref data
            allergy.LocationName = string.Empty;
            allergy.ProviderName = string.Empty;
            // End null out ref data properties
            var diffs = originalAllergy.CompareTo(allergy);
            // The reload runs only after the diff is computed, for the reason given above.
            var dataAccess = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart = dataAccess.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.BasicAllergies);
            var patLastName = Formatter.ToFullName(Session.GetContext<ClinicalContext>().Chart.Person.LastName, Session.GetContext<ClinicalContext>().Chart.Person.FirstName, Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);

            // Resolution is judged from the client's DateResolved. Any non-MinValue date logs
            // AllergyResolved and raises the signal event, even when the allergy was already
            // resolved before this update. Otherwise AllergyModified is logged.
            if (patientAllergy.DateResolved != DateTime.MinValue)
            {
                if (resolvedPref == 0)
                {
                    // Same rule as in Add: a resolved allergy is not selectable when the user's
                    // preference hides resolved allergies.
                    confirmation.ItemSelectable = false;
                }
                AuditLog.Context[Session.SessionId].ChartSummary.AllergyResolved(patientAllergy.PersonId, patientAllergy.UniqueId, patLastName, patientAllergy.Description, diffs.ToDataTrail().ToArray());
                SigEventClient.Context[Session.SessionId].ChartSummary.AllergyResolved(patientAllergy.PersonId, patientAllergy.EncounterId, patientAllergy.Description);
            }
            else
            {
                AuditLog.Context[Session.SessionId].ChartSummary.AllergyModified(patientAllergy.PersonId, patientAllergy.UniqueId, patLastName, patientAllergy.Description, diffs.ToDataTrail().ToArray());
            }
        }

        /// <summary>
        /// Reviews all the allergies
        /// </summary>
        /// <param name="patientAllergy">The list of patient allergies.</param>
        public void ReviewAll(IEnumerable<PatientAllergyMobile> patientAllergy)
        {
            // Rejects a null entry or any entry for another patient before anything is written.
            // This method opens no SmartTransactionManager transaction.
            if (patientAllergy != null && patientAllergy.Any(pa => pa == null || pa.PersonId != Session.GetContext<MobileContext>().PersonId))
            {
                throw new ApplicationException("PersonId in session doesn't match PersonId in Allergy to be reviewed");
            }
            //review all the allergies
            using (var service = new InProcService<PatientAllergyDataAccess, IPatientAllergyDataAccess>())
            {
                // All entries are mapped to the contract type and reviewed in a single data access
                // call.
                service.Proxy.ReviewAll(patientAllergy.MapUpMany<PatientAllergyMobile, Contract.ClinicalChart.PatientAllergy>());
            }

            //reload the chart
            var dataAccess = new ClinicalChartDataAccess();
            // Reloads the BasicAllergies section so the cached chart reflects the reviewed
            // allergies.
            Session.GetContext<ClinicalContext>().Chart = dataAccess.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.BasicAllergies);
        }

        /// <summary>
        /// Creates the DUR engine audit during an allergy cancel operation.
        /// </summary>
        /// <param name="allergyId">Identifier of the allergy being cancelled</param>
        /// <param name="reasonText">Text description of the cancellation</param>
        /// <returns>Identifier of the audit record that was created</returns>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public Guid CreateDURAllergyCancelAudit(string allergyId, string reasonText)
        {
            // The attribute turns off the service-model transaction scope, and this method manages
            // its own through SmartTransactionManager. Commit runs before the service is disposed,
            // and any exception, including one from Commit, rolls back and rethrows.
            Guid txid = SmartTransactionManager.Begin();
            try
            {
                Guid auditId;
                using (var durService = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    // The audit is recorded against the session's PersonId, not an id supplied by
                    // the client.
                    auditId = durService.Proxy.CreateDURAllergyCancelAudit(Session.GetContext<MobileContext>().PersonId, allergyId, reasonText, txid);
                    SmartTransactionManager.Commit(txid);
                    return auditId;
                }
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(txid);
                throw;
            }
        }

        /// <summary>
        /// Creates the DUR engine audit.
        /// </summary>
        /// <param name="problemList">List of DrugInteractionProblem</param>     
        /// <returns>DURAuditInformation</returns>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList)
        {
            Guid txid = SmartTransactionManager.Begin();
            try
            {
                DURAuditInformation auditInfo;
                using (var durService = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    // The problem list is forwarded unchanged, and the returned audit information
                    // is handed back only after commit succeeds.
                    auditInfo = durService.Proxy.CreateDURAudit(problemList, txid);

                    SmartTransactionManager.Commit(txid);
                    
                    return auditInfo;
                }
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(txid);
                throw;
            }
        }
        
        /// <summary>
        /// Returns the override list for the session's provider. The call is a plain read, with no
        /// transaction begun here.
        /// </summary>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> GetAuditOverrideList()
        {
            IEnumerable<string> auditOverrideList = null;
            Guid providerId = Session.GetContext<MobileContext>().ProviderId;
            using (var durService = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
            {
                auditOverrideList = durService.Proxy.GetAuditOverrideList(providerId);
            }
            return auditOverrideList;
        }

        #region Private Methods
        /// <summary>
        /// Reads the row back by UniqueId inside the caller's transaction and passes the sent copy
        /// and the stored copy to PatientSafetyCheck.Check. An exception from there reaches the
        /// caller's catch, which rolls back.
        /// </summary>
        private void PerformPatientSafetyComparison(Contract.ClinicalChart.PatientAllergy cachedAllergy, Guid smartTransactionid)
        {
            Contract.ClinicalChart.PatientAllergy allergy = null;
            using (var service = new InProcService<PatientAllergyDataAccess, IPatientAllergyGet>())
            {
                allergy = service.Proxy.GetByUniqueId(cachedAllergy.UniqueId, smartTransactionid);
            }
            PatientSafetyCheck.Check(cachedAllergy, allergy);
        }

        /// <summary>
        /// The delete counts as successful only if reading the id back inside the same transaction
        /// returns null.
        /// </summary>
        private void PerformPatientSafetyDeleteCheck(Guid patientAllergyId, Guid smartTransactionid)
        {
            using (var service = new InProcService<PatientAllergyDataAccess, IPatientAllergyGet>())
            {
                if (service.Proxy.GetByUniqueId(patientAllergyId, smartTransactionid) != null)
                {
                    throw new PatientSafetyException("Delete operation failed for patient allergy id '" + patientAllergyId.ToString() + "'");
                }
            }
        }
        /// <summary>
        /// A duplicate is an unresolved, non-type-6 allergy with the same AllergyId on the given
        /// encounter only, so matches on other encounters are ignored. Matching descriptions are
        /// joined with ", ". For example, if new ids A and B both match, the message is "DescA,
        /// DescB", while an empty message means no duplicates.
        /// </summary>
        private PatientAllergyAddResultMobile CheckForDuplicate(IEnumerable<GalraNo.Contract.AllergyMaster.AllergyMaster> newAllergies, Guid activeEncounter)
        {
            PatientAllergyAddResultMobile response = new PatientAllergyAddResultMobile();
            var chart = Session.GetContext<ClinicalContext>().Chart;

            var patientAllergies = (from a in chart.Allergies
                                    join e in chart.Encounters on a.EncounterId equals e.EncounterId into temp
                                    from t in temp.DefaultIfEmpty()
                                    where t != null && a.AllergyTypeId != 6 && a.DateResolved == DateTime.MinValue
                                    && t.EncounterId == activeEncounter
                                    select a).ToList();

            if (patientAllergies.Count > 0)
            {
                foreach (var allergyMaster in newAllergies)
                {
                    // Only the first cached match per master entry is used, so each new entry adds
                    // at most one description.
                    var sameAllergy = patientAllergies.Where(a => a.AllergyId == allergyMaster.AllergyId).FirstOrDefault();
                    if (sameAllergy != null)
                    {
                        if (!string.IsNullOrEmpty(response.ResponseMessage))
                            response.ResponseMessage += ", ";
                        response.ResponseMessage += sameAllergy.Description;
                    }
                }
            }
            return response;
        }
        #endregion
    }
}
