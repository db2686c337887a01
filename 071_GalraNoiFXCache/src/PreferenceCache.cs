/*
 * Loads preference rows and wraps them in typed groups. Practice preferences and practice defaults
 * come from name/value rows grouped by practice_id, giving one dictionary per practice; the system
 * group is a single dictionary with no practice. Each group answers Preference<T>(key) by looking
 * up the enum member's name and converting the stored string through PreferenceHelper.Convert.
 * Universal preferences are instead read row by row, keeping only those whose name parses as a
 * UniversalPreferenceKey.
 */
using System;
using System.Collections.Generic;
using GalraNo.Data;
using System.Linq;

namespace GalraNo.iFX.Cache
{
    /// <summary>
    /// Members are looked up by their names as item_name strings, so renaming a member changes
    /// which stored row it reads.
    /// </summary>
    public enum PracticePreferenceKey
    {
        DefaultCodeSet,
        PatientShare,
        CanSelectUserSpecificScheduleView,
        AppointmentBook_ResourcesActive,
        DiagnosisDefaultCodeLibId,
        service_item_category_ind,
        SimLibId,
        EncounterDerivesPos,
        LinkedProcedureServiceItemLibId,
        LinkedProblemServiceItemLibId,
        SubstituteIndicatorSureScripts,
        RiskAdjustIndicator,
        MedicationsUseSimpleSigs
    }

    /// <summary>
    /// Names must match item_name in system_preferences exactly.
    /// </summary>
    public enum SystemInformationKey
    {
        DoEnableDbStorage,
        BlobStorageInd
    }

    /// <summary>
    /// Read from practice_defaults by member name, like the other key enums.
    /// </summary>
    public enum PracticeDefaultsKey
    {
        SchedulerTimeRangeStart,
        SchedulerTimeRangeEnd,
        DefaultEncounterDetails,
        DefaultEncounterInsurance,
        DefaultEncounterDiags,
        DefaultEncounterBillable,
        DefaultEncounterClinical,
        DefaultEncounterOptical
    }

    /// <summary>
    /// The preference groups, each read from its table on first use, one group a practice: the
    /// practice preferences from practice_preferences, the practice defaults from
    /// practice_defaults; and the one group of the system's settings from system_preferences.
    /// </summary>
    public static class PreferenceCache
    {
        /// <summary>
        /// Groups rows by practice_id and builds a name-to-value dictionary for each practice; rows
        /// (P1,a,1), (P1,b,2), (P2,a,3) give two pairs, P1 with {a:1, b:2} and P2 with {a:3}. A
        /// repeated item_name within one practice makes ToDictionary throw.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, IDictionary<string, string>>> Load(string table)
        {
            return ListCache.Load("SELECT practice_id, item_name, item_value FROM " + table, r => new { PracticeId = r["practice_id"].GetString(), Name = r["item_name"].GetString(), Value = r["item_value"].GetString() })
                .GroupBy(p => p.PracticeId)
                .Select(g => new KeyValuePair<string, IDictionary<string, string>>(g.Key, g.ToDictionary(p => p.Name, p => p.Value)));
        }

        public static class Groups
        {
            public static IEnumerable<PracticePreference> Practice
            {
                get { return Load("practice_preferences").Select(g => new PracticePreference(g.Key, g.Value)); }
            }

            public static IEnumerable<PracticeDefaultsPreference> PracticeDefaults
            {
                get { return Load("practice_defaults").Select(g => new PracticeDefaultsPreference(g.Key, g.Value)); }
            }

            /// <summary>
            /// The universal preferences whose names are UniversalPreferenceKey members.
            /// </summary>
            public static IEnumerable<UniversalPreference> Universal
            {
                // Enum.TryParse also accepts numeric strings, so a name like "3" passes the filter
                // and parses to the member with value 3; other names not in the enum are dropped,
                // not errors.
                get
                {
                    UniversalPreferenceKey key;
                    return ListCache.Load("SELECT item_name, item_value FROM universal_preferences", r => new { Name = r["item_name"].GetString(), Value = r["item_value"].GetString() })
                        .Where(p => Enum.TryParse(p.Name, out key))
                        .Select(p => new UniversalPreference { UniversalPreferenceKey = (UniversalPreferenceKey)Enum.Parse(typeof(UniversalPreferenceKey), p.Name), UserPreferenceValue = new NGValue(p.Value) });
                }
            }

            public static IEnumerable<SystemPreference> System
            {
                // Wrapped in a one-element array so System has the same enumerable shape as the
                // per-practice groups; its practice id is null.
                get { return new[] { new SystemPreference(ListCache.Load("SELECT item_name, item_value FROM system_preferences", r => new { Name = r["item_name"].GetString(), Value = r["item_value"].GetString() }).ToDictionary(p => p.Name, p => p.Value)) }; }
            }
        }
    }

    /// <summary>
    /// The preferences of one practice, by key; an unset one reads as the type's default.
    /// </summary>
    public abstract class PracticePreferenceGroup<TKey>
    {
        private readonly IDictionary<string, string> values;

        protected PracticePreferenceGroup(string practiceId, IDictionary<string, string> values)
        {
            PracticeId = practiceId;
            this.values = values;
        }

        public string PracticeId { get; private set; }

        /// <summary>
        /// Looks up key.ToString(); a missing name reaches Convert as null and returns default(T),
        /// e.g. false for bool or 0 for int. A stored value the converter cannot parse throws.
        /// </summary>
        public T Preference<T>(TKey key)
        {
            string value;
            return PreferenceHelper.Convert(values.TryGetValue(key.ToString(), out value) ? value : null, default(T));
        }
    }

    public class PracticePreference : PracticePreferenceGroup<PracticePreferenceKey>
    {
        public PracticePreference(string practiceId, IDictionary<string, string> values)
            : base(practiceId, values)
        {
        }
    }

    public class PracticeDefaultsPreference : PracticePreferenceGroup<PracticeDefaultsKey>
    {
        public PracticeDefaultsPreference(string practiceId, IDictionary<string, string> values)
            : base(practiceId, values)
        {
        }
    }

    /// <summary>
    /// One universal preference (from universal_preferences) whose name is a UniversalPreferenceKey.
    /// </summary>
    public class UniversalPreference
    {
        public UniversalPreferenceKey UniversalPreferenceKey { get; set; }

        public NGValue UserPreferenceValue { get; set; }
    }

    public class SystemPreference : PracticePreferenceGroup<SystemInformationKey>
    {
        /// <summary>
        /// Passes a null practice id, since system settings belong to no practice.
        /// </summary>
        public SystemPreference(IDictionary<string, string> values)
            : base(null, values)
        {
        }
    }
}
