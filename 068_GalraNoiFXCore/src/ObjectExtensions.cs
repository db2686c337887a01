using System;
using System.Collections.Generic;
using System.Linq;

namespace GalraNo.iFX.Core
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// A new TTo with the value of each public property of source that TTo has a settable
        /// property of the same name for.
        /// </summary>
        public static TTo MapDown<TFrom, TTo>(this TFrom source) where TTo : new()
        {
            var target = new TTo();
            foreach (var from in typeof(TFrom).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var to = typeof(TTo).GetProperty(from.Name);
                if (to != null && to.CanWrite && to.PropertyType.IsAssignableFrom(from.PropertyType))
                {
                    to.SetValue(target, from.GetValue(source, null), null);
                }
            }

            return target;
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
    }
}
