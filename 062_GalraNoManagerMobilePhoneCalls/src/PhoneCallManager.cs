/*
 * Saves a phone-call note from a mobile session as a signed EHR document on the patient's unlocked
 * encounter for today, then returns that document as read back from the refreshed chart.
 * SavePhoneCall reloads the documents section of the session's clinical chart and looks up the
 * encounter from the mobile context. It has a generator engine build the document stream and
 * stores it through the EHR document data access. It then reloads the chart again and finds the
 * new entry by the Guid it assigned. The session's ClinicalContext chart is shared state, and it
 * is replaced on both reloads.
 */
#region References

using System;
using System.ServiceModel;
using GalraNo.iFX.Server.Core;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalraNo.Contract.Mobile;
using GalraNo.Contract.Mobile.PhoneCalls;
using GalraNo.Contract.EHR;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.Engine.Mobile.PhoneCallDocumentGenerator;
using GalraNo.Engine.PatientHistory;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.DataAccess.ECLPatient;

#endregion

namespace GalraNo.Manager.Mobile.PhoneCalls
{
    [IntranetServiceBehavior(Singulate = true)]
    public class PhoneCallManager : ServiceBase, IPhoneCallManager
    {
        #region IDisposable

        // ReSharper disable RedundantOverridenMember
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // The Disposed check lets repeated Dispose calls reach the base class only while it is
            // still undisposed.
            if (!(Disposed))
                base.Dispose();
        }
       #endregion
        /// <summary>
        /// This is both the prefix of each new description and the substring used to count earlier
        /// phone-call documents on the same encounter.
        /// </summary>
        const string documentDescription = "MobilePhoneCall";
        /// <summary>
        /// Save Phone Call
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public EHRPatientDocument SavePhoneCall(string content)
        {
            // The documents section is refreshed before the count below, so documents saved by
            // earlier calls are included.
            ClinicalChartDataAccess dataAccess = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart = (dataAccess.GetClinicalChart(
                Session.GetContext<ClinicalContext>().Chart, ChartSection.Documents));

            //The problem is that the mobile context provider location and encounter aren't aligned.
            ClinicalChart preAdmittedClinicalChart = Session.GetContext<ClinicalContext>().Chart;
            PatientEncounter enc = null;
            // The encounter comes from the mobile context's person, provider and location, while
            // the document generator below uses the encounter's own LocationId.
            using (var svc = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
                enc = svc.Proxy.GetUnlockedEncounterForToday(this.Session.GetContext<MobileContext>().PersonId,
                                Session.GetContext<MobileContext>().ProviderId,
                                Session.GetContext<MobileContext>().LocationId,
                                true,
                                Guid.Empty);
            // Nothing is generated or saved when either the encounter or the chart is missing, and
            // the caller receives null.
            if (enc == null || preAdmittedClinicalChart == null)
            {
                return null;
            }
           
             #region EHR Engine
            // The Guid is assigned here so the same document can be found again in the chart
            // reloaded after the save.
            Guid fileId = Guid.NewGuid();
            using (var ehrEngine = new InProcService<PhoneCallDocumentGeneratorEngine, IPhoneCallDocumentGeneratorEngine>())
            {

                MemoryStream phoneDoc = ehrEngine.Proxy.PreparePhoneCallDocument(Session.User.EnterpriseId,
                    Session.User.PracticeId, enc.LocationId,
                    Session.GetContext<MobileContext>().ProviderId, enc.EncounterId,
                    content, enc, preAdmittedClinicalChart);
                // The description number is the count of matching documents plus one: with two
                // descriptions on this encounter containing "MobilePhoneCall", the new one is
                // "MobilePhoneCall3"; the substring match is case-sensitive.
                using (var svc = new InProcService<EHRDocumentDataAccess, IEHRDocument>())
                {
                    //intDocCount should be the number of existing call document(s) + 1 so that the description would never get falsely appended by numbers
                    int intDocCount = preAdmittedClinicalChart.EhrDocuments.Where(docs => docs.EncounterID == enc.EncounterId && docs.Description.Contains(documentDescription)).Count();
                    // Save to EHR
                    EHRPatientDocument document = new EHRPatientDocument
                    {
                        ID = fileId,
                        EnterpriseID = Session.User.EnterpriseId,
                        PracticeID = Session.User.PracticeId,
                        EncounterID = enc.EncounterId,
                        PersonID = this.Session.GetContext<MobileContext>().PersonId,
                        AppCreatedBy = "Mobile",
                        Description = documentDescription + (intDocCount + 1).ToString(),
                        EncounterTime = enc.EncounterTimestamp,
                        EncounterTimeTz = (short)enc.EncounterTimestampTimeZone
                    };
                    // Phone-call documents are stored already signed, with categories taken from
                    // configuration.
                    document.SignOffStatus = DocumentSignOffStatus.Signed;
                    document.Categories = GetPhoneDocumentCategories();
                    
                    // The document metadata and the generated stream are passed together in a
                    // single save.
                    svc.Proxy.SaveEHRDocument(document, phoneDoc);
                }
            }
            #endregion
            #region Update clinical context
            // The second reload is what makes the saved document visible in the session chart and
            // in the lookup below.
            dataAccess = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart = (dataAccess.GetClinicalChart(
                Session.GetContext<ClinicalContext>().Chart, ChartSection.Documents));
            var ehrDocuments = Session.GetContext<ClinicalContext>().Chart.EhrDocuments;
            // This yields null if the ID is absent from the reloaded chart and throws if more than
            // one document has that ID.
            var doc = (from doc1 in Session.GetContext<ClinicalContext>().Chart.EhrDocuments
                       where (doc1.ID == fileId)
                       select doc1).SingleOrDefault();
            #endregion
            return doc;
        }
        /// <summary>
        /// Get document categories
        /// </summary>
        /// <returns>List of category names</returns>
        private List<string> GetPhoneDocumentCategories()
        {
            // Only the first option matching the current product ID and the key
            // "PhoneDocumentCategories" is used.
            var setting = GalraNo.iFX.Cache.ListCache.Lists.ConfigOptions.Where(opt => opt.AppName == Session.ProductId.ToString() && opt.KeyName == "PhoneDocumentCategories").FirstOrDefault();
            string documentCategories = string.Empty;
            // A missing setting leaves the string empty, so the method returns an empty list.
            if (setting != null)
            {
                documentCategories = setting.OptionValue;
            }
            // For "Phone, Calls,,Notes" the result is ["Phone","Calls","Notes"]; an entry of only
            // spaces survives the split and becomes an empty string after Trim.
            string[] categorySelections = documentCategories.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return categorySelections.Select(category => category.Trim()).ToList();
        }
    }
}
