namespace GalraNo.iFX.Contract.Data
{
    /// <summary>
    /// Imported by the procedure master manager; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
