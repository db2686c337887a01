/*
 * Defines what a mobile client receives for a confirmation prompt: each message names one item by
 * id and description, says whether it can be selected, and says which action is being confirmed.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile
{
    public enum ConfirmationAction
    {
        None = 0,
        Add,
        Update,
        Delete,
        Renew,
        Erx,
        Modify,
        AddAllergies,
        EditAllergy,
        DeleteAllergy,

        /// <summary>
        /// A prescription saved and sent on (to a pharmacy).
        /// </summary>
        SaveAndDefine,
        /// <summary>
        /// Save has the same underlying value as Update, so once it is stored or serialized the two
        /// cannot be told apart.
        /// </summary>
        Save = Update
    }
    [DataContract]
    public class ConfirmationMessage
    {
        [DataMember]
        public bool ItemSelectable { get; set; }
        [DataMember]
        public Guid ItemId { get; set; }
        [DataMember]
        public string ItemDescription { get; set; }
        [DataMember]
        public ConfirmationAction ConfirmationAction { get; set; }
    }
}
