using System;
using System.Collections.Generic;
using System.Linq;
using Contracts = GalraNo.Contract.Appointments;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Data;
using System.ServiceModel;
using GalraNo.Data;
using GalraNo.Core;

namespace GalraNo.DataAccess.Appointments
{
    [InProcServiceBehavior()]
    public class EventsDataAccess : InProcServiceBase, IEventsDataAccess
    {
        /// <summary>
        /// Get all of the events for the current practice from the underlying data store (most likely the enterprise database)
        /// </summary>
        /// <returns>A list of all of the events</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contracts.Event> Get(bool includeDeleted)
        {
            // Use established "enterprise" db connection
            using (DatabaseClient db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // The {0} placeholder takes either the delete filter or nothing. Only these fixed
                // literals are formatted into the query, and the practice id stays a parameter.
                string sql = "SELECT event_id, event, event_short, duration, details, suc_event_id, suppress_appt_reminder_ind, " +
                    "def_class_id, require_linked_appt_ind, print_og_ind, delete_ind, req_note_template_ind, " +
                    "req_marketing_data, color_code, text_color " +
                    "FROM events WHERE practice_id = @practice_id {0} ORDER BY event ";
                // Soft-deleted events are excluded unless they are explicitly asked for. Results
                // are ordered by event name in both cases.
                if (!includeDeleted)
                    sql = String.Format(sql, "AND delete_ind = 'N'");
                else
                    sql = String.Format(sql, String.Empty);
                
                using (SmartDataTable dt = new SmartDataTable(sql, db, new SmartParam("@practice_id", Session.PracticeId)))
                {
                    // Rows are materialised before the table and connection are disposed.
                    return new EntityHelper<Contracts.Event>(dt);
                }
            }
        }

        /// <summary>
        /// Add an event to the data store
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Add(Contracts.Event evnt)
        {
            // Add, Update, Delete and Destroy are part of the contract but always throw here, so
            // callers cannot write events through this class.
            throw new NotImplementedException("");
        }

        /// <summary>
        /// Update an event in the data store
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Update(Contracts.Event evnt)
        {
            throw new NotImplementedException("");
        }

        /// <summary>
        /// Delete an event from the data store (should only be soft deleted due to an audit trail being maintained)
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Delete(Guid eventId)
        {
            throw new NotImplementedException("");
        }

        /// <summary>
        /// Remove an event from the data store physically (hard delete)
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Destroy(Guid eventId)
        {
            throw new NotImplementedException("");
        }
    }
}
