namespace GalraNo.iFX.Server.Core
{
    /// <summary>
    /// Calls a service in process whose messages carry streams: in process the stream is handed
    /// over as it is, so this is the plain in-process call.
    /// </summary>
    public class InProcServiceStreamed<TService, TContract> : InProcService<TService, TContract>
        where TService : TContract, new()
    {
    }
}
