/*
 * Adds a serialized integer Id to the inherited search result; the service fetches a medication
 * from this type.
 */
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.MedicationMaster
{
     [DataContract(Name = "SearchResultMobile", Namespace = "GalraNo.Contract.Mobile.MedicationMaster")]
    public class SearchResultMobile : GalraNo.Contract.MedicationMaster.MedicationMasterSearchResult
    {
        [DataMember]
        public int Id { get; set; }
    }
}
