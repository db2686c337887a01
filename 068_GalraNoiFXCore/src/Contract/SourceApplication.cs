namespace GalraNo.iFX.Contract
{
    /// <summary>
    /// The product a session works for.
    /// </summary>
    public enum SourceApplication
    {
        GalraNo = 0,
        EMRDocs,
        BFM,
        Mobile
    }
}
