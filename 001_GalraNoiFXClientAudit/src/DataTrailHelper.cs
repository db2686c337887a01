/*
 * Turns objects into arrays of DataTrail audit entries in two ways: by reading each public
 * property of an object through reflection, or by mapping field comparison results. The OmitType
 * flags steer the reflection path. Each set bit drops properties whose value is that type's empty
 * value, and SourceSystem drops properties whose names start with "Source". Entries built from an
 * object carry only a field name and a new value. Comparison entries also carry the old value, a
 * location and a description.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GalraNo.iFX.Contract.Audit;
using GalraNo.iFX.Core;

namespace GalraNo.iFX.Client.Audit
{
    /// <summary>
    /// Members combine by bitwise OR. Because StringType is zero, a test for it matches any mask,
    /// so it adds no bit of its own.
    /// </summary>
    [Flags]
    public enum OmitType : short
    {
        StringType = 0,
        NumericType = 1,
        GuidType = 2,
        DateTimeType = 4,

        /// <summary>
        /// Empty numeric, Guid and date values.
        /// </summary>
        NonStringValues = NumericType | GuidType | DateTimeType,

        /// <summary>
        /// Empty values of every type (empty strings are always left out).
        /// </summary>
        Omit = NonStringValues,

        /// <summary>
        /// The properties that name the source system or product (their names start with "Source").
        /// </summary>
        SourceSystem = 8,

        /// <summary>
        /// The encounter of a record.
        /// </summary>
        Encounter = 16,

        /// <summary>
        /// The metadata of a record.
        /// </summary>
        MetaData = 32,

        /// <summary>
        /// A record the mobile app sent: its empty numeric, Guid and date values are left out.
        /// </summary>
        Mobile = NonStringValues
    }


    public static class DataTrailHelper
    {
        /// <summary>
        /// Each property yields at most one entry. For example, with OmitType.Omit, an int Id of 0,
        /// an empty Name and a DateTime.MinValue date are all dropped, while an enum property is
        /// kept. With the default mask, the Id "0" and the date are kept.
        /// </summary>
        public static DataTrail[] ToDataTrail(this object obj, OmitType omittedTypes = OmitType.StringType)
        {
            List<DataTrail> list = new List<DataTrail>();
            System.Reflection.PropertyInfo[] properties = obj.GetType().GetProperties();

            foreach (System.Reflection.PropertyInfo proprtyInfo in properties)
            {
                DataTrail dtItem = null;
                // The name check comes before the value is read, so a skipped Source property is
                // never read.
                if ((omittedTypes & OmitType.SourceSystem) == OmitType.SourceSystem && proprtyInfo.Name.StartsWith("Source", StringComparison.Ordinal))
                    continue;
                // Null values and WCF extension data produce no entry.
                if (proprtyInfo.GetValue(obj, null) != null && proprtyInfo.PropertyType != typeof(System.Runtime.Serialization.ExtensionDataObject))
                {
                    // The switch uses the short CLR type name, so both System.Int32 and any other
                    // type named Int32 match.
                    switch (proprtyInfo.PropertyType.Name)
                    {
                        case "String":
                            if (!string.IsNullOrEmpty(proprtyInfo.GetValue(obj, null).ToString()) || (omittedTypes & OmitType.StringType) != OmitType.StringType)
                                dtItem = new DataTrail("", proprtyInfo.Name, string.Empty, proprtyInfo.GetValue(obj, null).ToString(), string.Empty);
                            break;
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Double":
                        case "UInt16":
                        case "UInt32":
                        case "UInt64":
                        case "Decimal":
                            // Zero is detected by its text form, so an int 0 or double 0 gives "0"
                            // and is dropped when the NumericType bit is set.
                            if (proprtyInfo.GetValue(obj, null).ToString() != "0" || (omittedTypes & OmitType.NumericType) != OmitType.NumericType)
                                dtItem = new DataTrail("", proprtyInfo.Name, string.Empty, proprtyInfo.GetValue(obj, null).ToString(), string.Empty);
                            break;
                        case "Guid":
                            if ((Guid)proprtyInfo.GetValue(obj, null) != Guid.Empty || (omittedTypes & OmitType.GuidType) != OmitType.GuidType)
                                dtItem = new DataTrail("", proprtyInfo.Name, string.Empty, proprtyInfo.GetValue(obj, null).ToString(), string.Empty);
                            break;
                        case "DateTime":
                            DateTime aDate = (DateTime)proprtyInfo.GetValue(obj, null);
                            // DateTime.MinValue stands for an unset date.
                            if ((aDate.CompareTo(DateTime.MinValue) != 0) || (omittedTypes & OmitType.DateTimeType) != OmitType.DateTimeType)
                            {
                                Trace.Write(((DateTime)proprtyInfo.GetValue(obj, null)).CompareTo(DateTime.MinValue).ToString());
                                dtItem = new DataTrail("", proprtyInfo.Name, string.Empty, proprtyInfo.GetValue(obj, null).ToString(), string.Empty);
                            }
                            break;
                        default:
                            // Enums are recorded whatever the flags are. Types not listed above,
                            // such as bool or nullable types, reach here and produce no entry.
                            if (proprtyInfo.PropertyType.BaseType != null && proprtyInfo.PropertyType.BaseType.Name == "Enum")
                            {
                                dtItem = new DataTrail("", proprtyInfo.Name, string.Empty, proprtyInfo.GetValue(obj, null).ToString(), string.Empty);
                            }
                            break;
                    }
                }

                if (dtItem != null)
                {
                    list.Add(dtItem);
                }
            }

            return list.ToArray();
        }

        public static DataTrail[] ToDataTrail(IEnumerable<CompareResult> compareResults, string location, string description)
        {
            // One entry is made per result, in input order. ToArray runs the deferred Select once.
            IEnumerable<DataTrail> dataTrials = compareResults.Select(
                r => new DataTrail(location, r.FieldName, r.OldValue, r.NewValue, description));
            return dataTrials.ToArray();
        }

        public static DataTrail[] ToDataTrail(this IEnumerable<CompareResult> compareResults)
        {
            // Location and description are left as empty strings.
            return ToDataTrail(compareResults, string.Empty, string.Empty);
        }
    }
}
