namespace GalraNo.iFX.Core.IO
{
    /// <summary>
    /// The file helpers' namespace that the histories data access imports; none of its types is
    /// called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
