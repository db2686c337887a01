using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using GalraNo.Contract.Mobile.ApplicationInfo;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.MedicationMaster;
using GalraNo.Contract.Mobile.PersonLookup;
using GalraNo.Contract.Mobile.PhoneCalls;
using GalraNo.Contract.Mobile.Appointments;
using GalraNo.Contract.Mobile.ClinicalTasking;
using GalraNo.Contract.Mobile.ElectronicContentLib;
using GalraNo.Contract.Mobile.ProviderDashboard;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Mobile.UserSettings;
using GalraNo.Contract.ProcedureMaster;
using GalraNo.Contract.AllergyMaster;
using GalraNo.Contract.ErxRefills;
using GalraNo.DataAccess.Appointments;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.DataAccess.DiagnosisMaster;
using GalraNo.DataAccess.ICS;
using GalraNo.DataAccess.Erx;
using GalraNo.Engine.DrugUtilizationReview;
using GalraNo.Engine.ProcedureCharge;
using GalraNo.Engine.Erx;
using GalraNo.Engine.Pharmacies;
using GalraNo.Engine.Mobile.FavoriteMedicationSearch;
using GalraNo.Engine.Mobile.StandardMedicationSearch;
using GalraNo.Engine.ServiceItem;
using GalraNo.Manager.Mobile.ApplicationInfo;
using GalraNo.Manager.Mobile.Appointments;
using GalraNo.Manager.Mobile.PatientProcedure;
using GalraNo.Manager.Mobile.ClinicalChart;
using GalraNo.Manager.Mobile.PatientDiagnosis;
using GalraNo.Manager.Mobile.PatientAllergy;
using GalraNo.Manager.Mobile.AllergyMaster;
using GalraNo.Manager.Mobile.ErxRefills;
using GalraNo.Manager.Mobile.PatientMedication;
using GalraNo.Manager.Mobile.MedicationMaster;
using GalraNo.Manager.Mobile.Orders.Ordering;
using GalraNo.Manager.Mobile.Orders.Resulting;
using GalraNo.Contract.Orders.Ordering;
using GalraNo.Contract.Common.Resulting;
using GalraNo.Manager.Mobile.PersonLookup;
using GalraNo.Manager.Mobile.PhoneCalls;
using GalraNo.Manager.Mobile.ProcedureMaster;
using GalraNo.Manager.Mobile.ClinicalTasking;
using GalraNo.Manager.Mobile.ElectronicContentLib;
using GalraNo.Manager.Mobile.ProviderDashboard;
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
            new[] { typeof(PersonLookupManager), typeof(IPersonLookupManager) },
            new[] { typeof(ClinicalTaskingManager), typeof(IClinicalTaskingManager) },
            new[] { typeof(ProviderDashboardManager), typeof(IProviderDashboardManager) },
            new[] { typeof(MedicationMasterManager), typeof(IMedicationMasterManager) },
            new[] { typeof(ClinicalChartManager), typeof(IClinicalChartManager) },
            new[] { typeof(PatientOrderManager), typeof(IPatientOrderManager) },
            new[] { typeof(PatientResultManager), typeof(IPatientResultManager) },
            new[] { typeof(PatientHistoryManager), typeof(IPatientHistoryManager) },
            new[] { typeof(PatientDiagnosisManager), typeof(IPatientDiagnosisManager) },
            new[] { typeof(PatientAllergyManager), typeof(IPatientAllergyManager) },
            new[] { typeof(AllergyMasterManager), typeof(IAllergyMasterManager) },
            new[] { typeof(PatientProcedureManager), typeof(IPatientProcedureManager) },
            new[] { typeof(ErxRefillManager), typeof(IErxRefillManager) },
            new[] { typeof(PatientMedicationManager), typeof(IPatientMedicationManager) },
            new[] { typeof(ElectronicContentLibManager), typeof(IElectronicContentLibManager) },
            new[] { typeof(PhoneCallManager), typeof(IPhoneCallManager) },
            new[] { typeof(ProcedureMasterManager), typeof(IProcedureMasterManager) },
            new[] { typeof(DiagnosisMasterDataAccess), typeof(IDiagnosisMasterDataAccess) },
            new[] { typeof(EventsDataAccess), typeof(IEventsDataAccess) },
            new[] { typeof(ResourcesDataAccess), typeof(IResourcesDataAccess) },
            new[] { typeof(BatchDataAccess), typeof(IBatchDataAccess) },
            new[] { typeof(DocumentDataAccess), typeof(IDocumentDataAccess) },
            new[] { typeof(DocumentMasterDataAccess), typeof(IDocumentMasterDataAccess) },
            new[] { typeof(IndexValueDataAccess), typeof(IIndexValueDataAccess) },
            new[] { typeof(PageDataAccess), typeof(IPageDataAccess) },
            new[] { typeof(Rules), typeof(IRules) },
            new[] { typeof(StandardMedicationSearchEngine), typeof(IStandardMedicationSearchEngine) },
            new[] { typeof(FavoriteMedicationSearchEngine), typeof(IFavoriteMedicationSearchEngine) },
            new[] { typeof(PatientEmailDataAccess), typeof(IPatientEmailGet) },
            new[] { typeof(PatientEquipmentReportDataAccess), typeof(IPatientEquipmentReportGet) },
            new[] { typeof(PatientExtendedDataAccess), typeof(IPatientExtendedGet) },
            new[] { typeof(PatientHistoriesDataAccess), typeof(IPatientHistoriesGet) },
            new[] { typeof(PatientOrderDataAccess), typeof(IPatientOrderGet) },
            new[] { typeof(PatientReportDataAccess), typeof(IPatientReportGet) },
            new[] { typeof(PatientVitalSignsDataAccess), typeof(IPatientVitalSignsDataAccess) },
            new[] { typeof(TemplateAuditDataAccess), typeof(ITemplateAuditGet) },
            new[] { typeof(DrugUtilizationReviewEngine), typeof(IDrugUtilizationReviewEngine) },
            new[] { typeof(ServiceItemEngine), typeof(IServiceItemEngine) },
            new[] { typeof(ProcedureChargeEngine), typeof(IProcedureChargeEngine) },
            new[] { typeof(PatientProcedureDataAccess), typeof(IPatientProcedureGet) },
            new[] { typeof(PharmacyEngine), typeof(IPharmacyEngine) },
            new[] { typeof(ErxEngine), typeof(IErxEngine) },
            new[] { typeof(RefillEngine), typeof(IRefillEngine) },
            new[] { typeof(ErxDataAccess), typeof(IErxDataAccess) },
        };

        private readonly List<System.ServiceModel.ServiceHost> hosts = new List<System.ServiceModel.ServiceHost>();

        public ServiceHosts(Uri baseAddress)
        {
            // Under Mono each open host keeps two thread-pool threads waiting for requests, and a
            // call waits for a free one; so the pool is made large enough before the hosts open.
            // The pool's ceiling (a hundred threads a core) is raised first where it is lower, or
            // the floor would not be taken.
            int workers, ports;
            ThreadPool.GetMaxThreads(out workers, out ports);
            ThreadPool.SetMaxThreads(Math.Max(workers, Services.Length * 4), Math.Max(ports, Services.Length * 4));
            ThreadPool.GetMinThreads(out workers, out ports);
            ThreadPool.SetMinThreads(Math.Max(workers, Services.Length * 4), Math.Max(ports, Services.Length * 4));
            GrowThreadPool(Services.Length * 3);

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

        /// <summary>
        /// Starts the given number of pool threads. Mono's pool takes a new floor only as it
        /// measures work done, and while its threads are all busy it adds one at a time: at most
        /// ten a second, and only as work is queued or, every half second or (with the processors
        /// busy) minutes apart, by its monitor.
        /// </summary>
        private static void GrowThreadPool(int threads)
        {
            // Bursts of short work let the pool take the floor set above as its working limit.
            for (int round = 0; round < 10; round++)
            {
                var done = new CountdownEvent(100);
                for (int i = 0; i < 100; i++)
                {
                    ThreadPool.QueueUserWorkItem(state => done.Signal());
                }

                done.Wait();
                Thread.Sleep(20);
            }

            var release = new ManualResetEvent(false);
            int started = 0;
            for (int i = 0; i < threads; i++)
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Interlocked.Increment(ref started);
                    release.WaitOne();
                });
            }

            // Each item queued lets the pool try to start one more thread.
            while (Volatile.Read(ref started) < threads)
            {
                Thread.Sleep(50);
                ThreadPool.QueueUserWorkItem(state => { });
            }

            release.Set();
        }

        private void Open(Uri baseAddress)
        {
            foreach (Type[] service in Services)
            {
                var address = new Uri(baseAddress, service[0].Name);
                var host = new System.ServiceModel.ServiceHost(service[0], address);
                host.AddServiceEndpoint(service[1], Binding(), string.Empty);
                host.Description.Behaviors.Find<ServiceDebugBehavior>().HttpHelpPageEnabled = false;
                host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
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
            // A first call waits while Mono's dispatchers of every host come up.
            return new BasicHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024, SendTimeout = TimeSpan.FromMinutes(5) };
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
