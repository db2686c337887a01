using System;
using System.Reflection;

namespace GalraNo.iFX.Core
{
    /// <summary>
    /// Copies of data objects.
    /// </summary>
    public static class ObjectExtensions
    {
        private static readonly MethodInfo MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A member-by-member copy of the source, passed through change; the source is left as it
        /// was.
        /// </summary>
        public static T Copy<T>(this T source, Func<T, T> change)
        {
            return change((T)MemberwiseClone.Invoke(source, null));
        }
    }
}
