using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ElectronicContentLib
{
    /// <summary>
    /// Where a stored file is kept: in a folder tree or in a blob table of the database.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib")]
    public enum StorageType
    {
        [EnumMember]
        FileSystem = 0,
        [EnumMember]
        Database
    }

    /// <summary>
    /// A stored file's place: folder, subfolder and name on the file system, or the connection
    /// string (DSN) of the database holding it; and its format (e.g. WRD, RTF, HED, PDF).
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib")]
    public class FileProperty
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public StorageType StorageType { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public string SubLocation { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FileFormat { get; set; }

        [DataMember]
        public string DSN { get; set; }

        [DataMember]
        public long FileSize { get; set; }
    }
}
