using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using GalraNo.Contract.Mobile.ApplicationInfo;
using GalraNo.Contract.Mobile.Appointments;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Mobile.UserSettings;
using GalraNo.DataAccess.Appointments;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.DataAccess.DiagnosisMaster;
using GalraNo.Manager.Mobile.ApplicationInfo;
using GalraNo.Manager.Mobile.Appointments;
using GalraNo.Manager.Mobile.UserSecurity;
using GalraNo.Manager.Mobile.UserSettings;

namespace GalraNo.ServiceHost
{
    /// <summary>
    /// The host's composition: one WCF service host with a BasicHttpBinding endpoint for each
    /// service of the build, at the base address plus the service's name.
    /// </summary>
    public sealed class ServiceHosts : IDisposable
    {
        /// <summary>
        /// Each hosted service: its class and the contract its endpoint serves.
        /// </summary>
        public static readonly Type[][] Services =
        {
            new[] { typeof(ApplicationInfoManager), typeof(IApplicationInfoManager) },
            new[] { typeof(UserSecurityManager), typeof(IUserSecurityManager) },
            new[] { typeof(UserSettingsManager), typeof(IUserSettingsManager) },
            new[] { typeof(AppointmentsManager), typeof(IAppointmentsManager) },
            new[] { typeof(DiagnosisMasterDataAccess), typeof(IDiagnosisMasterDataAccess) },
            new[] { typeof(EventsDataAccess), typeof(IEventsDataAccess) },
            new[] { typeof(ResourcesDataAccess), typeof(IResourcesDataAccess) },
            new[] { typeof(PatientEmailDataAccess), typeof(IPatientEmailGet) },
            new[] { typeof(PatientEquipmentReportDataAccess), typeof(IPatientEquipmentReportGet) },
            new[] { typeof(PatientExtendedDataAccess), typeof(IPatientExtendedGet) },
            new[] { typeof(PatientHistoriesDataAccess), typeof(IPatientHistoriesGet) },
            new[] { typeof(PatientOrderDataAccess), typeof(IPatientOrderGet) },
            new[] { typeof(PatientReportDataAccess), typeof(IPatientReportGet) },
            new[] { typeof(PatientVitalSignsDataAccess), typeof(IPatientVitalSignsDataAccess) },
            new[] { typeof(TemplateAuditDataAccess), typeof(ITemplateAuditGet) },
        };

        private readonly List<System.ServiceModel.ServiceHost> hosts = new List<System.ServiceModel.ServiceHost>();

        public ServiceHosts(Uri baseAddress)
        {
            // Mono's ServiceHost leaves an ambient transaction on the thread that opens it, which
            // would swallow that thread's later database writes; so the hosts open on a thread of
            // their own.
            Exception failure = null;
            var opener = new Thread(() =>
            {
                try
                {
                    Open(baseAddress);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            opener.Start();
            opener.Join();
            if (failure != null)
            {
                Dispose();
                throw failure;
            }
        }

        private void Open(Uri baseAddress)
        {
            foreach (Type[] service in Services)
            {
                var address = new Uri(baseAddress, service[0].Name);
                var host = new System.ServiceModel.ServiceHost(service[0], address);
                host.AddServiceEndpoint(service[1], Binding(), string.Empty);
                host.Open();
                hosts.Add(host);
                Addresses.Add(address);
            }
        }

        public List<Uri> Addresses { get; } = new List<Uri>();

        /// <summary>
        /// The binding of every endpoint, for the services and their clients alike.
        /// </summary>
        public static BasicHttpBinding Binding()
        {
            return new BasicHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024 };
        }

        public void Dispose()
        {
            foreach (System.ServiceModel.ServiceHost host in hosts)
            {
                host.Close();
            }
        }
    }
}
