using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using GalraNo.iFX.Server.SessionManagement;

namespace GalraNo.iFX.Server.Core
{
    /// <summary>
    /// Marks a service that clients call over the intranet: each call runs in the session that
    /// its SessionId header names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IntranetServiceBehaviorAttribute : Attribute, IServiceBehavior
    {
        public bool Singulate { get; set; }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channel in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpoint in channel.Endpoints)
                {
                    endpoint.DispatchRuntime.MessageInspectors.Add(new SessionInspector());
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        private sealed class SessionInspector : IDispatchMessageInspector
        {
            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                SessionManager.Attach(OperationContext.Current, request.Headers);
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
            }
        }
    }

    /// <summary>
    /// Marks an operation of an intranet service; the flag tells whether the operation takes part
    /// in the caller's transaction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class IntranetOperationBehaviorAttribute : Attribute
    {
        public IntranetOperationBehaviorAttribute(bool transactionScopeRequired)
        {
            TransactionScopeRequired = transactionScopeRequired;
        }

        public bool TransactionScopeRequired { get; private set; }
    }

    /// <summary>
    /// Marks a service that other services call in process.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InProcServiceBehaviorAttribute : Attribute
    {
    }
}
