/*
 * Authenticates mobile users and sets up their session, either in one step with a practice (Login
 * with seven arguments) or in two steps (two-argument Login, then SelectSettings). Each path asks
 * the in-process user security data access service to check credentials or practice access. On
 * success it stores a User on the shared Session, fills the MobileContext location and provider,
 * and loads the user's permission set. Login outcomes go to the logger, the audit log and the
 * signature event client, all keyed by the session id. A static attempt counter is kept across
 * these audit records.
 */
namespace GalraNo.Manager.Mobile.UserSecurity
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using GalraNo.Contract.Mobile;
    using GalraNo.Contract.Mobile.UserSecurity;
    using GalraNo.Core.Logging;
    using GalraNo.DataAccess.Mobile.UserSecurity;
    using GalraNo.iFX.Cache;
    using GalraNo.iFX.Client.Audit;
    using GalraNo.iFX.Contract;
    using GalraNo.iFX.PermissionSets;
    using GalraNo.iFX.Server.Core;
    using GalraNo.iFX.Server.Security;
    using GalraNo.SigEvents;

    /// <summary>
    /// Service implementing the mobile user security contract on top of ServiceBase and its
    /// per-call Session.
    /// </summary>
    [IntranetServiceBehavior]
    public sealed class UserSecurityManager : ServiceBase, IUserSecurityManager, IService
    {
        /// <summary>
        /// Static, so one counter is shared by every instance and session. Each success or failure
        /// record increments it before use, and a successful login then resets it to 0. Example:
        /// two failures record 1 and 2, the next success records 3, and the following attempt
        /// starts again at 1.
        /// </summary>
        private static int attemptNumber;

        [OperationBehavior(TransactionScopeRequired = false)]
        [IntranetOperationBehavior(false)]
        public override void Dispose()
        {
            // Guards against running base disposal a second time.
            if (!this.Disposed)
            {
                base.Dispose();
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        [IntranetOperationBehavior(false)]
        public bool Login(string loginId, string encryptedPassword, string enterpriseId, string practiceId, Guid locationId, Guid providerId, string timeZone)
        {
            // Single-step login; the practice and enterprise are fixed at authentication time.
            return this.LoginUserPractice(loginId, encryptedPassword, enterpriseId, practiceId, locationId, providerId, timeZone);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        [IntranetOperationBehavior(false)]
        public bool Login(string loginId, string encryptedPassword)
        {
            // First step of a two-step login: the resulting User has empty enterprise and practice
            // until SelectSettings is called.
            return this.LoginUser(loginId, encryptedPassword);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public bool SelectSettings(string enterpriseId, string practiceId, Guid locationId, Guid providerId, string timeZone)
        {
            // Requires a prior successful two-argument Login on this session.
            if (this.Session.User == null)
            {
                throw new InvalidOperationException("An enterprise and practice cannot be selected. The user has not been successfully authenticated.");
            }

            bool canAccess = false;
            using (InProcService<UserSecurityDataAccess, IUserSecurityDataAccess> proxy = new InProcService<UserSecurityDataAccess, IUserSecurityDataAccess>())
            {
                canAccess = proxy.Proxy.ValidateSelectPractice(this.Session.User.UserId, practiceId);
            }

            if (canAccess)
            {
                // Replaces the session User with one carrying the chosen enterprise and practice,
                // keeping the authenticated user id.
                this.Session.User = new iFX.Server.Security.User(this.Session.User.UserId, enterpriseId, practiceId);
                this.Session.GetContext<MobileContext>().LocationId = locationId;
                this.Session.GetContext<MobileContext>().ProviderId = providerId;
                this.Session.ProductId = SourceApplication.Mobile;
                this.Session.TimeZone = timeZone;

                // Must follow the User replacement, because permissions are loaded for the new
                // PracticeId.
                this.LoadPermissions();
            }
            else
            {
                throw new InvalidOperationException("The user does not have access to the selected practice.");
            }

            // Only reached when access was granted, so this is always true; denial is reported by
            // the exception above instead.
            return canAccess;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void Logout()
        {
            // Builds the display name as "Last, First M" from the cached user list. Trim drops the
            // trailing space when there is no middle initial. SingleOrDefault yields null when no
            // cached user matches.
            Logger.Info("iFX - " + string.Format(CultureInfo.CurrentUICulture, "LoggerUserLogout", (from u in ListCache.Lists.Users where u.UserId == this.Session.User.UserId select (u.LastName + ", " + u.FirstName + " " + u.MiddleInitial).Trim()).SingleOrDefault(), this.Session.User.EnterpriseId, this.Session.User.PracticeId, this.Session.User.UserId));
            AuditLog.Context[this.Session.SessionId].ApplicationAccess.UserLogOff();
            SigEventClient.Context[this.Session.SessionId].ApplicationAccess.ValidLogoutEHR();
            // Clearing the User is what marks the session as logged out; SelectSettings and
            // LoadPermissions reject a null User.
            this.Session.User = null;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void UpdatePassword(string originalEncryptedPassword, string updatedEncryptedPassword)
        {
            using (InProcService<UserSecurityDataAccess, IUserSecurityDataAccess> proxy = new InProcService<UserSecurityDataAccess, IUserSecurityDataAccess>())
            {
                // Uses the user id of the current session, so a user must be logged in.
                proxy.Proxy.UpdatePassword(this.Session.User.UserId, originalEncryptedPassword, updatedEncryptedPassword);
            }
        }

        private bool LoginUser(string loginId, string encryptedPassword)
        {
            // Any existing login on this session is closed first, so its logoff is audited before
            // the new attempt.
            if (this.Session.User != null)
            {
                this.Logout();
            }

            int userId = -1;
            bool valid = false;
            using (InProcService<UserSecurityDataAccess, IUserSecurityDataAccess> proxy = new InProcService<UserSecurityDataAccess, IUserSecurityDataAccess>())
            {
                userId = proxy.Proxy.AuthenticateUser(loginId, encryptedPassword);
                // The data access layer signals failed authentication with -1.
                if (userId != -1)
                {
                    valid = true;
                    this.Session.User = new iFX.Server.Security.User(userId, string.Empty, string.Empty);
                    this.WriteSuccessfulLoginEventToLogs();
                    // Resetting happens after the success record has already consumed an
                    // incremented count.
                    UserSecurityManager.attemptNumber = 0;
                }
                else
                {
                    // No enterprise or practice is known yet, so nulls are passed, including a
                    // null product id.
                    this.WriteFailedLoginEventToLogs(loginId, encryptedPassword, null, null, null);
                }
            }

            return valid;
        }

        private bool LoginUserPractice(string loginId, string encryptedPassword, string enterpriseId, string practiceId, Guid locationId, Guid providerId, string timeZone)
        {
            // Arguments are validated before any existing session is logged out.
            if (string.IsNullOrEmpty(practiceId))
            {
                throw new ArgumentNullException("PracticeId", "The parameter is required.");
            }

            if (string.IsNullOrEmpty(enterpriseId))
            {
                throw new ArgumentNullException("EnterpriseId", "The parameter is required.");
            }

            if (this.Session.User != null)
            {
                this.Logout();
            }

            bool valid = false;
            int userId = -1;
            using (InProcService<UserSecurityDataAccess, IUserSecurityDataAccess> proxy = new InProcService<UserSecurityDataAccess, IUserSecurityDataAccess>())
            {
                // Checks the credentials together with the requested practice. The proxy is
                // released before the session is updated.
                userId = proxy.Proxy.AuthenticateUserPractice(loginId, encryptedPassword, practiceId);
            }

            if (userId != -1)
            {
                valid = true;
                this.Session.User = new iFX.Server.Security.User(userId, enterpriseId, practiceId);
                this.Session.GetContext<MobileContext>().LocationId = locationId;
                this.Session.GetContext<MobileContext>().ProviderId = providerId;
                this.Session.ProductId = SourceApplication.Mobile;
                this.Session.TimeZone = timeZone;

                // Loads permissions before logging success, so the success records follow a fully
                // set-up session.
                this.LoadPermissions();

                this.WriteSuccessfulLoginEventToLogs();
                UserSecurityManager.attemptNumber = 0;
            }
            else
            {
                // Passes an empty product id where the two-argument path passes null.
                this.WriteFailedLoginEventToLogs(loginId, encryptedPassword, enterpriseId, practiceId, string.Empty);
            }

            return valid;
        }

        private void WriteSuccessfulLoginEventToLogs()
        {
            string account = (from u in ListCache.Lists.Users where u.UserId == this.Session.User.UserId select (u.LastName + ", " + u.FirstName + " " + u.MiddleInitial).Trim()).SingleOrDefault();
            Logger.Info("iFX - " + string.Format(CultureInfo.CurrentUICulture, "LoggerUserLogin", account, this.Session.User.EnterpriseId, this.Session.User.PracticeId, this.Session.User.UserId));
            // When the enterprise or practice id is empty, as after the first step of a two-step
            // login, fixed zero strings are recorded in their place.
            AuditLog.Context[this.Session.SessionId].ApplicationAccess.SuccessfulLogOn(SourceApplication.Mobile.ToString(), string.IsNullOrEmpty(this.Session.User.EnterpriseId) ? "00000" : this.Session.User.EnterpriseId, string.IsNullOrEmpty(this.Session.User.PracticeId) ? "0000" : this.Session.User.PracticeId, this.Session.User.UserId, ++attemptNumber, account);
            SigEventClient.Context[this.Session.SessionId].ApplicationAccess.ValidLogin(this.Session.User.EnterpriseId, this.Session.User.PracticeId, this.Session.User.UserId, account, string.Empty, string.Empty);
        }

        private void WriteFailedLoginEventToLogs(string loginId, string encryptedPassword, string enterpriseId, string practiceId, string productId)
        {
            // The encrypted password argument is not forwarded to the audit record.
            AuditLog.Context[this.Session.SessionId].ApplicationAccess.LogOnAttemptInvalidLoginIdOrPassword(productId, enterpriseId, practiceId, ++attemptNumber, loginId, string.Empty);
        }

        private void LoadPermissions()
        {
            // Called only after the session User has been set, so a null here means no
            // authentication has happened.
            if (this.Session.User == null)
            {
                throw new InvalidOperationException("Permissions cannnot be loaded. The user has not been successfully authenticated.");
            }

            using (InProcService<UserSecurityDataAccess, IUserSecurityDataAccess> proxy = new InProcService<UserSecurityDataAccess, IUserSecurityDataAccess>())
            {
                // Permissions depend on both user and practice, so an empty PracticeId from a
                // two-step login is passed through unchanged.
                string[] permissions = proxy.Proxy.LoadPermissions(this.Session.User.UserId, this.Session.User.PracticeId).ToArray();
                this.Session.User.Permissions = new PermissionSet(permissions);
            }
        }
    }
}
