using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace GalraNo.iFX.Server.Core
{
    /// <summary>
    /// Calls a service in process: Proxy is a new instance of the service, seen through its
    /// contract.
    /// </summary>
    public class InProcService<TService, TContract> : IDisposable
        where TService : TContract, new()
    {
        private readonly TService service;

        /// <summary>
        /// Makes the service; a failure of its constructor comes out as itself.
        /// </summary>
        public InProcService()
        {
            try
            {
                service = new TService();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public TContract Proxy
        {
            get { return service; }
        }

        public void Dispose()
        {
            var disposable = service as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
