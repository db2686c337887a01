using System.Collections.Generic;
using System.Linq;

namespace GalraNo.iFX.Cache
{
    public enum PracticePreferenceKey
    {
        DefaultCodeSet
    }

    /// <summary>
    /// The preference groups, each read from its table on first use: the practice preferences
    /// from practice_preferences, one group a practice.
    /// </summary>
    public static class PreferenceCache
    {
        public static class Groups
        {
            public static IEnumerable<PracticePreference> Practice
            {
                get
                {
                    return ListCache.Load("SELECT practice_id, item_name, item_value FROM practice_preferences", r => new { PracticeId = r["practice_id"].GetString(), Name = r["item_name"].GetString(), Value = r["item_value"].GetString() })
                        .GroupBy(p => p.PracticeId)
                        .Select(g => new PracticePreference(g.Key, g.ToDictionary(p => p.Name, p => p.Value)));
                }
            }
        }
    }

    /// <summary>
    /// The preferences of one practice; an unset one reads as the type's default.
    /// </summary>
    public class PracticePreference
    {
        private readonly IDictionary<string, string> values;

        public PracticePreference(string practiceId, IDictionary<string, string> values)
        {
            PracticeId = practiceId;
            this.values = values;
        }

        public string PracticeId { get; private set; }

        public T Preference<T>(PracticePreferenceKey key)
        {
            string value;
            return PreferenceHelper.Convert(values.TryGetValue(key.ToString(), out value) ? value : null, default(T));
        }
    }
}
