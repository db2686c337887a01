using System.Runtime.Serialization;

namespace GalraNo.Contract.ImageProcessor
{
    /// <summary>
    /// Wire names come from EnumMember values, so renaming members is safe but changing the Value
    /// strings breaks clients.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ImageProcessor", Name="FileFormat")]
    public enum FileFormat
    {
        [EnumMember(Value = "Doc")]
        Doc = 0,
        [EnumMember(Value = "DocX")]
        DocX = 1,
        [EnumMember(Value = "Rtf")]
        Rtf = 2,
        [EnumMember(Value = "Jp2")]
        Jp2 = 3,
        [EnumMember(Value = "Hed")]
        Hed = 4,
        /// <summary>
        /// The wire name stays "Pdf" although the member is PDF.
        /// </summary>
        [EnumMember(Value = "Pdf")]
        PDF = 5,
        [EnumMember(Value = "Jpeg")]
        Jpeg = 6,
        [EnumMember(Value = "Tiff")]
        Tiff = 7,
        [EnumMember(Value = "Gif")]
        Gif = 8,
        [EnumMember(Value = "Bmp")]
        Bmp = 9,
        [EnumMember(Value = "Png")]
        Png = 10,
        /// <summary>
        /// A scanned (ICS) page as it is stored: asked for, it is fetched without conversion.
        /// </summary>
        [EnumMember(Value = "ICSPXML")]
        ICSPXML = 12,
        /// <summary>
        /// ImageGear's own encoding of a page.
        /// </summary>
        [EnumMember(Value = "NativeEncoder")]
        NativeEncoder = 13,
        /// <summary>
        /// The names the engines use: the stored formats WRD, HED, RTF and PDF, and the formats
        /// that ImageGear writes.
        /// </summary>
        NativeDataFile = Doc,
        HighEndDocument = Hed,
        RichTextFormat = Rtf,
        PortableDocumentFile = PDF,
        Pdf = PDF,
        JJ2000 = Jp2,
        Default = Unknown,
        /// <summary>
        /// Keep Unknown last and numbers fixed; existing values may be stored or compared
        /// numerically.
        /// </summary>
        [EnumMember(Value = "Unknown")]
        Unknown = 11
    }
}
