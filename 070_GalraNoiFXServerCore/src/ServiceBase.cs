using System;
using GalraNo.iFX.Server.SessionManagement;

namespace GalraNo.iFX.Server.Core
{
    /// <summary>
    /// The base of the services a client calls; Session is the caller's session.
    /// </summary>
    public abstract class ServiceBase : IDisposable
    {
        protected bool Disposed { get; private set; }

        protected Session Session
        {
            get { return SessionManager.Current; }
        }

        public virtual void Dispose()
        {
            Disposed = true;
        }
    }
}
