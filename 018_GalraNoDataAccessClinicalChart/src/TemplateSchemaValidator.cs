using System.Collections.Generic;
using System.Text;

using GalraNo.Data;
using GalraNo.Core;
using GalraNo.iFX.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
  /// <summary>
  /// Validates a template schema against a database table
  /// </summary>
  class TemplateSchemaValidator
  {
    /// <summary>
    /// Validates the provided template table schema against the table name.
    /// </summary>
    /// <param name="templateTableName">The name of template table to validate against</param>
    /// <param name="selectList">The schema to validate/verify</param>
    /// <returns>True if valid, false if not valid</returns>
    public bool ValidateTemplateSchema(string templateTableName, string[] selectList)
    {
      List<SmartParam> smartParams = new List<SmartParam>();
      smartParams.Add(new SmartParam("@tableName", templateTableName));

      // Column names go in as parameters @column0, @column1 and so on, so names from the caller
      // are never placed in the SQL text.
      string sql = "SELECT COUNT(*) AS MatchedSchemaCount FROM "
                  + "INFORMATION_SCHEMA.COLUMNS WHERE "
                  + "TABLE_NAME = @tableName "
                  + "AND COLUMN_NAME IN "
                  + "(" + FormatSelectParamList(selectList, smartParams) + ")";

      // Set before the query runs, so it holds the new list even when the check fails or throws.
      FormattedSelectList = FormatSelectList(selectList);

      using(DatabaseClient dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
      {
        // The count is compared with the array length: columns {a,b,c} with only a and b present
        // gives 2 against 3, so false. A name listed twice still counts once in the table, so a
        // list with duplicates never validates.
        int columnCount = (int)dbClient.ExecuteScalar(sql, smartParams.ToArray());
        // An empty list gives "IN ()", which the database rejects, so callers must pass at least
        // one column.
        if(columnCount == selectList.Length)
        {
          return true;
        }
        
        return false;
      }
    }

    /// <summary>
    /// Formats a string into a comma seperated select list string
    /// </summary>
    /// <param name="selectList">array of tables/parms to be combined into a string</param>
    /// <returns>comma seperated string</returns>
    private string FormatSelectList(string[] selectList)
    {
      StringBuilder formattedList = new StringBuilder();
      // Joins with no spaces, for example {a,b,c} gives "a,b,c".
      for(int i = 0; i < selectList.Length; i++)
      {
        formattedList.Append(selectList[i]);
        if(i != selectList.Length - 1)
        {
          formattedList.Append(",");
        }
      }

      return formattedList.ToString();
    }

    /// <summary>
    /// Formats a comma seperated list of SQL parameter names, one for each
    /// item, and adds the matching parameters to the provided list
    /// </summary>
    /// <param name="selectList">array of items to be combined to a string</param>
    /// <param name="smartParams">list receiving a parameter for each item</param>
    /// <returns>comma seperated string of parameter names</returns>
    private string FormatSelectParamList(string[] selectList, List<SmartParam> smartParams)
    {
      StringBuilder formattedList = new StringBuilder();
      for(int i = 0; i < selectList.Length; i++)
      {
        string paramName = "@column" + i;
        formattedList.Append(paramName);
        // Each parameter is added to the caller's list as its name is written, so the SQL text and
        // the parameter list always stay in step.
        smartParams.Add(new SmartParam(paramName, selectList[i]));
        if(i != selectList.Length - 1)
        {
          formattedList.Append(",");
        }
      }

      return formattedList.ToString();
    }

    public string FormattedSelectList = string.Empty;
  }
}
