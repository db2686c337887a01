/*
 * Holds one favorite group's fields as a serializable data contract, with each property also
 * tagged with a column name.
 */
using System;
using GalraNo.iFX.Data.Entity;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.FavoriteMedicationSearch
{
    /// <summary>
    /// The explicit Name and Namespace fix the serialized contract identity, so renaming this class
    /// or its C# namespace leaves the wire format unchanged.
    /// </summary>
    [DataContract(Name="FavoriteGroup", Namespace="GalraNo.Contract.Mobile.FavoriteMedicationSearch")]
    public class FavoriteGroup
    {
        /// <summary>
        /// This property's name differs from its column name, order_group_id.
        /// </summary>
        [Column("order_group_id")]
        [DataMember]
        public Guid FavoriteGroupId { get; set; }
        [Column("provider_id")]
        [DataMember]
        public Guid ProviderId { get; set; }
        [Column("private_group_ind")]
        [DataMember]
        public bool IsPrivateGroup { get; set; }
        [Column("group_name")]
        [DataMember]
        public string FavoriteGroupName { get; set; }
        [Column("seq_num")]
        [DataMember]
        public int SequenceNumber { get; set; }
        [Column("default_ind")]
        [DataMember]
        public bool IsDefault { get; set; }
    }
}
