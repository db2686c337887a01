/*
 * Records, updates and removes patient procedures through the procedure data access service, and
 * for adds and deletes also writes or removes the matching pending charge through the charge data
 * access service. Each public method runs its steps under one transaction id. Passing Guid.Empty
 * makes the method begin, commit and roll back its own transaction, while any other id joins the
 * caller's transaction and leaves commit or rollback to the caller. Before an add, empty procedure
 * fields are filled from the session and the practice's cached preferences. The pending charge is
 * keyed by the procedure's UniqId, the same id Delete later uses to remove it.
 */
using System;
using System.Linq;
using System.ServiceModel;

using GalraNo.iFX.Cache;
using GalraNo.iFX.Data;
using GalraNo.iFX.Server.Core;

using GalraNo.Contract.ClinicalChart;

using GalraNo.DataAccess.Charge;
using GalraNo.DataAccess.ClinicalChart;

namespace GalraNo.Engine.ProcedureCharge
{
    [InProcServiceBehavior]
    public class ProcedureChargeEngine : InProcServiceBase, IProcedureChargeEngine
    {
        #region Public Transaction Methods

        [OperationBehavior(TransactionScopeRequired = false)]
        public void Add(PatientProcedure procedure, Guid smartTransactionId)
        {
            // Guid.Empty means there is no parent transaction, so a fresh id comes from Begin;
            // both writes below share that id, so they are committed or rolled back as one unit.
            Guid newTransaction = smartTransactionId == Guid.Empty ? SmartTransactionManager.Begin() : smartTransactionId;
            try
            {
                // The procedure is written before the charge, and the charge takes
                // procedure.UniqId as its UniqueId so Delete can find both by one id.
                AddPatientProcedure(procedure, newTransaction);
                AddPendingCharge(procedure, newTransaction);
                // if we aren't in a parent ( caller ) transaction commit manually
                if (smartTransactionId == Guid.Empty)
                {
                    SmartTransactionManager.Commit(newTransaction);
                }
            }
            catch (Exception)
            {
                // if we aren't in a parent ( caller ) transaction rollback manually
                if (smartTransactionId == Guid.Empty)
                {
                    // Rollback happens only for a transaction this method began; a joined
                    // transaction is left for the caller to roll back.
                    SmartTransactionManager.Rollback(newTransaction);
                }
                // throw; rethrows the original exception with its stack trace, so the caller sees
                // the data access failure itself.
                throw;
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void Update(PatientProcedure procedure, Guid smartTransactionId)
        {
            Guid newTransaction = smartTransactionId == Guid.Empty ? SmartTransactionManager.Begin() : smartTransactionId;
            try
            {
                // Update writes only the procedure as given, without FillInWhatsMissing, and
                // leaves any pending charge untouched.
                UpdatePatientProcedure(procedure, newTransaction);
                // if we aren't in a parent ( caller ) transaction commit manually
                if (smartTransactionId == Guid.Empty)
                {
                    SmartTransactionManager.Commit(newTransaction);
                }
            }
            catch (Exception)
            {
                // if we aren't in a parent ( caller ) transaction rollback manually
                if (smartTransactionId == Guid.Empty)
                {
                    SmartTransactionManager.Rollback(newTransaction);
                }
                throw;
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void Delete(Guid personId, Guid procedureUniqueId, Guid smartTransactionId)
        {
            Guid newTransaction = smartTransactionId == Guid.Empty ? SmartTransactionManager.Begin() : smartTransactionId;
            try
            {

                // The procedure is removed by person and id, then the pending charge by the same
                // procedure id it was added under.
                DeletePatientProcedure(personId, procedureUniqueId, newTransaction);
                DeletePendingCharge(procedureUniqueId, newTransaction);
                // if we aren't in a parent ( caller ) transaction commit manually
                if (smartTransactionId == Guid.Empty)
                {
                    SmartTransactionManager.Commit(newTransaction);
                }
            }
            catch (Exception)
            {
                // if we aren't in a parent ( caller ) transaction rollback manually
                if (smartTransactionId == Guid.Empty)
                {
                    SmartTransactionManager.Rollback(newTransaction);
                }
                throw;
            }
        }

        #endregion

        #region Private Data Access Methods


        /// <summary>
        /// Builds a pending charge from the procedure's UniqId and EncounterId, stamped with the
        /// session's practice and user as creator and modifier, and returns the charge data access
        /// result; the using block disposes the service after the call.
        /// </summary>
        private bool AddPendingCharge(PatientProcedure procedure, Guid transactionId)
        {
            try
            {
                using (InProcService<ChargeDataAccess, IChargeDataAccess> service = new InProcService<ChargeDataAccess, IChargeDataAccess>())
                {
                    PendingCharge pendingCharge = new PendingCharge
                                                      {
                                                          UniqueId = procedure.UniqId,
                                                          PracticeId = Session.PracticeId,
                                                          EncounterId = procedure.EncounterId,
                                                          CreatedBy = Session.UserId,
                                                          ModifiedBy = Session.UserId
                                                      };
                    return service.Proxy.AddPendingCharge(pendingCharge, transactionId);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Defaults are filled in before the write, so an exception from either the fill-in or the
        /// data access reaches the public method, which decides on rollback.
        /// </summary>
        private void AddPatientProcedure(PatientProcedure procedure, Guid transactionId)
        {
            try
            {
                // ref passes the parameter variable itself, so any replacement made in
                // FillInWhatsMissing applies to the procedure written below.
                FillInWhatsMissing(ref procedure);
                using (InProcService<PatientProcedureDataAccess, IPatientProcedureDataAccess> service = new InProcService<PatientProcedureDataAccess, IPatientProcedureDataAccess>())
                {
                    service.Proxy.Add(procedure, transactionId);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static void UpdatePatientProcedure(PatientProcedure procedure, Guid transactionId)
        {
            try
            {
                using (InProcService<PatientProcedureDataAccess, IPatientProcedureDataAccess> service = new InProcService<PatientProcedureDataAccess, IPatientProcedureDataAccess>())
                {
                    service.Proxy.Update(procedure, transactionId);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private static void DeletePatientProcedure(Guid personId, Guid procedureUniqueId, Guid transactionId)
        {
            try
            {
                using (InProcService<PatientProcedureDataAccess, IPatientProcedureDataAccess> service = new InProcService<PatientProcedureDataAccess, IPatientProcedureDataAccess>())
                {
                    service.Proxy.Delete(personId, procedureUniqueId, transactionId);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void DeletePendingCharge(Guid procedureUniqueId, Guid transactionId)
        {
            try
            {
                using (InProcService<ChargeDataAccess, IChargeDataAccess> service = new InProcService<ChargeDataAccess, IChargeDataAccess>())
                {
                    service.Proxy.DeletePendingCharge(procedureUniqueId, transactionId);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Private Utility Methods

        /// <summary>
        /// Only fields that are empty get defaults, except CreatedBy and ModifiedBy, which are
        /// always overwritten with the session user.
        /// </summary>
        private void FillInWhatsMissing(ref PatientProcedure procedure)
        {
            // Diagnosis library ids are set only inside this branch, so a procedure that already
            // has a ServiceItemLibId keeps whatever diagnosis library ids it carries.
            if (NotValued(procedure.ServiceItemLibId))
            {
                // SingleOrDefault needs exactly one cached practice entry for the session's
                // practice: with none it returns null and the Preference call throws
                // NullReferenceException, and with more than one it throws
                // InvalidOperationException.
                procedure.ServiceItemLibId = PreferenceCache.Groups.Practice.SingleOrDefault(p => p.PracticeId == Session.PracticeId).Preference<Guid>(PracticePreferenceKey.LinkedProcedureServiceItemLibId);
                Guid linkedProblemServiceItemLibId = PreferenceCache.Groups.Practice.SingleOrDefault(p => p.PracticeId == Session.PracticeId).Preference<Guid>(PracticePreferenceKey.LinkedProblemServiceItemLibId);
                // Each slot gets the linked problem library id only when its code is non-empty;
                // for example, codes in slots 1 and 3 set only DiagnosisCodeLibId1 and
                // DiagnosisCodeLibId3.
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId1)) procedure.DiagnosisCodeLibId1 = linkedProblemServiceItemLibId;
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId2)) procedure.DiagnosisCodeLibId2 = linkedProblemServiceItemLibId;
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId3)) procedure.DiagnosisCodeLibId3 = linkedProblemServiceItemLibId;
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId4)) procedure.DiagnosisCodeLibId4 = linkedProblemServiceItemLibId;
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId5)) procedure.DiagnosisCodeLibId5 = linkedProblemServiceItemLibId;
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId6)) procedure.DiagnosisCodeLibId6 = linkedProblemServiceItemLibId;
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId7)) procedure.DiagnosisCodeLibId7 = linkedProblemServiceItemLibId;
                if (!String.IsNullOrEmpty(procedure.DiagnosisCodeId8)) procedure.DiagnosisCodeLibId8 = linkedProblemServiceItemLibId;

            }
            if (NotValued(procedure.UniqId))
            {
                // A new id is created only when UniqId is Guid.Empty, and this id later also keys
                // the pending charge.
                procedure.UniqId = Guid.NewGuid();
            }
            if (NotValued(procedure.EnterpriseId))
            {
                procedure.EnterpriseId = Session.EnterpriseId;
            }
            if (NotValued(procedure.PracticeId))
            {
                procedure.PracticeId = Session.PracticeId;
            }
            if (NotValued(procedure.SuppressBillingInd))
            {
                procedure.SuppressBillingInd = "N";
            }
            procedure.CreatedBy = Session.UserId;
            procedure.ModifiedBy = Session.UserId;
        }

        /// <summary>
        /// Each NotValued overload treats its type's empty value as missing: Guid.Empty, a null or
        /// empty string, or DateTime.MinValue.
        /// </summary>
        private bool NotValued(Guid obj)
        {
            if (obj.Equals(Guid.Empty)) return true;
            return false;
        }

        private bool NotValued(String obj)
        {
            if (obj == null || obj.Equals("")) return true;
            return false;
        }

        private bool NotValued(DateTime obj)
        {
            if (obj.Equals(DateTime.MinValue)) return true;
            return false;
        }

        #endregion
    }
}
