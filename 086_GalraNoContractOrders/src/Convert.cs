using System;
using System.Linq;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Orders
{
    /// <summary>
    /// Turns the codes stored with orders and results into their contract values.
    /// </summary>
    public static class Convert
    {
        /// <summary>
        /// The application named by an order's generated_by text; a name not known gives Unknown.
        /// </summary>
        public static Application ToApplication(string generatedBy)
        {
            Application application;
            return Enum.TryParse(generatedBy, true, out application) && Enum.IsDefined(typeof(Application), application) ? application : Application.Unknown;
        }

        /// <summary>
        /// The order type whose name starts with the code letter; a letter not known gives
        /// Diagnostic.
        /// </summary>
        public static OrderType ToOrderType(char code)
        {
            return Enum.GetValues(typeof(OrderType)).Cast<OrderType>().Where(t => char.ToUpperInvariant(t.ToString()[0]) == char.ToUpperInvariant(code)).DefaultIfEmpty(OrderType.Diagnostic).First();
        }

        /// <summary>
        /// The status of an HL7 result status code: P preliminary, F final, C corrected, X
        /// cancelled, I pending; any other code gives Unknown.
        /// </summary>
        public static ResultStatus ToResultStatus(string code)
        {
            switch (code.Trim().ToUpperInvariant())
            {
                case "P":
                    return ResultStatus.Preliminary;
                case "F":
                    return ResultStatus.Final;
                case "C":
                    return ResultStatus.Corrected;
                case "X":
                    return ResultStatus.Cancelled;
                case "I":
                    return ResultStatus.Pending;
                default:
                    return ResultStatus.Unknown;
            }
        }
    }
}
