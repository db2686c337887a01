namespace GalraNo.iFX.Server.ContractsDataAccess
{
    /// <summary>
    /// Imported by the result and vital signs data access; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.iFX.Server.ContractsDB
{
    /// <summary>
    /// Imported by the result and vital signs data access; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
