namespace GalraNo.Core.Communication.Messages
{
    /// <summary>
    /// The messaging namespace that the result data access imports; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.Core.ImageChunk
{
    /// <summary>
    /// Imported by the result data access; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.Core.ProcessInterface
{
    /// <summary>
    /// Imported by the result data access; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.Core.InstanceManagement
{
    /// <summary>
    /// Imported by the histories data access; the instance itself is GalraNo.Core.InstanceMgr.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.Core.Messaging
{
    /// <summary>
    /// Imported by the histories data access; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace GalraNo.Core.Security
{
    /// <summary>
    /// Imported by the histories data access; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
