namespace GalraNo.Data.Entity
{
    /// <summary>
    /// Imported by the clinical chart data access; the entity mapping itself is in
    /// GalraNo.iFX.Data.Entity.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.Data.Filters
{
    /// <summary>
    /// Imported by the result and vital signs data access; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
