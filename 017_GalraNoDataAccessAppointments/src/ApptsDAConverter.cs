/*
 * Formats dates as eight-digit yyyyMMdd strings, the form the appointment queries pass as date
 * parameters.
 */
using System;
using Contracts = GalraNo.Contract.Appointments;
using GalraNo.Data;

namespace GalraNo.DataAccess.Appointments{
    public static class ApptsDAConverter
    {
        public static string ToShortDateString(DateTime date)
        {
            return date.ToString("yyyyMMdd");
        }
    }
}
