namespace GalraNo.DataAccess.ReferenceData
{
    /// <summary>
    /// Imported by the clinical chart manager; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
