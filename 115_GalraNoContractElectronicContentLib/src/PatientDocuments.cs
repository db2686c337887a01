using System.Runtime.Serialization;

namespace GalraNo.Contract.ElectronicContentLib
{
    /// <summary>
    /// An EHR document of the patient, as the chart lists it.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib", Name = "EHRPatientDocument")]
    public class EHRPatientDocument
    {
    }

    /// <summary>
    /// An EHR image of the patient, as the chart lists it.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib", Name = "EHRPatientImage")]
    public class EHRPatientImage
    {
    }

    /// <summary>
    /// A document-imaging (ICS) document of the patient, as the chart lists it.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib", Name = "ICSPatientDocument")]
    public class ICSPatientDocument
    {
    }
}
