/*
 * Implements the security contract against the main database and the in-memory list cache. The two
 * authentication methods look up a user who is not deleted by login and encrypted password, and
 * return the user id or -1. The practice variant and ValidateSelectPractice also require the user
 * to belong to a security group of that practice. UpdatePassword checks the stored password before
 * writing the new one. LoadPermissions reads the user's groups for a practice from the cache and
 * merges each group's permission strings into one set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Core.SecurityPrincipal;
using GalraNo.Data;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.Mobile.UserSecurity
{
    [InProcServiceBehavior]
    public class UserSecurityDataAccess : InProcServiceBase, IUserSecurityDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public int AuthenticateUser(string loginId, string encryptedPassword)
        {
            // -1 is the result when no row matches, which tells a failed login apart from a real
            // user id.
            int userId = -1;
            // The match is on the exact login and encrypted password, and a NULL delete_ind counts
            // as 'N' (not deleted).
            string selectSql =
                @"SELECT DISTINCT
    user_id
FROM 
    user_mstr 
WHERE 
    login_id = @LoginId AND 
    password = @EncryptedPassword AND 
    ISNULL(delete_ind, 'N') = 'N'";
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var sdt = new SmartDataTable(selectSql, dbClient, new SmartParam("@LoginId", loginId), new SmartParam("@EncryptedPassword", encryptedPassword)))
                {
                    if (sdt.Count > 0)
                    {
                        // When rows come back, only the first one is read for the id.
                        userId = sdt[0]["user_id"].GetInt32Safe();
                    }
                }
            }

            return userId;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void UpdatePassword(int userId, string originalEncyptedPassword, string updatedEncryptedPassword)
        {
            string loginId;
            string selectSql = "SELECT user_id, login_id, password FROM user_mstr WHERE user_id = @userId";
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var sdt = new SmartDataTable(selectSql, dbClient, new SmartParam("@userId", userId)))
                {
                    // An unknown user id throws before the password is compared, so nothing is
                    // written.
                    if (sdt.Count == 0)
                    {
                        throw new ArgumentException("Invalid user id");
                    }

                    loginId = sdt[0]["login_id"].GetString();
                    // The caller's value is compared as a string with the stored encrypted
                    // password, and a mismatch throws before the row is changed.
                    if (originalEncyptedPassword != sdt[0]["password"].GetString())
                    {
                        throw new ArgumentException("Invalid password");
                    }

                    // The new password is set on the loaded row, and Update then writes it back
                    // while the database client is still open inside the using blocks.
                    sdt[0]["password"] = new SmartValue(updatedEncryptedPassword);
                    sdt.Update();
                }
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public int AuthenticateUserPractice(string loginId, string encryptedPassword, string practiceId)
        {
            int userId = -1;
            // The three-table join needs at least one group of the user whose practice_id matches,
            // and DISTINCT turns a user found through several such groups into one row.
            string selectSql =
                @"SELECT DISTINCT
    user_mstr.user_id
FROM 
    security_groups, 
    user_group_xref, 
    user_mstr
WHERE 
    security_groups.group_id = user_group_xref.group_id AND 
    user_mstr.user_id = user_group_xref.user_id AND 
    security_groups.practice_id = @PracticeId AND
    user_mstr.login_id = @LoginId AND 
    user_mstr.password = @EncryptedPassword AND 
    ISNULL(user_mstr.delete_ind, 'N') = 'N'";
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var sdt = new SmartDataTable(selectSql, dbClient, new SmartParam("@PracticeId", practiceId), new SmartParam("@LoginId", loginId), new SmartParam("@EncryptedPassword", encryptedPassword)))
                {
                    if (sdt.Count > 0)
                    {
                        userId = sdt[0]["user_id"].GetInt32Safe();
                    }
                }
            }

            return userId;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public bool ValidateSelectPractice(int userId, string practiceId)
        {
            string selectSql = null;
            SmartParam[] parms = null;

            // This is the same join as AuthenticateUserPractice, keyed by user id and without a
            // password check, so it only confirms group membership in the practice.
            selectSql =
                    @"SELECT DISTINCT
    user_mstr.user_id
FROM 
    security_groups, 
    user_group_xref, 
    user_mstr
WHERE 
    security_groups.group_id = user_group_xref.group_id AND 
    user_mstr.user_id = user_group_xref.user_id AND 
    user_mstr.user_id = @UserId AND
    security_groups.practice_id = @PracticeId AND
    ISNULL(user_mstr.delete_ind, 'N') = 'N'";
            parms = new SmartParam[] { new SmartParam("@UserId", userId), new SmartParam("@PracticeId", practiceId) };

            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var sdt = new SmartDataTable(selectSql, dbClient, parms))
                {
                    // Any matching row is enough to return true.
                    if (sdt.Count > 0)
                        return true;

                    return false;
                }
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> LoadPermissions(int userId, string practiceId)
        {
            PermissionSet permissionSet = null;
            
            // Group ids come from the cached lists and not from the database. They are the user's
            // groups whose practice matches, and ToList fixes them before the loop.
            var groupIds = ((from ugx in ListCache.Lists.UserGroupXrefs
                            join sg in ListCache.Lists.SecurityGroups on ugx.GroupId equals sg.GroupId
                            select new { ugx, sg })
                    .Where(u => u.ugx.UserId == userId && u.sg.PracticeId == practiceId)
                    .Select(u => u.sg.GroupId)).ToList();

            foreach (var groupId in groupIds)
            {
                // Each group's permission entries are ordered by SeqNo before they build the set,
                // so the order of the strings depends on SeqNo.
                var p = new PermissionSet(
                    ((from gp in ListCache.Lists.GroupPerms
                      where gp.GroupId == groupId
                      orderby gp.SeqNo
                      select gp.Info)).ToArray());
                if (permissionSet == null)
                {
                    // The first group's set becomes the base, and every later group is merged into
                    // it.
                    permissionSet = p;
                }
                else
                {
                    var permissions = p.GetPermissions();
                    var intToken = 0L;
                    PermissionTokenType tokenType;
                    for (int j = 0; j < permissions.Length; j++)
                    {
                        // The first four strings merge as Supported tokens with index j, and later
                        // strings merge as UserAccess tokens with index j-4. For example, j=5
                        // merges as UserAccess token 1.
                        if (j < 4)
                        {
                            intToken = j;
                            tokenType = PermissionTokenType.Supported;
                        }
                        else
                        {
                            intToken = j - 4;
                            tokenType = PermissionTokenType.UserAccess;
                        }

                        permissionSet.MergePermissionString(intToken, tokenType, permissions[j]);
                    }
                }
            }

            // If the user has no group for the practice, permissionSet is still null here and an
            // empty list is returned.
            if (permissionSet == null)
            {
                return new string[0];
            }

            // The result is the merged strings of all the user's groups in the practice.
            return permissionSet.GetPermissions();
        }
    }
}
