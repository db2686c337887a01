#region Using Directives

using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Words.Fields;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Persons;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Formatter;
using GalraNo.iFX.Server.Core;
using Aspose.Words;
using NodeType = Aspose.Words.NodeType;

#endregion

namespace GalraNo.Engine.Mobile.PhoneCallDocumentGenerator
{
    [InProcServiceBehavior]
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once UnusedMember.Global
    public class PhoneCallDocumentGeneratorEngine : InProcServiceBase, IPhoneCallDocumentGeneratorEngine
    {
        #region Static variables

        private static string phoneTemplateFileName = "PhoneCallTemplate.doc"; 

        /// <summary>
        /// Each value lands on the merge field at the same position, so this order must match the
        /// indexes GetPageTagValues fills; inserting a tag shifts every later value onto the wrong
        /// field.
        /// </summary>
        private static string[] m_documentTags = new string[]
        {
            "Note",
            "PracticeName",
            "PracticeFullAddress",
            "PracticeCityStateZip",
            "PracticeAddress1",
            "PracticeAddress2",
            "PracticeCity",
            "PracticeState",
            "PracticeZip",
            "PracticeVoice",
            "PracticeVoiceUS",
            "PracticeFax",
            "PracticeFaxUS",
            "LocationName",
            "LocationFullAddress",
            "LocationCityStateZip",
            "LocationAddress1",
            "LocationAddress2",
            "LocationCity",
            "LocationState",
            "LocationZip",
            "LocationVoice",
            "LocationVoiceUS",
            "LocationFax",
            "LocationFaxUS",
            "EncounterNumber",
            "EncounterDate",
            "EncounterTime",
            "EncounterDateTime",
            "ProviderFirstName",
            "ProviderLastName",
            "ProviderMiddleName",
            "ProviderFullName",
            "ProviderDegree",
            "PatientFirstName",
            "PatientLastName",
            "PatientMiddleName",
            "PatientFullName",
            "MedicalRecordNumber"
        };

        #endregion

        #region Interface Implemetnation

        // ReSharper disable once UnusedMember.Global
        public MemoryStream PreparePhoneCallDocument(string enterpriseId, string practiceId, Guid locationId, Guid providerId, Guid encounterId, string note, PatientEncounter encounter, ClinicalChart chart)
        {
            // generate and checken the directories
            var phoneTemplatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PhoneTemplate");
            var outputFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");

            if (!Directory.Exists(phoneTemplatePath))
            {
                throw new ApplicationException(string.Format("The path where the phone call template should be located is missing {0}", phoneTemplatePath));
            }
            if (!Directory.Exists(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
            }

            // path to template must be valid
            var pathToTemplate = Path.Combine(phoneTemplatePath, phoneTemplateFileName);
            // A file named with the practice id prefixed to the template name, e.g.
            // "P01PhoneCallTemplate.doc", overrides the shared template; only when neither exists
            // does this throw.
            if (File.Exists(Path.Combine(phoneTemplatePath, practiceId + phoneTemplateFileName)))
            {
                pathToTemplate = Path.Combine(phoneTemplatePath, practiceId + phoneTemplateFileName);
            }
            else if (!File.Exists(pathToTemplate))
            {
                throw new ApplicationException(string.Format("The template for the phone call document is missing {0}", pathToTemplate));
            }

            // load template
            var license = new Aspose.Words.License();
            // Without a license Aspose.Words runs in evaluation mode and marks the output.
            license.SetLicense(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aspose.Words.lic"));
            var template = new LoadOptions { LoadFormat = LoadFormat.Auto };
            // LoadFormat.Auto detects the format from the content, so a practice template need not
            // be .doc even though the name ends that way.
            var doc = new Document(pathToTemplate, template);
            var fieldNames = doc.MailMerge.GetFieldNames();
            var fieldNames1 = doc.MailMerge.MappedDataFields;

            // mail merge
            doc.MailMerge.Execute(m_documentTags, GetPageTagValues(enterpriseId, practiceId, locationId, providerId, encounterId, note, encounter, chart));
            // Runs after the merge, so date fields are refreshed in the merged document that is
            // saved.
            UpdateDates(doc);
            fieldNames1 = doc.MailMerge.MappedDataFields;

            // save the document
            var outputFile = Path.Combine(outputFolder, Guid.NewGuid().ToString());
            // The stream is returned with its position at the end of the written data; a reader
            // must rewind it first.
            var stream = new MemoryStream();
            // Saved as Word 97-2003 .doc regardless of the template's format.
            doc.Save(stream, SaveFormat.Doc);
            
            return stream;
        }

        #endregion

        #region IServiceBase

        public void Dispose()
        {
        }

        #endregion

        #region Private methods

        // ReSharper disable once AssignNullToNotNullAttribute
        private static string[] GetPageTagValues(string enterpriseId, string practiceId, Guid locationId, Guid providerId, Guid encounterId, string note, PatientEncounter encounter, ClinicalChart chart)
        {
            // SingleOrDefault throws if two entries match and returns null if none do; practice,
            // location and chartPatient are then dereferenced without a null check.
            var practice = ListCache.Lists.Practices.Where(p => { return practiceId == p.PracticeId; }).SingleOrDefault();
            var location = ListCache.Lists.Locations.Where(ll => { return locationId == ll.LocationId; }).SingleOrDefault();
            var chartPatient = chart.Patients.Where(p => { return practiceId == p.PracticeId; }).SingleOrDefault();
            var provider = ListCache.Lists.Providers.Where(p => { return providerId == p.ProviderId; }).SingleOrDefault();

            // the number of tags may grow over time. Instantiate array to the right size. The poor guy that has to add would get index out of range errors fast enough.
            var values = new string[m_documentTags.Length];

            // all indexes listed here in the comment has to exist as document tags in the constant m_documentTags in class PhoneCallDocumentGenerator.cs
            values[0] = note;
            values[1] = practice.PracticeName;
            values[2] = practice.AddressLine1.ToFullAddress(practice.AddressLine2, practice.City, practice.State, practice.ZipCode); // PracticeFullAddress
            values[3] = practice.City.ToCityStateZip(practice.State, practice.ZipCode); //PracticeCityStateZip
            values[4] = practice.AddressLine1;
            values[5] = practice.AddressLine2;
            values[6] = practice.City;
            values[7] = practice.State;
            values[8] = practice.ZipCode;
            values[9] = practice.PhoneNumber;
            values[10] = practice.PhoneNumber.ToUSPhoneNumber(); //PracticeVoiceUS
            values[11] = practice.FaxNumber;
            values[12] = practice.FaxNumber.ToUSPhoneNumber(); //PracticeFaxUS

            values[13] = location.LocationName;
            values[14] = location.AddressLine1.ToFullAddress(location.AddressLine2, location.City, location.State, location.ZipCode); //LocationFullAddress
            values[15] = location.City.ToCityStateZip(location.State, location.ZipCode); // LocationCityStateZip
            values[16] = location.AddressLine1;
            values[17] = location.AddressLine2;
            values[18] = location.City;
            values[19] = location.State;
            values[20] = location.ZipCode;
            values[21] = location.PhoneNumber;
            values[22] = location.PhoneNumber.ToUSPhoneNumber(); // LocationVoiceUS
            values[23] = location.FaxNumber;
            values[24] = location.FaxNumber.ToUSPhoneNumber(); // LocationFaxUS
            
            values[25] = encounter.EncounterNumber.ToString();
            // The MM/dd/yyyy pattern has a fixed order, but ToString without a culture uses the
            // current culture's date separator.
            values[26] = encounter.EncounterTimestamp.Date.ToString("MM/dd/yyyy"); //EncounterDate
            // TimeOfDay is a TimeSpan, so this gives "14:05:00" rather than a clock time with
            // am/pm.
            values[27] = encounter.EncounterTimestamp.TimeOfDay.ToString(); //EncounterTime
            values[28] = encounter.EncounterTimestamp.ToString(); //EncounterDateTime

            // Without a provider the entries 29 to 33 stay null, and the merge fields get no
            // provider text.
            if (null != provider)
            {
                values[29] = provider.FirstName;
                values[30] = provider.LastName;
                values[31] = provider.MiddleName;
                // Degree is appended after a comma only when present, e.g. a full name plus "MD"
                // gives "<full name>, MD", and without a degree no trailing comma is added.
                values[32] = provider.LastName.ToFullName(provider.FirstName, provider.MiddleName) + (!string.IsNullOrEmpty(provider.Degree) ? ", " + provider.Degree : string.Empty); //ProviderFullName
                values[33] = provider.Degree;
            }

            values[34] = chart.Person.FirstName;
            values[35] = chart.Person.LastName;
            values[36] = chart.Person.MiddleName;
            values[37] = chart.Person.LastName.ToFullName(chart.Person.FirstName, chart.Person.MiddleName); //PatientFullName
            values[38] = chartPatient.MedRecNumber;

            return values;
        }

        /// <summary>
        /// Rewrites the shown result of every DATE and TIME field with the current time in the
        /// field's own \@ format, so the saved document shows when it was generated rather than the
        /// value stored in the template.
        /// </summary>
        private static void UpdateDates(Document doc)
        {
            // Get all field starts in the document.
            NodeCollection nodes = doc.GetChildNodes(NodeType.FieldStart, true);

            // Updates the modified date in the document.
            ArrayList dateFields = new ArrayList();
            foreach (FieldStart fieldStart in nodes)
            {
                // Find a DATE or TIME field.
                if (fieldStart.FieldType == FieldType.FieldTime || fieldStart.FieldType == FieldType.FieldDate)
                {
                    Node currentNode = fieldStart;

                    // First gets the type of field code that we are dealing with which is in a field of type run
                    // that is between the FieldStart and FieldSeparator nodes.
                    string fieldCode = "";
                    // The field code can be split over several runs, so all runs up to the
                    // separator are joined before the format is read.
                    while (currentNode.NodeType != NodeType.FieldSeparator)
                    {
                        if (currentNode.NodeType == NodeType.Run)
                            fieldCode += ((Run) currentNode).GetText();
                        currentNode = currentNode.NextSibling;
                    }
                    // Keep track of the separator node so we can delete it
                    // and the result of the field only once for fields that have more than one run
                    // inbetween the start / end elements.
                    dateFields.Add(currentNode);
                    // Select the node after the separator, this is either the field result or a field end.
                    currentNode = currentNode.NextSibling; 

                    string dateFormat;
                    // Takes the text in quotes after the \@ switch, e.g. DATE \@ "MM/dd/yyyy"
                    // gives MM/dd/yyyy; with no switch the group is empty.
                    Match r = Regex.Match(fieldCode, ".*?\\\\@\\s*\"(?<dateformat>.*?)\"");
                    // Word writes the meridiem as am/pm where .NET expects tt.
                    dateFormat = r.Groups["dateformat"].Value.Replace("am/pm", "tt");
                    // No need to evaluate the rest of the field code as we are only interested in the date format 
                    // which is the only thing that is required to update the field and make it up to date.

                    // Update the date result inbetween the FieldStart and FieldEnd nodes to the new value.
                    string updatedDate = DateTime.Now.ToString(dateFormat, CultureInfo.CurrentCulture);

                    // This field might be made up of several runs, but we just assign the value of the first run element and
                    // set the rest to blank. In either case it will display the update date correctly.
                    ((Run)currentNode).Text = updatedDate;
                    
                    // Only the first result run keeps text; later runs are emptied rather than
                    // removed, so the node list being walked is not altered.
                    currentNode = currentNode.NextSibling;
                    // Delete any additional runs that make up the previous date value.
                    while (currentNode.NodeType != NodeType.FieldEnd)
                    {
                        ((Run)currentNode).Text = "";
                        currentNode = currentNode.NextSibling; 
                    }
                }
            }
        }

        #endregion
    }
}
