/*
 * Assembles a ClinicalChart by calling one in-process data access service per chart section and
 * copying each result onto the chart. Load seeds a chart with the person id and the
 * EnterpriseChart preference, asks ActiveModulesDataAccess whether another session is editing,
 * then fills every section through GetClinicalChart and records how long it all took.
 * GetClinicalChart can also be called on its own to refresh chosen sections: for each set
 * ChartSection bit it opens a service proxy, makes its calls and disposes it. Sections whose bit
 * is clear keep the values the chart already had.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using GalraNo.DataAccess.ECLPatient;
using GalraNo.DataAccess.Persons;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Builds a patient's clinical chart from the chart-section data access services: the whole
    /// chart on Load, chosen sections on GetClinicalChart.
    /// </summary>
    [InProcServiceBehavior]
    public class ClinicalChartDataAccess : InProcServiceBase, IClinicalChartDataAccess
    {
        /// <summary>
        /// The user preference that opens charts across the whole enterprise instead of one
        /// practice.
        /// </summary>
        private const string EnterpriseChartPreference = "EnterpriseChart";

        /// <summary>
        /// Loads every section of the person's chart. The user's EnterpriseChart preference in
        /// the enterprise and practice decides whether all practices' records are read.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public GalraNo.Contract.ClinicalChart.ClinicalChart Load(Guid personId, string enterpriseId, string practiceId, string userId)
        {
            // Started first, so LoadingTime covers the preference lookup and the edit-lock check
            // as well as the section reads.
            var watch = Stopwatch.StartNew();
            // The preference defaults to false. int.Parse throws a FormatException for a user id
            // that is not an integer, before any section is read.
            var chart = new GalraNo.Contract.ClinicalChart.ClinicalChart
            {
                Person = new GalraNo.Contract.Persons.Person { PersonId = personId },
                EnterpriseChart = PreferenceHelper.GetUserPreference<bool>(false, EnterpriseChartPreference, enterpriseId, practiceId, int.Parse(userId))
            };
            using (var activeModules = new InProcService<ActiveModulesDataAccess, IActiveModules>())
            {
                // True when an active_modules row for this person belongs to a session other than
                // the current one.
                chart.ReadOnlyMode = activeModules.Proxy.ReadOnlyMode(personId);
            }
            // GetClinicalChart fills and returns the same instance it is given.
            chart = GetClinicalChart(chart, ChartSection.All);
            chart.LoadingTime = watch.Elapsed;
            return chart;
        }

        /// <summary>
        /// Reads the named sections of the chart's person again and puts them in the chart.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public GalraNo.Contract.ClinicalChart.ClinicalChart GetClinicalChart(GalraNo.Contract.ClinicalChart.ClinicalChart chart, ChartSection chartSection)
        {
            // Both values are captured before the Person section replaces chart.Person. The later
            // sections therefore keep querying the requested person id even if the service returns
            // a different object. chart.Person must already be non-null here.
            Guid personId = chart.Person.PersonId;
            bool enterpriseChart = chart.EnterpriseChart;

            // Each section is read only when its bit is set. For example, Person | Allergies
            // refreshes those two and leaves every other chart property untouched.
            if ((chartSection & ChartSection.Person) != 0)
            {
                using (var srv = new InProcService<PersonDataAccess, IPersonGet>())
                    chart.Person = srv.Proxy.Get(personId);
            }
            if ((chartSection & ChartSection.Patient) != 0)
            {
                // The Patient bit fills three lists: patient records, extended patient data and
                // histories.
                using (var srv = new InProcService<PatientDataAccess, IPatientGet>())
                    chart.Patients = srv.Proxy.Get(personId, enterpriseChart).Values.ToList();
                using (var srv = new InProcService<PatientExtendedDataAccess, IPatientExtendedGet>())
                    chart.PatientsExtended = srv.Proxy.Get(personId, enterpriseChart).Values.ToList();
                using (var srv = new InProcService<PatientHistoriesDataAccess, IPatientHistoriesGet>())
                    chart.Histories = srv.Proxy.Get(personId, enterpriseChart).Values.ToList();
            }
            if ((chartSection & ChartSection.Encounters) != 0)
            {
                using (var srv = new InProcService<EncounterHistoryDataAccess, IEncounterHistoryGet>())
                    chart.Encounters = srv.Proxy.GetHistory(personId, enterpriseChart).Values.ToList();
            }
            if ((chartSection & ChartSection.Allergies) != 0)
            {
                using (var srv = new InProcService<PatientAllergyDataAccess, IPatientAllergyGet>())
                    chart.Allergies = srv.Proxy.Get(personId, enterpriseChart, Guid.Empty).Values.ToList();
            }
            if ((chartSection & ChartSection.Diagnosis) != 0)
            {
                using (var srv = new InProcService<PatientDiagnosisDataAccess, IPatientDiagnosisGet>())
                    chart.Diagnosis = srv.Proxy.Get(personId, enterpriseChart, Guid.Empty).Values.ToList();
            }
            if ((chartSection & ChartSection.Procedures) != 0)
            {
                using (var srv = new InProcService<PatientProcedureDataAccess, IPatientProcedureGet>())
                    chart.Procedures = srv.Proxy.Get(personId, enterpriseChart, Guid.Empty).Values.ToList();
            }
            if ((chartSection & ChartSection.Medications) != 0)
            {
                using (var srv = new InProcService<PatientMedicationDataAccess, IPatientMedicationGet>())
                    chart.Medications = srv.Proxy.Get(personId, enterpriseChart).Values.ToList();
            }
            if ((chartSection & ChartSection.Orders) != 0)
            {
                // The Orders bit also loads the order results.
                using (var srv = new InProcService<PatientOrderDataAccess, IPatientOrderGet>())
                    chart.Orders = srv.Proxy.Get(personId, enterpriseChart).Values.ToList();
                using (var srv = new InProcService<PatientResultDataAccess, IPatientResultGet>())
                    chart.OrderResults = srv.Proxy.Get(personId, enterpriseChart).Values.ToList();
            }
            if ((chartSection & ChartSection.Templates) != 0)
            {
                // The Templates bit loads only the latest vital signs, which take no
                // enterpriseChart argument.
                using (var srv = new InProcService<PatientVitalSignsDataAccess, IPatientVitalSignsDataAccess>())
                    chart.LatestVitalSigns = srv.Proxy.GetLatestVitalSigns(personId);
            }

            // The EHR documents and images of the whole enterprise chart, or of the session's
            // practice only.
            if ((chartSection & ChartSection.EhrImages) != 0)
            {
                using (var srv = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
                    chart.EhrImages = (enterpriseChart ? srv.Proxy.GetEHRImages(personId) : srv.Proxy.GetEHRImages(personId, Session.EnterpriseId, Session.PracticeId)).ToList();
            }
            if ((chartSection & ChartSection.EhrDocuments) != 0)
            {
                // Each ECL block opens its own proxy, so asking for images and documents together
                // creates separate service instances.
                using (var srv = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
                    chart.EhrDocuments = (enterpriseChart ? srv.Proxy.GetEHRDocs(personId) : srv.Proxy.GetEHRDocs(personId, Session.EnterpriseId, Session.PracticeId)).ToList();
            }
            if ((chartSection & ChartSection.IcsDocuments) != 0)
            {
                // ICS documents pass enterpriseChart to the service itself, instead of choosing an
                // overload here as the two blocks above do.
                using (var srv = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
                    chart.IcsDocuments = srv.Proxy.GetICSDocs(personId, enterpriseChart).ToList();
            }
            return chart;
        }
    }
}
