using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GalraNo.iFX.Core
{
    /// <summary>
    /// Copies a record between its contract type and its mobile type: MapUp from a mobile DTO to
    /// its contract object, MapDown from a contract object to its mobile DTO. Each public property
    /// of the target takes the value of the source's property of the same name and type; null
    /// maps to null.
    /// </summary>
    public static class ObjectExtensions
    {
        private static readonly MethodInfo MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static TTo MapUp<TFrom, TTo>(this TFrom from) where TTo : new()
        {
            return Map<TFrom, TTo>(from);
        }

        /// <summary>
        /// MapUp of each item.
        /// </summary>
        public static IEnumerable<TTo> MapUpMany<TFrom, TTo>(this IEnumerable<TFrom> items) where TTo : new()
        {
            return items.Select(i => i.MapUp<TFrom, TTo>());
        }

        public static TTo MapDown<TFrom, TTo>(this TFrom from) where TTo : new()
        {
            return Map<TFrom, TTo>(from);
        }

        /// <summary>
        /// MapDown, then passes the mapped object through complete.
        /// </summary>
        public static TTo MapDown<TFrom, TTo>(this TFrom from, Func<TTo, TTo> complete) where TTo : new()
        {
            return complete(Map<TFrom, TTo>(from));
        }

        /// <summary>
        /// The public readable properties whose values differ between the original and the changed
        /// record, with their old and new values as text (null as empty).
        /// </summary>
        public static IEnumerable<CompareResult> CompareTo(this object original, object changed)
        {
            foreach (var property in original.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var oldValue = property.GetValue(original, null);
                var changedProperty = changed.GetType().GetProperty(property.Name);
                var newValue = changedProperty == null ? null : changedProperty.GetValue(changed, null);
                var oldText = oldValue == null ? string.Empty : oldValue.ToString();
                var newText = newValue == null ? string.Empty : newValue.ToString();
                if (oldText != newText)
                {
                    yield return new CompareResult { FieldName = property.Name, OldValue = oldText, NewValue = newText };
                }
            }
        }

        /// <summary>
        /// A shallow copy of each item: the items' own property values, with references shared.
        /// </summary>
        public static IEnumerable<T> CopyMany<T>(this IEnumerable<T> items) where T : new()
        {
            return items.Select(i => i.MapDown<T, T>());
        }

        /// <summary>
        /// Whether the text contains search, ignoring case; a null text contains nothing.
        /// </summary>
        public static bool ContainsCaseInsensitive(this string value, string search)
        {
            return value != null && value.IndexOf(search ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// A member-by-member copy of the source, passed through change; the source is left as it
        /// was.
        /// </summary>
        public static T Copy<T>(this T source, Func<T, T> change)
        {
            return change((T)MemberwiseClone.Invoke(source, null));
        }

        /// <summary>
        /// A member-by-member copy of the source.
        /// </summary>
        public static T Copy<T>(this T source)
        {
            return source.Copy(copy => copy);
        }

        private static TTo Map<TFrom, TTo>(TFrom from) where TTo : new()
        {
            if (from == null)
            {
                return default(TTo);
            }

            var to = new TTo();
            foreach (var target in typeof(TTo).GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                var source = from.GetType().GetProperty(target.Name, target.PropertyType);
                if (source != null && source.CanRead)
                {
                    target.SetValue(to, source.GetValue(from, null), null);
                }
            }

            return to;
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Reads a number that may be written as a fraction or a mixed number ("0.5", "1/2",
        /// "1 1/2"); null, empty or unreadable text gives 0.
        /// </summary>
        public static double ConvertFractionToDouble(this string value)
        {
            double result = 0;
            if (string.IsNullOrWhiteSpace(value))
            {
                return result;
            }

            foreach (string part in value.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fraction = part.Split('/');
                double numerator, denominator = 1;
                if (fraction.Length > 2
                    || !double.TryParse(fraction[0], NumberStyles.Float, CultureInfo.InvariantCulture, out numerator)
                    || (fraction.Length == 2 && (!double.TryParse(fraction[1], NumberStyles.Float, CultureInfo.InvariantCulture, out denominator) || denominator == 0)))
                {
                    return 0;
                }

                result += numerator / denominator;
            }

            return result;
        }

        /// <summary>
        /// Applies the change to each element of the sequence.
        /// </summary>
        public static void Update<T>(this IEnumerable<T> source, Action<T> update)
        {
            foreach (T item in source)
            {
                update(item);
            }
        }
    }
}
