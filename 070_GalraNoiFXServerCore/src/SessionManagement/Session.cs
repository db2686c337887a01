using System;
using System.Collections.Concurrent;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Security;

namespace GalraNo.iFX.Server.SessionManagement
{
    /// <summary>
    /// The state one client keeps between calls: its user, product, time zone and a context
    /// object of each type that the services ask for.
    /// </summary>
    public class Session
    {
        private readonly ConcurrentDictionary<Type, object> contexts = new ConcurrentDictionary<Type, object>();

        public Session(string sessionId)
        {
            SessionId = sessionId;
        }

        public string SessionId { get; private set; }

        public User User { get; set; }

        public SourceApplication ProductId { get; set; }

        public string TimeZone { get; set; }

        public int UserId
        {
            get { return User == null ? 0 : User.UserId; }
        }

        public string EnterpriseId
        {
            get { return User == null ? null : User.EnterpriseId; }
        }

        public string PracticeId
        {
            get { return User == null ? null : User.PracticeId; }
        }

        public T GetContext<T>() where T : new()
        {
            return (T)contexts.GetOrAdd(typeof(T), t => new T());
        }
    }
}
