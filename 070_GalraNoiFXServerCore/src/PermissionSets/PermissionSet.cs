using System.Collections.Generic;
using System.Linq;

namespace GalraNo.iFX.PermissionSets
{
    /// <summary>
    /// Supported and UserAccess name the two kinds of permission strings of a set; the others name
    /// the UserAccess token, by their value, that holds a kind of secured item.
    /// </summary>
    public enum PermissionTokenType
    {
        Supported = -2,
        UserAccess = -1,
        Default = 0,
        Normal,
        Encounter,
        Modality,
        Generic,
        Section,
        StatusDepartment,
        Owner,
        Secure,
        All
    }

    /// <summary>
    /// The operations on a secured item, as bits of its hexadecimal digit; a permission that
    /// only grants or refuses uses the first bit.
    /// </summary>
    public enum PermissionType
    {
        Read = 1,
        View = 1,
        Department = 1,
        Mobile = 1,
        NGMobile = 1,
        Practice = 1,
        Secure = 1,
        Token = 1,
        Functional = 1,
        Add = 2,
        Create = 2,
        CreatePrescriptions = 2,
        Update = 4,
        Delete = 8
    }

    /// <summary>
    /// A user's permissions: one permission string a token, each a row of hexadecimal digits, one
    /// a secured item, whose bits grant operations. The first four strings are the Supported tokens 0 to 3, the rest the
    /// UserAccess tokens from 0 on.
    /// </summary>
    public class PermissionSet
    {
        private const int SupportedTokens = 4;
        private readonly List<string> permissions;

        public PermissionSet(string[] permissions)
        {
            this.permissions = new List<string>(permissions ?? new string[0]);
        }

        public string[] GetPermissions()
        {
            return permissions.ToArray();
        }

        /// <summary>
        /// Grants this set every bit that the given permission string grants for the token.
        /// </summary>
        public void MergePermissionString(long token, PermissionTokenType tokenType, string permission)
        {
            int index = (int)token + (tokenType == PermissionTokenType.UserAccess ? SupportedTokens : 0);
            while (permissions.Count <= index)
            {
                permissions.Add(string.Empty);
            }

            string current = permissions[index] ?? string.Empty;
            permission = permission ?? string.Empty;
            int length = System.Math.Max(current.Length, permission.Length);
            permissions[index] = new string(Enumerable.Range(0, length)
                .Select(i => (Digit(current, i) | Digit(permission, i)).ToString("X")[0]).ToArray());
        }

        /// <summary>
        /// Whether the digit of the secured item at the position, in the token of its kind, has
        /// the operation's bit.
        /// </summary>
        public bool HasPermission(PermissionType type, PermissionTokenType tokenType, int position)
        {
            int index = SupportedTokens + (int)tokenType;
            return index >= 0 && index < permissions.Count && (Digit(permissions[index] ?? string.Empty, position) & (int)type) != 0;
        }

        private static int Digit(string text, int index)
        {
            return index < text.Length ? System.Convert.ToInt32(text[index].ToString(), 16) : 0;
        }
    }
}
