/*
 * Exposes the lab orders of the person in the session's MobileContext as a WCF service. Each call
 * runs PatientOrderEngine in-process through InProcService and is keyed by that session PersonId,
 * not by a caller-supplied person. Get checks a generic permission token, then writes an
 * orders-viewed audit entry naming the patient from the ClinicalContext chart. GetSettings reports
 * a token check as a flag instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using GalraNo.iFX.Formatter;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.PermissionSets;

using GalraNo.Contract.Mobile;
using GalraNo.Contract.EHR;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Orders.Ordering;
using GalraNo.Engine.PatientOrders;
using GalraNo.Manager.Mobile.Orders.Properties;

namespace GalraNo.Manager.Mobile.Orders.Ordering
{
    [IntranetServiceBehavior]
    public class PatientOrderManager : ServiceBase, IPatientOrderManager
    {
		/// <summary>
		/// Token position checked only by GetSettings. It holds the same value as LabPermissionID,
		/// so the reported flag matches the check that Get enforces while both stay 60.
		/// </summary>
		static int LabPermissionPermPos = 60;
		/// <summary>
		/// Internal so that PatientResultManager can gate its result queries on the same token as
		/// order viewing.
		/// </summary>
		internal static int LabPermissionID = 60;

		/// <summary>
		/// Disposal runs outside a transaction scope, so it never enlists in a transaction.
		/// </summary>
		[OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // Skips base disposal when the service has already been disposed, so a repeated
            // Dispose call does nothing.
            if (!Disposed)
                base.Dispose();
        }

        public Boolean IsReadOnly(Guid orderID)
        {
            using (InProcService<PatientOrderEngine, IPatientOrderEngine> service = new InProcService<PatientOrderEngine, IPatientOrderEngine>())
            {
                // The engine decides read-only status for the session's person, so the caller
                // supplies only the order ID.
                return service.Proxy.IsReadOnly(Session.GetContext<MobileContext>().PersonId, orderID);
            }
        }

        public IEnumerable<PatientOrder> Get()
        {
            // Throws before any engine call, so a user without the token neither loads orders nor
            // produces an audit entry.
            if (!Session.User.HasPermission(PermissionType.Token, PermissionTokenType.Generic, LabPermissionID))
                throw new ApplicationException(Resources.NoViewPermission);

            using (InProcService<PatientOrderEngine, IPatientOrderEngine> service = new InProcService<PatientOrderEngine, IPatientOrderEngine>())
            {
                var orders = service.Proxy.Get(Session.GetContext<MobileContext>().PersonId);

                // The name is built in last, first, middle order from the chart person in
                // ClinicalContext and is used only for the audit record.
                string patientName = Formatter.ToFullName(Session.GetContext<ClinicalContext>().Chart.Person.LastName,
                                                        Session.GetContext<ClinicalContext>().Chart.Person.FirstName,
                                                        Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);
                
				//log orders viewed
                iFX.Client.Audit.AuditLog.Context[Session.SessionId].Order.OrdersViewed(Session.GetContext<MobileContext>().PersonId, patientName, "Orders Module - Mobile");

                return orders;
            }
        }


        /// <summary>
        /// Gets the patient order settings.
        /// </summary>
        public PatientOrderSettings GetSettings()
        {
            PatientOrderSettings _settings = new PatientOrderSettings();
            _settings.ViewAllowed = Session.User.HasPermission(PermissionType.Token, PermissionTokenType.Generic, LabPermissionPermPos);
            return _settings;
        }
    }
}
