using System;
using System.Collections.Generic;
using GalraNo.Contract.ICS;
using GalraNo.Data;

namespace GalraNo.DataAccess.ICS.SqlServer
{
    /// <summary>
    /// Scan batches in table batch; a batch's documents are the documents that name it.
    /// </summary>
    public class BatchDataAccess : ICS.BatchDataAccess
    {
        public override Batch GetByID(Guid batchID)
        {
            return Db.First(Db.Select("select batch_id, lock_user_id from batch where batch_id = @batchID",
                r => new Batch { BatchID = r["batch_id"].GetSysGuid(), LockUserID = r["lock_user_id"].ConvertTo<int?>() },
                new SmartParam("@batchID", batchID)), "Batch", batchID);
        }

        public override void Save(Batch batch)
        {
            Db.Execute("update batch set lock_user_id = @lockUserID where batch_id = @batchID",
                new SmartParam("@lockUserID", batch.LockUserID), new SmartParam("@batchID", batch.BatchID));
        }

        /// <summary>
        /// Deletes the batch; its documents stay.
        /// </summary>
        public override void Delete(Batch batch)
        {
            Db.Execute("delete from batch where batch_id = @batchID", new SmartParam("@batchID", batch.BatchID));
        }

        /// <summary>
        /// Writes a new batch, under a new id when it has none; returns it with its id.
        /// </summary>
        public override Batch Insert(Batch batch)
        {
            if (batch.BatchID == Guid.Empty)
            {
                batch.BatchID = Guid.NewGuid();
            }

            Db.Execute("insert into batch (batch_id, lock_user_id) values (@batchID, @lockUserID)",
                new SmartParam("@batchID", batch.BatchID), new SmartParam("@lockUserID", batch.LockUserID));
            return batch;
        }

        /// <summary>
        /// The batch's documents that are not deleted.
        /// </summary>
        public override List<Document> GetDocuments(Guid batchID)
        {
            return DocumentDataAccess.Select("batch_id = @batchID and delete_ind = 'N'", new SmartParam("@batchID", batchID));
        }

        /// <summary>
        /// Locks the batch for the user, or clears its lock.
        /// </summary>
        public override void SetLock(Batch batch, int userID, bool lockON)
        {
            Db.Execute("update batch set lock_user_id = @userID where batch_id = @batchID",
                new SmartParam("@userID", lockON ? (object)userID : null), new SmartParam("@batchID", batch.BatchID));
        }
    }
}
