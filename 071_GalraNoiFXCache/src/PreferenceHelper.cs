/*
 * Reads single preference values from the database and converts them to the caller's type. Each
 * public read opens its own DatabaseClient on the main connection, runs one parameterised query,
 * and hands the first value found to Convert, which is also what PracticePreferenceGroup uses.
 * Convert returns the caller's default when no value exists, maps Y/N and 1/0 for bools, and
 * otherwise uses the type's TypeDescriptor converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;

namespace GalraNo.iFX.Cache
{
    /// <summary>
    /// Names are matched against item_name with ToString, and enumUserPreference copies the numbers
    /// of two members, so both enums renumber together if members are reordered.
    /// </summary>
    public enum UniversalPreferenceKey
    {
        UsePracticeLocationXrefForSessionBuilding,
        ClinicalTasksShowAllFacilities,
        InProcUserLookupIncludeRestrictedUsers,
        MetricUnits,
        VitalsTableName,
        HeightInches,
        WeightPounds,
        BodyMassIndex,
        HeadCircumferenceInches,
        CreateTimestamp,
        GestationalAge,
        VitalsProvidedTime,
        VitalsPatientInterpretation,
        DURInteractionCheck,
        DURContraindications,
        DURDuplicateMed,
        UseDrugInteractionU1Alerts,
        MedsStoppedTodayOverride,
        DURContraindicatedReasonRequired,
        DURInteractionReasonRequired,
        DURCrossTherapyReasonRequired,
        DURDuplMedReasonRequired,
        DurContraIndicationsDirectLevelDefault,
        DurContraIndicationsRelatedLevelDefault,
        DURGeriatricAge,
        BinaryDirectory,
        PracticeBinaryDirectory,
        MainDbConnectionString,
        MedShowCurrentOrMostRecentlyStoppedMedicationsOnly,
        InternalPharmacyIndicator,
        DeaAllowErxControlledSubstances,
        PersonDocumentSaveLocation,
        BlobDataSourceName,
        PromptForAllergyDeletionReason,
        RequireAllergyDeletionReason,
        IncludeStoppedTherapiesDuringAllergyCheck,
        AllergyInteractionMonographTextRequired,
        DurManagementPatientAgeGeriatricMinInYears,
        MedicationsAllowNonNumericRxQuantity,
        MedicationsCheckDeaRefillLimit
    }

    /// <summary>
    /// The universal preferences as the user-preference ids name them; each has the number of the
    /// UniversalPreferenceKey of the same name.
    /// </summary>
    public enum enumUserPreference
    {
        PersonDocumentSaveLocation = UniversalPreferenceKey.PersonDocumentSaveLocation,
        BlobDataSourceName = UniversalPreferenceKey.BlobDataSourceName
    }

    /// <summary>
    /// Reads preferences: universal ones from universal_preferences, a user's from user_pref. An
    /// unset preference gives the default the caller passes; Y/N read as true/false.
    /// </summary>
    public static class PreferenceHelper
    {
        public static T GetUniversalPreference<T>(T defaultValue, UniversalPreferenceKey key)
        {
            return Read(defaultValue, "SELECT item_value FROM universal_preferences WHERE item_name = @name", new SmartParam("@name", key.ToString()));
        }

        /// <summary>
        /// Filters only by name and user, not by enterprise or practice; when several rows match,
        /// Read uses whichever the database returns first.
        /// </summary>
        public static T GetUserPreference<T>(T defaultValue, string name, int userId)
        {
            return Read(defaultValue, "SELECT item_value FROM user_pref WHERE item_name = @name AND user_id = @userId", new SmartParam("@name", name), new SmartParam("@userId", userId));
        }

        public static T GetUserPreference<T>(T defaultValue, string name, string enterpriseId, string practiceId, int userId)
        {
            // Only the given userId is queried, with no fall back to another user id; no rows
            // gives defaultValue, and with several rows the first is used.
            return GetUserPreferences<string>(name, enterpriseId, practiceId, userId).Select(v => Convert(v, defaultValue)).DefaultIfEmpty(defaultValue).First();
        }

        /// <summary>
        /// Every value of a user's preference in the enterprise and practice; user id -1 holds
        /// the practice's own.
        /// </summary>
        public static IEnumerable<T> GetUserPreferences<T>(string name, string enterpriseId, string practiceId, int userId)
        {
            const string Sql = "SELECT item_value FROM user_pref WHERE item_name = @name AND enterprise_id = @enterpriseId AND practice_id = @practiceId AND user_id = @userId";
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable(Sql, dbClient, new SmartParam("@name", name), new SmartParam("@enterpriseId", enterpriseId), new SmartParam("@practiceId", practiceId), new SmartParam("@userId", userId)))
            {
                // ToList runs the query now, before the using blocks dispose the table and
                // connection; a lazy Select would be read after disposal.
                return sdt.Select(r => Convert(r[0].GetString(), default(T))).ToList();
            }
        }

        private static T Read<T>(T defaultValue, string sql, params SmartParam[] parameters)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable(sql, dbClient, parameters))
            {
                // Uses only the first column of the first row; no rows becomes null, which Convert
                // turns into defaultValue.
                return Convert(sdt.Count == 0 ? null : sdt[0][0].GetString(), defaultValue);
            }
        }

        /// <summary>
        /// A stored preference value as T; none gives the default, and Y/N read as true/false.
        /// </summary>
        internal static T Convert<T>(string value, T defaultValue)
        {
            // Only null means unset; an empty string goes on to the converter.
            if (value == null)
            {
                return defaultValue;
            }

            if (typeof(T) == typeof(bool))
            {
                // Matching is exact: "Y" or "1" becomes "True" and "N" or "0" becomes "False",
                // while any other text, such as "true", is passed on unchanged.
                value = value == "Y" || value == "1" ? bool.TrueString : value == "N" || value == "0" ? bool.FalseString : value;
            }

            // The invariant culture makes numbers parse the same on every locale, e.g. "1.5" as a
            // decimal; for an enum type the stored name, e.g. "ProviderAndGroup", parses to that
            // member.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }
    }
}
