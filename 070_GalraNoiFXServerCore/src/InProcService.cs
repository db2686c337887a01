using System;

namespace GalraNo.iFX.Server.Core
{
    /// <summary>
    /// Calls a service in process: Proxy is a new instance of the service, seen through its
    /// contract.
    /// </summary>
    public class InProcService<TService, TContract> : IDisposable
        where TService : TContract, new()
    {
        private readonly TService service = new TService();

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
