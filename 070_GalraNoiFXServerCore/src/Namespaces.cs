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

namespace GalraNo.Common.ExceptionHandler
{
    /// <summary>
    /// Imported by the clinical chart managers; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.iFX.Contract.Exceptions
{
    /// <summary>
    /// Imported by the clinical chart managers; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.iFX.Contract.Services
{
    /// <summary>
    /// Imported by the clinical chart managers; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.iFX.SystemCore.Services.Core
{
    /// <summary>
    /// Imported by the clinical chart managers; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
