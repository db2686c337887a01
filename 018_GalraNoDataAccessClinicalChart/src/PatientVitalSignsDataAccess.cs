/*
 * Reads a patient's vital signs from a vitals table and its column names, both taken from
 * universal preferences, and builds VitalSigns objects. Each read first reloads the preference
 * column names into a shared dictionary and checks them against the table schema. It then runs a
 * query for height, weight, BMI, head circumference and date. A second query on the same table
 * supplies blood pressure, pulse and temperature, and the two are joined on seq_no. A preference
 * written as "table.column" for another table is fetched with a separate single-value query for
 * each row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Activation;

using GalraNo.Contract;
using GalraNo.Core;
using GalraNo.Core.Logging;
using GalraNo.Contract.VitalSigns;
using GalraNo.DataAccess.Persons;
using GalraNo.Data;
using GalraNo.Data.Filters;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Server.ContractsDataAccess;
using GalraNo.iFX.Server.ContractsDB;

using IDbCommand = System.Data.IDbCommand;

namespace GalraNo.DataAccess.ClinicalChart
{
	[InProcServiceBehavior()]
	public class PatientVitalSignsDataAccess : InProcServiceBase, IPatientVitalSignsDataAccess
	{		
        /// <summary>
        /// Rebuilds the preference-to-column map on every read, so preference changes take effect
        /// on the next call. The first argument of each call is the default used when no preference
        /// is set. A value can be a bare column name or a "table.column" name.
        /// </summary>
        private void GetVitalsPrefColumnNames()
        {
            vitalsColumnNames.Clear();
            vitalsColumnNames.Add(UniversalPreferenceKey.HeightInches, PreferenceHelper.GetUniversalPreference<string>("height_in", UniversalPreferenceKey.HeightInches));
            vitalsColumnNames.Add(UniversalPreferenceKey.WeightPounds, PreferenceHelper.GetUniversalPreference<string>("weight_lb", UniversalPreferenceKey.WeightPounds));
            vitalsColumnNames.Add(UniversalPreferenceKey.BodyMassIndex, PreferenceHelper.GetUniversalPreference<string>("BMI_calc", UniversalPreferenceKey.BodyMassIndex));
            vitalsColumnNames.Add(UniversalPreferenceKey.HeadCircumferenceInches, PreferenceHelper.GetUniversalPreference<string>("head_circ_in", UniversalPreferenceKey.HeadCircumferenceInches));
            vitalsColumnNames.Add(UniversalPreferenceKey.CreateTimestamp, PreferenceHelper.GetUniversalPreference<string>("create_timestamp", UniversalPreferenceKey.CreateTimestamp));
            vitalsColumnNames.Add(UniversalPreferenceKey.GestationalAge, PreferenceHelper.GetUniversalPreference<string>("gestational_age", UniversalPreferenceKey.GestationalAge));
            vitalsColumnNames.Add(UniversalPreferenceKey.VitalsProvidedTime, PreferenceHelper.GetUniversalPreference<string>("", UniversalPreferenceKey.VitalsProvidedTime));
            vitalsColumnNames.Add(UniversalPreferenceKey.VitalsPatientInterpretation, PreferenceHelper.GetUniversalPreference<string>("", UniversalPreferenceKey.VitalsPatientInterpretation));
        }


		/// <summary>
		/// Returns the column name to read from the template table, or an empty string. For
		/// template table "vitals": "height_in" gives "height_in", "vitals.height_in" gives
		/// "height_in", and "other.col" gives an empty string, which callers treat as "not in this
		/// table".
		/// </summary>
		private string DynamicColumnName(string templateTableName, string prefColumnName)
		{
			string result = string.Empty;
	
			if (!string.IsNullOrEmpty(prefColumnName))
			{
				if (!prefColumnName.Contains("."))
				{
					result = prefColumnName;
				}
				else
				if (prefColumnName.Contains(templateTableName))
				{
					result = prefColumnName.Replace(templateTableName + ".", "");
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the comma-separated select list from the columns that live in the template table,
		/// skipping empty results. For example, "a", "x.b" and "c" give "a, c".
		/// </summary>
		private string DynamicColumnNames(string templateTableName)
		{
			string result = string.Empty;
			string columnName;

			foreach (string prefColumnName in vitalsColumnNames.Values)
			{
				columnName = DynamicColumnName(templateTableName, prefColumnName);
				
				if (!string.IsNullOrEmpty(columnName))
				{
					if (!string.IsNullOrEmpty(result))
					{
						result += ", ";
					}

					result += columnName;
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the same columns as DynamicColumnNames, but as an array for schema validation.
		/// </summary>
		private string[] DynamicColumnNamesList(string templateTableName)
		{
			List<string> result = new List<string>();
			string columnName;
			
			foreach (string prefColumnName in vitalsColumnNames.Values)
			{
				columnName = DynamicColumnName(templateTableName, prefColumnName);
				
				if (!string.IsNullOrEmpty(columnName))
				{
					result.Add(columnName);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Accepts only names that start with a letter or underscore and continue with letters,
		/// digits or underscores.
		/// </summary>
		private static bool IsSqlIdentifier(string name)
		{
			return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$");
		}

		private T PerformAlternateValueQuery<T>( DatabaseClient client, string prefColumnName, Guid personId )
		{
			T result = default(T);

			if (!string.IsNullOrEmpty(prefColumnName))
			{
				string[] parts = prefColumnName.Split('.');

				if (parts.Length == 2 && IsSqlIdentifier(parts[0]) && IsSqlIdentifier(parts[1]))
				{		// load the alternate vital
	
					string querystr = "SELECT " + parts[1] + " FROM " + parts[0] + " WHERE person_id = @personId" ;

					result = client.ExecuteSmartValue( querystr, new SmartParam("@personId", personId)).ConvertTo<T>();
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value from the current row when the column lives in the template table.
		/// Otherwise it falls back to the per-person query, which costs one extra database call for
		/// each row and value.
		/// </summary>
		private T DynamicColumnValue<T>( DatabaseClient client, string templateTableName, SmartRow row, string prefColumnName )
		{
			T result = default(T);
			string columnName = DynamicColumnName(templateTableName, prefColumnName);

			if (!string.IsNullOrEmpty(columnName))
			{
				result = row[columnName].ConvertTo<T>();
			}
			else
			{
				result = PerformAlternateValueQuery<T>(client, prefColumnName, row["person_id"].GetSysGuid());
			}

			return result;
		}

		/// <summary>
		/// Returns null when schema validation fails or any exception is thrown; exceptions are
		/// logged and not rethrown.
		/// </summary>
		private IEnumerable<VitalSigns> GetVitalSigns(Guid personId, bool latestOnly)
		{
			IEnumerable<VitalSigns> result = null;

			try
			{
                bool metricUnits = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.MetricUnits);
                string templateTableName = PreferenceHelper.GetUniversalPreference<string>("", UniversalPreferenceKey.VitalsTableName);
				TemplateSchemaValidator tmpltValidator;
				string sql;

				GetVitalsPrefColumnNames();
				
				string[] joinColumns = DynamicColumnNamesList(templateTableName);

				tmpltValidator = new TemplateSchemaValidator();
				
				// The main query runs only if the template table has all the preference-mapped
				// columns.
				if (tmpltValidator.ValidateTemplateSchema(templateTableName, joinColumns))
				{
					Func<SmartRow, VitalSigns> selector = null;
					IEnumerable<VitalSigns> vitals = null;

					using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
					{

						// Rows come back newest first by the create-timestamp preference column,
						// and TOP 1 limits the latest-only read to that newest row.
						sql = (latestOnly ? "SELECT TOP 1 " : "SELECT ") +
							"seq_no, enc_id, person_id, " +
							 DynamicColumnNames(templateTableName) +
							" FROM " + templateTableName + 
							" WHERE person_id = @personId " +
							"ORDER BY " + vitalsColumnNames[UniversalPreferenceKey.CreateTimestamp] + " DESC";

						using (var vitalsTable = new SmartDataTable(sql, client, new SmartParam("@personId", personId)))
						{
							vitals =
							vitalsTable.
								Select(
								(v) => 
								{
	                                // The selector is built once, on the first row, and reused for
	                                // every row. ToArray forces every row to be read while client
	                                // is still open, which DynamicColumnValue needs for its
	                                // fallback queries.
	                                if (selector == null)
	                                {
	                                    selector = v2 => new VitalSigns
	                                    {
	                                        SequenceNumber = v2["seq_no"].GetSysGuid(),
	                                        EncounterId = v2["enc_id"].GetSysGuid(),
	                                        MetricUnitsIndicator = metricUnits,
	                                        Height = DynamicColumnValue<double>(client, templateTableName, v2, vitalsColumnNames[UniversalPreferenceKey.HeightInches]),
	                                        HeightUnits = metricUnits ? HeightUnits.CentiMeters : HeightUnits.Inches,
	                                        Weight = DynamicColumnValue<double>(client, templateTableName, v2, vitalsColumnNames[UniversalPreferenceKey.WeightPounds]),
	                                        WeightUnits = metricUnits ? WeightUnits.KiloGrams : WeightUnits.Pounds,
	                                        BMI = DynamicColumnValue<double>(client, templateTableName, v2, vitalsColumnNames[UniversalPreferenceKey.BodyMassIndex]),
	                                        HeadCircumference = DynamicColumnValue<double>(client, templateTableName, v2, vitalsColumnNames[UniversalPreferenceKey.HeadCircumferenceInches]),
	                                        HeadCircumferenceUnits = metricUnits ? HeightUnits.CentiMeters : HeightUnits.Inches,
	                                        MeasurementDate = DynamicColumnValue<DateTime>(client, templateTableName, v2, vitalsColumnNames[UniversalPreferenceKey.CreateTimestamp]),
	                                    };
	                                }
	                                return selector(v);
								}).ToArray();
						}

						try
						{
							// Blood pressure and the other vitals are loaded only if the table has
							// both blood pressure columns. If it does not, result stays null even
							// though the first query succeeded.
							if (tmpltValidator.ValidateTemplateSchema(templateTableName, new string[]
							{
							  "bp_systolic", "bp_diastolic"
							}))
							{
								// This query uses the same ordering and TOP 1 rule as the first
								// query, so in the latest-only case both return the same newest
								// row to be joined.
								sql = (latestOnly ? "SELECT TOP 1 " : "SELECT ") +
									"seq_no, enc_id, bp_systolic, bp_diastolic, pulse_rate, temp_deg_C, temp_deg_F" +
									" FROM " + templateTableName + 
									" WHERE person_id = @personId " +
									"ORDER BY " + vitalsColumnNames[UniversalPreferenceKey.CreateTimestamp] + " DESC";

								using (var table = new SmartDataTable(sql, client, new SmartParam("@personId", personId)))
								{
									// This is an inner join on seq_no, so a vitals row with no
									// matching row in the second table is dropped. Each match
									// yields a copy of the first-query object with the extra
									// fields filled in, sorted newest MeasurementDate first.
									result =
									vitals.Join(
										table,
										(vs) => vs.SequenceNumber,
										(vst) => vst["seq_no"].GetSysGuid(),
										(vs, vst) => vs.Copy(
											(v) =>
											{
												v.DiastolicBloodPressure = vst["bp_diastolic"].GetInt32Safe();
												v.SystolicBloodPressure = vst["bp_systolic"].GetInt32Safe();
												v.PulseRate = vst["pulse_rate"].GetInt32Safe();
												// The metric preference picks the Celsius column;
												// otherwise the Fahrenheit column is used.
												v.Tempurature = metricUnits ? vst["temp_deg_C"].GetDoubleSafe() : vst["temp_deg_F"].GetDoubleSafe();
												v.TempuratureUnits = metricUnits ? TempuratureUnits.Celsius : TempuratureUnits.Fahrenheit;

												return v;
											}
										)).
											OrderByDescending((r) => r.MeasurementDate).ToArray();
								}
							}
							else
							{
								Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " Patient vitals data access - failed template schema validation, vitals information will not be available");
							}
						}
						catch (Exception e)
						{
							Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " Patient vitals data access exception: " + e.Message + "\n" + e.StackTrace);
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " Patient vitals data access exception: " + e.Message + "\n" + e.StackTrace);
			}

			return result;
		}

		#region IPatientVitalSignsDataAccess Members
		/// <summary>
		/// This instance field is shared by every call on the service object, and each
		/// GetVitalSigns call clears and refills it.
		/// </summary>
		private Dictionary<UniversalPreferenceKey, string> vitalsColumnNames = new Dictionary<UniversalPreferenceKey, string>();
		/// <summary>
		/// Returns null when the read yields nothing or fails, and otherwise the first (newest)
		/// entry.
		/// </summary>
		public VitalSigns GetLatestVitalSigns(Guid personId)
		{
			IEnumerable<VitalSigns> lvs = GetVitalSigns(personId, true);

			if (lvs != null)
			{
				return lvs.FirstOrDefault();
			}

			return null;
		}

		public IEnumerable<VitalSigns> GetVitalSigns(Guid personId)
		{
			return GetVitalSigns(personId, false);
		}

		#endregion
	}
}
