/*
 * Data contracts for application information: release, site, license key and component versions,
 * plus a file record with version, write time and length. Only [DataMember] properties are
 * serialized, under their property names, so renaming one changes the serialized member name.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.ApplicationInfo
{
    [DataContract(Namespace = "GalraNo.Contract.Mobile.ApplicationInfo")]
    public class ApplicationInformation
    {
        [DataMember]
        public string ReleaseVersion { get; set; }

        [DataMember]
        public Guid SiteID { get; set; }

        [DataMember]
        public string LicenseKey { get; set; }

        /// <summary>
        /// An array; an instance created without setting it holds null, not an empty array.
        /// </summary>
        [DataMember]
        public ComponentVersion[] ComponentVersions { get; set; }
    }

    [DataContract(Namespace = "GalraNo.Contract.Mobile.ApplicationInfo")]
    public class ComponentVersion
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }
    }

    /// <summary>
    /// A log file: its name, file version, last write time and length in bytes.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Mobile.ApplicationInfo")]
    public class FileVersion
    {
        /// <summary>
        /// Has no parameterless constructor; DataContractSerializer does not call a constructor
        /// when it reads an instance back.
        /// </summary>
        public FileVersion(string name, string version, DateTime lastWriteTime, long length)
        {
            Name = name;
            Version = version;
            LastWriteTime = lastWriteTime;
            Length = length;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public DateTime LastWriteTime { get; set; }

        [DataMember]
        public long Length { get; set; }
    }
}
