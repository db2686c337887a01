using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ECL
{
    /// <summary>
    /// The kind of a storage (storage.storage_type): 'FILE' for a file share, otherwise Azure
    /// file storage.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ECL")]
    public enum StrorageType
    {
        [EnumMember]
        File = 0,
        [EnumMember]
        AzureFile
    }

    /// <summary>
    /// A document storage (a row of storage): where it connects and whether it takes imports.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ECL")]
    public class Storage
    {
        [DataMember]
        public Guid StorageID { get; set; }

        [DataMember]
        public Guid WorkgroupID { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string ConnectionInfo { get; set; }

        [DataMember]
        public ulong IPAddress { get; set; }

        [DataMember]
        public StrorageType StorageType { get; set; }

        [DataMember]
        public string Note { get; set; }

        [DataMember]
        public bool IsImportEnabled { get; set; }
    }
}
