using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.MedicationMaster
{
    /// <summary>
    /// Sig serialized for Mobile
    /// </summary>
    [DataContract(Name = "MobileSig", Namespace = "GalraNo.Contract.Mobile.MedicationMaster")]
    public class MobileSig : GalraNo.Contract.MedicationMaster.Sig
    {
        /// <summary>
        /// constructor
        /// </summary>
        public MobileSig()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize data
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer skips the constructor, so this hook is the only thing that
            // resets Id before reading; a missing Id member leaves 0.
            Initialize();
        }

        /// <summary>
        /// initialize data
        /// </summary>
        private void Initialize()
        {
            // Zero is the value Id keeps when not otherwise set.
            Id = 0;
        }

        /// <summary>
        /// Id of the sig
        /// </summary>
        [DataMember]
        public int Id { get; set; }
    }
}
