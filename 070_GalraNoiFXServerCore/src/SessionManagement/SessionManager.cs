using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace GalraNo.iFX.Server.SessionManagement
{
    /// <summary>
    /// Keeps one Session per id. A client names its session with the SOAP header SessionId on each
    /// call; the service behaviour makes that session current for the call.
    /// </summary>
    public static class SessionManager
    {
        public const string HeaderName = "SessionId";
        public const string HeaderNamespace = "http://www.services.example";

        private static readonly ConcurrentDictionary<string, Session> Sessions = new ConcurrentDictionary<string, Session>();

        [ThreadStatic]
        private static Session inProcess;

        /// <summary>
        /// The session of the call in progress: the one the service behaviour attached to the
        /// call, else the one its SessionId header names; outside a call, this thread's own.
        /// </summary>
        public static Session Current
        {
            get
            {
                OperationContext call = OperationContext.Current;
                if (call == null)
                {
                    return inProcess ?? (inProcess = FromMessage(null));
                }

                CallSession attached = call.Extensions.Find<CallSession>();
                return attached != null ? attached.Session : FromMessage(call.IncomingMessageHeaders);
            }
        }

        /// <summary>
        /// Makes the session that the message's header names the current one of the call.
        /// </summary>
        public static void Attach(OperationContext call, MessageHeaders headers)
        {
            call.Extensions.Add(new CallSession { Session = FromMessage(headers) });
        }

        public static Session FromMessage(MessageHeaders headers)
        {
            int index = headers == null ? -1 : headers.FindHeader(HeaderName, HeaderNamespace);
            string id = index < 0 ? Guid.NewGuid().ToString() : headers.GetHeader<Guid>(index).ToString();
            return Sessions.GetOrAdd(id, i => new Session(i));
        }

        private sealed class CallSession : IExtension<OperationContext>
        {
            public Session Session { get; set; }

            public void Attach(OperationContext owner)
            {
            }

            public void Detach(OperationContext owner)
            {
            }
        }
    }
}
