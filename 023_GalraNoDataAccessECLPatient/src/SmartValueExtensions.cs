/*
 * Wraps any object in a SmartValue through an extension method, for assigning row columns.
 */
using System;
using GalraNo.Data;

namespace GalraNo.DataAccess.ECLPatient
{
    public static class SmartValueExtensions
    {
        public static SmartValue ToSmartValue(this Object value)
        {
            return new SmartValue(value);
        }
    }
}
