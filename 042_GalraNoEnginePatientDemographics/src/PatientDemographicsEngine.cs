/*
 * Builds a patient demographics record from the clinical chart stored in the caller's session,
 * limited to the session's practice. Get reads the chart's person, the practice's patient row and
 * extended row, and the most recent history entry, and copies their fields onto a new record. It
 * then passes that record to private helpers, which write the age text, the primary care
 * provider's name and the pharmacy details from the shared list cache. Each helper reads fields
 * that Get has already set, so the order of assignments in Get matters. The engine keeps no state
 * of its own between calls.
 */
namespace GalraNo.Engine.PatientDemographics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.EHR;
    using GalraNo.Contract.Pharmacies;
    using GalraNo.iFX.Cache;
    using GalraNo.iFX.Server.Core;

    using Pharmacy = GalraNo.Contract.Pharmacies.Pharmacy;

    /// <summary>
    /// In-process service that answers demographics requests for the patient whose chart is in the
    /// current session; everything it reads comes from the session context or ListCache.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientDemographicsEngine : InProcServiceBase, IPatientDemographicsEngine
    {
        #region Constants

        /// <summary>
        /// The age that a patient is considered Pediatric
        /// </summary>
        private const int PEDIATRIC_AGE = 18;
        #endregion

        #region IPatientDemographics Members

        /// <summary>
        /// The personId argument is only written to the trace log; the data always comes from the
        /// chart in the session context. Missing patient, extended or history rows leave their
        /// fields at default values instead of failing.
        /// </summary>
        public PatientDemographics Get(Guid personId)
        {
            Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - person id = '" + personId.ToString() + "'");

            //  get the context out of session
            var chart = Session.GetContext<ClinicalContext>().Chart;

            Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - setting person property");
            // The person is read below without a null check, so the chart must carry a person.
            var person = chart.Person;

            Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - setting patient property");
            // SingleOrDefault throws if the chart holds more than one patient row for this
            // practice. With none it gives null, and the patient fields read below are skipped.
            var patient = chart.Patients.Where(c => c.PracticeId == Session.PracticeId).SingleOrDefault();

            Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - setting patient extended property");
            // The same rule as for the patient row applies: more than one extended row for this
            // practice throws, and none leaves every emergency contact field, the blood type and
            // the allergy flag unset.
            var patientExtended =
                chart.PatientsExtended.Where(c => c.PracticeId == Session.PracticeId).SingleOrDefault();

            var demographics = new GalraNo.Contract.ClinicalChart.PatientDemographics();

            // Get Gravis/Para from most recent prenatalOB flow sheet, if Enterprise Chart = T select on any Practice, else use practice filter
            PatientHistories patientHistory = null;
            if (chart.EnterpriseChart)
            {
                Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - setting patient history property, enterprise chart = true");
                // Left join of histories to encounters. Histories are sorted by their encounter's
                // timestamp, newest first. A history with no matching encounter sorts as
                // DateTime.MinValue, so it is picked only if no history has an encounter. The
                // result is null when the chart has no histories.
                patientHistory = (from ph in chart.Histories
                                        join en in chart.Encounters on ph.EncounterId equals en.EncounterId into temp
                                        select new { ph, temp }
                                       ).SelectMany(c => c.temp.DefaultIfEmpty(),
                                      (c, t) => new { c, t })
                                      .OrderByDescending(t => t.t != null ? t.t.EncounterTimestamp : DateTime.MinValue)
                                      .Select(c => c.c.ph)
                                      .FirstOrDefault();
            }
            else
            {
                Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - setting patient history property, enterprise chart = false");
                // Same newest-encounter pick as above, but only over histories recorded under the
                // session's practice.
                patientHistory = (from ph in chart.Histories
                                        where ph.PracticeId == Session.PracticeId
                                        join en in chart.Encounters on ph.EncounterId equals en.EncounterId into temp
                                        select new { ph, temp }
                                       ).SelectMany(c => c.temp.DefaultIfEmpty(),
                                      (c, t) => new { c, t })
                                      .OrderByDescending(t => t.t != null ? t.t.EncounterTimestamp : DateTime.MinValue)
                                      .Select(c => c.c.ph)
                                      .FirstOrDefault();
            }

            Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - filling out person demographics");

            demographics.AddressLine1 = person.AddressLine1;
            demographics.AddressLine2 = person.AddressLine2;
            demographics.City = person.City;
            demographics.Country = person.Country;
            demographics.DateOfBirth = person.DateOfBirth;
            // FormatCCHITAge also sets AgeInYears and AgeInDays on the record. It has to run after
            // DateOfBirth is copied and before the pediatric check that reads AgeInYears.
            demographics.AgeDisplayString = FormatCCHITAge(demographics);
            // An unset birth date leaves AgeInYears unset. The MinValue test keeps such a patient
            // from being flagged pediatric.
            if (demographics.DateOfBirth > DateTime.MinValue && demographics.AgeInYears < PEDIATRIC_AGE)
            {
                demographics.IsPediatricPatient = true;
            }
            demographics.EmailAddress = person.Email;
            demographics.FirstName = person.FirstName;
            if (patient != null)
                demographics.FirstOfficeDate = patient.FirstOfficeEncounterDate;
            demographics.HomePhone = person.HomePhone;
            demographics.LastName = person.LastName;
            if (patient != null)
                demographics.LastOfficeDate = patient.LastOfficeEncounterDate;
            demographics.MaritalStatus = person.MaritalStatus;
            demographics.MiddleName = person.MiddleName;
            if (patient != null)
                demographics.NextOfficeDate = patient.NextOfficeEncounterDate;
            demographics.OtherId = person.OtherIdNumber;
            demographics.PersonId = person.PersonId;
            demographics.PersonNumber = person.PersonNbr;
            demographics.Race = person.Race;
            demographics.Sex = person.Sex;
            demographics.SSN = person.Ssn;
            demographics.State = person.State;
            demographics.Zip = person.Zip;

            // Handle the patient extended.
            if (patientExtended != null)
            {
                Core.Logging.Logger.Trace(
                    "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                    "PatientDemographicsEngine.Get - filling out patient extended demographics");
                demographics.BloodType = patientExtended.BloodType;
                demographics.EmergencyContactAddressLine1 = patientExtended.EmergencyAddress1;
                demographics.EmergencyContactAddressLine2 = patientExtended.EmergencyAddress2;
                demographics.EmergencyContactAltPhone = patientExtended.EmergencyAlternatePhone;
                demographics.EmergencyContactAltPhoneDesc = patientExtended.EmergencyAlternateDescription;
                demographics.EmergencyContactCity = patientExtended.EmergencyCity;
                demographics.EmergencyContactFirstName = patientExtended.EmergencyFirstName;
                demographics.EmergencyContactLastName = patientExtended.EmergencyLastName;
                demographics.EmergencyContactPhone = patientExtended.EmergencyPhone;
                demographics.EmergencyContactRelation = patientExtended.EmergencyRelation;
                demographics.EmergencyContactState = patientExtended.EmergencyState;
                demographics.EmergencyContactZip = patientExtended.EmergencyZip;
                demographics.NoKnownAllergies = patientExtended.NoAllergies;
            }

            Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - setting primary care provider information");
            // The id has to be on the record before SetPrimacyCareProvider runs, because that
            // method looks up the name from it.
            demographics.PrimaryCareProviderId = person.PrimaryCareProviderId;
            SetPrimacyCareProvider(demographics);

            Core.Logging.Logger.Trace(
                "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                "PatientDemographicsEngine.Get - setting pharmacy information");
            if (patient != null)
            {
                // Without a patient row both pharmacy ids stay unset, so SetPharmacyList finds
                // nothing to look up.
                demographics.PrimaryPharmacyId = patient.PharmacyCode1Id;
                demographics.SecondaryPharmacyId = patient.PharmacyCode2Id;
            }
            SetPharmacyList(demographics);

            //  if female add the history specific information.
            if (string.Compare(demographics.Sex, "F", true) == 0 && patientHistory != null)
            {
                Core.Logging.Logger.Trace(
                    "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                    "PatientDemographicsEngine.Get - setting female specific demopgrahics from Histories_");
                demographics.Gravid = patientHistory.Gravid;
                demographics.LivingChildren = patientHistory.LivingChildren;
                demographics.Menopausal = patientHistory.Menopausal;
                // Parity is the sum of term, preterm and abortion counts, for example 2 + 1 + 1 =
                // 4.
                demographics.Parity = patientHistory.ParaTerm + patientHistory.ParaPreterm + patientHistory.ParaAbortion;
                // SingleOrDefault gives the default timestamp when the history's encounter is not
                // in the chart, and throws if more than one encounter has that id.
                demographics.PregnancyEncounterDate = (from en in chart.Encounters
                                                       where en.EncounterId == patientHistory.EncounterId
                                                       select en.EncounterTimestamp).SingleOrDefault();
                demographics.PregnancyStatus = patientHistory.PregnancyStatus;
            }
            return demographics;
        }

        /// <summary>
        /// Returns the age text and sets AgeInYears and AgeInDays as side effects. An unset birth
        /// date returns an empty string and sets neither.
        /// </summary>
        private string FormatCCHITAge(PatientDemographics demographics)
        {
            Core.Logging.Logger.Trace(
                    "Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                    "PatientDemographicsEngine.FormatCCHITAge - formatting CCHIT 2011 date of birth string");

            string age = string.Empty;
            DateTime now;
            int months, days, years;

            if (demographics.DateOfBirth > DateTime.MinValue)
            {
                now = DateTime.Now;
                // Whole calendar months between the birth month and this month, ignoring days. For
                // example, someone born on the 20th, with today being the 5th of the 39th month
                // after the birth month, gets 39 here.
                months = ((12 * (now.Year - demographics.DateOfBirth.Year)) + now.Month) - demographics.DateOfBirth.Month;
                // If this month's day has not reached the birthday's day, the last month is not
                // complete, so one month comes off and the days are counted from the birthday
                // through the end of the previous month, then on into the current month.
                if (now.Day < demographics.DateOfBirth.Day)
                {
                    months--;
                    // Days left in the previous month plus days into the current month. In the
                    // example above: 31 - 20 + 5 = 16 days, with 38 months. A previous month
                    // shorter than the birthday's day counts as ending on that day.
                    days = Math.Max(DateTime.DaysInMonth(now.AddMonths(-1).Year, now.AddMonths(-1).Month), demographics.DateOfBirth.Day) - demographics.DateOfBirth.Day + now.Day;
                }
                else
                    days = now.Day - demographics.DateOfBirth.Day;

                // Splitting the months, 38 becomes 3 years and 2 months, which formats as "3"
                // YearsAbb " 2" MonthsAbb. No days are added, because years is not below 3.
                years = months / 12;
                months = months - (years * 12);

                demographics.AgeInYears = years;
                // AgeInDays is the exact count of elapsed days, measured separately from the
                // calendar arithmetic above.
                demographics.AgeInDays = DateTime.Now.Subtract(demographics.DateOfBirth).Days;
                // From 3 years with leftover months, the text is years then months.
                if (years >= 3 && months > 0)
                    age = string.Format("{0}{1} {2}{3}", years, Demographics.YearsAbb, months, months == 1 ? Demographics.MonthAbb : Demographics.MonthsAbb);
                else if (years <= 3 && years > 0)
                {
                    // For 1 or 2 years, and for exactly 3 years with no leftover months, this
                    // condition always holds, so age is shown as total months. For example, 1 year
                    // 5 months gives "17" MonthsAbb, and exactly 3 years gives "36" MonthsAbb.
                    if (months > 0 && years <= 2 || (months == 0 && years <= 3))
                        age = string.Format("{0}{1}", (years * 12) + months, Demographics.MonthsAbb);
                }
                else
                {
                    // Reached when years is 0, or when years is above 3 with no leftover months.
                    // Under one year with no whole months, age stays empty until days are
                    // appended.
                    if (years >= 3)
                        age = string.Format("{0}{1}", years, Demographics.YearsAbb);
                    else if (months > 0)
                        age = string.Format("{0}{1}", months, months == 1 ? Demographics.MonthAbb : Demographics.MonthsAbb);
                }

                // Days are appended only under 3 years, with no space before them. A single day is
                // shown only when no whole month has passed, so a 10-day-old reads as "10"
                // DaysAbb.
                if (days > 1 && years < 3)
                    age += string.Format("{0}{1}", days, Demographics.DaysAbb);
                else if (days == 1 && months == 0 && years == 0)
                    age += string.Format("{0}{1}", 1, Demographics.DayAbb);
            }
            return age;
        }

        /// <summary>
        /// An empty provider id leaves the name unset. Otherwise Single throws unless exactly one
        /// cached provider has that id.
        /// </summary>
        private void SetPrimacyCareProvider(PatientDemographics demographics)
        {
            if (demographics.PrimaryCareProviderId != Guid.Empty)
                demographics.PrimaryCareProvider =
                    ListCache.Lists.Providers.Where(pl => pl.ProviderId == demographics.PrimaryCareProviderId).Single().Description;
        }

        /// <summary>
        /// Copies cached pharmacy rows for the primary and secondary ids onto contract Pharmacy
        /// objects. When both ids are empty, PharmacyList is left as it was.
        /// </summary>
        private void SetPharmacyList(PatientDemographics demographics)
        {
            iFX.Cache.Pharmacy[] phanmacies;
            List<Pharmacy> phancyList;
            Pharmacy ph;

            List<Guid> pharmacyIdList = new System.Collections.Generic.List<Guid>();


            if (demographics.PrimaryPharmacyId != Guid.Empty)
                pharmacyIdList.Add(demographics.PrimaryPharmacyId);
            if (demographics.SecondaryPharmacyId != Guid.Empty)
                pharmacyIdList.Add(demographics.SecondaryPharmacyId);

            if (pharmacyIdList.Count > 0)
            {
                // The result keeps the cache's order, not primary-then-secondary. An id missing
                // from the cache is silently dropped, and equal primary and secondary ids yield
                // one pharmacy.
                phanmacies = ListCache.Lists.Pharmacies.Where(pl => pharmacyIdList.Contains(pl.PharmacyId)).ToArray();
                phancyList = new List<Pharmacy>();
                foreach (iFX.Cache.Pharmacy pl in phanmacies)
                {
                    // A new contract object per cached row, so the returned list holds no
                    // references to cache entries.
                    ph = new Pharmacy();
                    ph.AddressLine1 = pl.AddressLine1;
                    ph.AddressLine2 = pl.AddressLine2;
                    ph.City = pl.City;
                    ph.Fax = pl.Fax;
                    ph.Name = pl.Name;
                    ph.PharmacyId = pl.PharmacyId;
                    ph.PhoneNumber = pl.Phone;
                    ph.AlternatePhoneNumber = pl.AlternatePhone;
                    ph.AlternatePhoneNumberDescription = pl.AltPhoneDesc;
                    ph.State = pl.State;
                    ph.Zip = pl.Zip;
                    phancyList.Add(ph);
                }
                demographics.PharmacyList = phancyList;
            }
        }
        #endregion
    }
}
