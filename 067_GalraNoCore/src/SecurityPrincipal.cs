namespace GalraNo.Core.SecurityPrincipal
{
    /// <summary>
    /// The security principal namespace that the data access parts import; the principal itself is
    /// the session's user (GalraNo.iFX.Server.Security.User).
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
