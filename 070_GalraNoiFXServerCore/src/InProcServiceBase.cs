using GalraNo.iFX.Server.SessionManagement;

namespace GalraNo.iFX.Server.Core
{
    /// <summary>
    /// The base of the services that other services call in process; they see their caller's
    /// session.
    /// </summary>
    public abstract class InProcServiceBase
    {
        protected Session Session
        {
            get { return SessionManager.Current; }
        }

        public void Dispose()
        {
        }
    }
}
