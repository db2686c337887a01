using GalraNo.iFX.PermissionSets;

namespace GalraNo.iFX.Server.Security
{
    /// <summary>
    /// The authenticated user of a session, with the enterprise and practice chosen at login.
    /// </summary>
    public class User
    {
        public User(int userId, string enterpriseId, string practiceId)
        {
            UserId = userId;
            EnterpriseId = enterpriseId;
            PracticeId = practiceId;
        }

        public int UserId { get; private set; }

        public string EnterpriseId { get; private set; }

        public string PracticeId { get; private set; }

        public PermissionSet Permissions { get; set; }

        public bool HasPermission(PermissionType type, PermissionTokenType tokenType, int position)
        {
            return Permissions != null && Permissions.HasPermission(type, tokenType, position);
        }

        /// <summary>
        /// Whether the user's security allows the numbered operation: its functional permission
        /// in the All token.
        /// </summary>
        public bool OperationAllowed(long operation)
        {
            return HasPermission(PermissionType.Functional, PermissionTokenType.All, (int)operation);
        }
    }
}
