/*
 * Returns the document type IDs a user can reach within one enterprise and practice by running a
 * single parameterised SQL query against the main database. GetUserAccessibleDocTypes rejects a
 * null or empty enterprise or practice ID, builds the query text, opens a DatabaseClient from the
 * Settings driver and connection string, reads each row's first column as a Guid and returns the
 * collected list. Unlike the other services here, it queries the database itself instead of going
 * through DBVersionHelper.
 */
namespace GalraNo.DataAccess.ICS
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.ServiceModel;
    using GalraNo.Contract.ICS;
    using GalraNo.Data;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Server.Core;
    using System.Text;

    /// <summary>
    /// Implementation for rules based operations
    /// </summary>
    #region Rules : class, Class
    [InProcServiceBehavior]
    public class Rules : InProcServiceBase, IRules
    {
        /// <summary>
        /// Gets the list of accessible document types by user
        /// </summary>
        /// <param name="userID">user ID</param>
        /// <param name="enterpriseID">Enterprise ID</param>
        /// <param name="practiceID">Practice ID</param>
        /// <returns>list of accessible doc types</returns>
        #region GetUserAccessibleDocTypes
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Guid> GetUserAccessibleDocTypes(int userID, string enterpriseID, string practiceID)
        {
            // Both string checks run before any database work, so a null or empty ID fails fast
            // with ArgumentException; userID is not checked.
            if (String.IsNullOrEmpty(enterpriseID))
                throw new ArgumentException("Enterprise ID is empty");

            if (String.IsNullOrEmpty(practiceID))
                throw new ArgumentException("Practice ID is empty");

            // When no rows match, an empty list is returned, never null.
            List<Guid> docList = new List<Guid>();
            
            StringBuilder sb = new StringBuilder();
            sb.Append("select distinct dt.doc_type_id, max(sd.perm_value) perm_value ");
            sb.Append("from doc_type_mstr dt ");
            sb.Append("inner join security_dynamic sd on dt.doc_type_id = sd.doc_type_id ");
            sb.Append("inner join user_group_xref ugx on ugx.group_id = sd.group_id ");
            sb.Append("inner join security_groups sg on sg.group_id = ugx.group_id ");
            // The bitwise test keeps only permission rows with bit value 2 set: a perm_value of 6
            // (binary 110) passes because 6 & 2 = 2, while 5 (binary 101) fails because 5 & 2 = 0.
            sb.Append("where ugx.user_id = @userID and (sd.perm_value & 2 = 2) and sg.enterprise_id= @entID and sg.practice_id = @pracID ");
            // Grouping by doc_type_id yields one row per document type, so the list holds no
            // duplicates; with no ORDER BY, the query does not define the order of the IDs.
            sb.Append("group by dt.doc_type_id");

            try
            {
                // The client, command and reader each sit in a using block, so all three are
                // disposed even when a call inside throws.
                using (DatabaseClient client = new DatabaseClient(GalraNo.Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // The user, enterprise and practice values are bound as parameters rather than
                    // joined into the SQL text.
                    using (DBCommand command = client.CreateDBCommand(sb.ToString(),
                        new SmartParam("userID", userID),
                        new SmartParam("entID", enterpriseID),
                        new SmartParam("pracID", practiceID)))
                    {
                        using (IDataReader rdr = command.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                // Rows with a null first column are skipped.
                                if (!rdr.IsDBNull(0))
                                    docList.Add(rdr.GetGuid(0));
                            }

                            rdr.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return docList;
        }
        #endregion GetUserAccessibleDocTypes
    }

    /// <summary>
    /// Data access service contract for rules 
    /// </summary>
    [ServiceContract(Namespace = "GalraNo.DataAccess.ICS", Name = "Rules")]
    public interface IRules
    {
        /// <summary>
        /// Gets the list of accessible document types by user
        /// </summary>
        /// <param name="userID">user ID</param>
        /// <param name="enterpriseID">Enterprise ID</param>
        /// <param name="practiceID">Practice ID</param>
        /// <returns>list of accessible doc types</returns>
        [OperationContract(Name = "GetUserAccessibleDocTypes")]
        IEnumerable<Guid> GetUserAccessibleDocTypes(int userID, string enterpriseID, string practiceID);
    }
    #endregion Rules
}
