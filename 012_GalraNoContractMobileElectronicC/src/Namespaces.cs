namespace GalraNo.Contract.Mobile.PatientDocImages
{
    /// <summary>
    /// Imported by the document manager; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
