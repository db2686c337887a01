using System;
using System.Collections.Concurrent;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;

namespace GalraNo.iFX.Data
{
    /// <summary>
    /// Transactions that span several calls: Begin opens a client on the main database with a
    /// transaction and names it by a Guid; the calls given that Guid run on the same client until
    /// Commit or Rollback ends it.
    /// </summary>
    public static class SmartTransactionManager
    {
        private static readonly ConcurrentDictionary<Guid, DatabaseClient> Clients = new ConcurrentDictionary<Guid, DatabaseClient>();

        public static Guid Begin()
        {
            var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString);
            client.BeginSmartTransaction();
            Guid id = Guid.NewGuid();
            Clients[id] = client;
            return id;
        }

        public static DatabaseClient GetDatabaseClient(Guid smartTransactionId)
        {
            return Clients[smartTransactionId];
        }

        public static void Commit(Guid smartTransactionId)
        {
            DatabaseClient client;
            if (Clients.TryRemove(smartTransactionId, out client))
            {
                client.CommitSmartTransaction();
                client.Dispose();
            }
        }

        public static void Rollback(Guid smartTransactionId)
        {
            DatabaseClient client;
            if (Clients.TryRemove(smartTransactionId, out client))
            {
                client.RollbackSmartTransaction();
                client.Dispose();
            }
        }
    }
}
