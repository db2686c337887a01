using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.SessionManagement;
using GalraNo.ServiceHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's own composition on a free loopback port, with a fresh database made from db/ and
/// the rows of seed.sql; clients call it as the mobile app does, naming their session.
/// </summary>
public sealed class Host : IDisposable
{
    private readonly ServiceHosts hosts;

    public Host()
    {
        File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tests.db"));
        string seed = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.sql"));
        using (var db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
        {
            db.ExecuteNonQuery(seed);
        }

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
        hosts = new ServiceHosts(BaseAddress);
    }

    public Uri BaseAddress { get; private set; }

    /// <summary>
    /// Calls a service through a WCF client channel, with the SessionId header of the session.
    /// </summary>
    public TResult Call<TContract, TResult>(Guid session, Func<TContract, TResult> call)
    {
        return Call(typeof(TContract).Name.Substring(1), session, call);
    }

    /// <summary>
    /// Calls the service of the given name, for contracts not named after their service.
    /// </summary>
    public TResult Call<TContract, TResult>(string name, Guid session, Func<TContract, TResult> call)
    {
        var binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8), new PlainHttpTransport()) { SendTimeout = ServiceHosts.Binding().SendTimeout };
        var factory = new ChannelFactory<TContract>(binding, new EndpointAddress(new Uri(BaseAddress, name)));
        TContract channel = factory.CreateChannel();
        try
        {
            using (new OperationContextScope((IContextChannel)channel))
            {
                OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(SessionManager.HeaderName, SessionManager.HeaderNamespace, session));
                return call(channel);
            }
        }
        finally
        {
            ((IClientChannel)channel).Abort();
            factory.Abort();
        }
    }

    public void Call<TContract>(Guid session, Action<TContract> call)
    {
        Call<TContract, bool>(session, c => { call(c); return true; });
    }

    public void Execute(string sql)
    {
        using (var db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
        {
            db.ExecuteNonQuery(sql);
        }
    }

    public object Scalar(string sql)
    {
        using (var db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
        {
            return db.CreateDBCommand(sql).ExecuteScalar();
        }
    }

    public void Dispose()
    {
        hosts.Dispose();
    }
}

[CollectionDefinition("host")]
public class HostCollection : ICollectionFixture<Host>
{
}
