using System.Collections.Generic;
using System.Linq;

namespace GalraNo.iFX.PermissionSets
{
    public enum PermissionTokenType
    {
        Supported,
        UserAccess
    }

    /// <summary>
    /// A user's permissions: one permission string a token, each a row of hexadecimal digits whose
    /// bits grant operations. The first four strings are the Supported tokens 0 to 3, the rest the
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

        private static int Digit(string text, int index)
        {
            return index < text.Length ? System.Convert.ToInt32(text[index].ToString(), 16) : 0;
        }
    }
}
