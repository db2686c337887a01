/*
 * Defines a serializable diagnosis record with five string values, exposed to WCF through
 * data-contract attributes and mapped to table columns through Column attributes. It can be built
 * empty, from the five values, or as a copy of another instance. Implementing
 * IExtensibleDataObject lets members this contract does not declare survive a
 * deserialize-then-serialize round trip.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using GalraNo.iFX.Contract;
using System.Reflection;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.DiagnosisMaster
{
    [DataContract(Name = "DiagnosisMaster", Namespace = "GalraNo.Contract.DiagnosisMaster")]
    public class DiagnosisMaster : IExtensibleDataObject
    {
        #region Ctor

        public DiagnosisMaster()
        {
        }

        /// <summary>
        /// Copies every public and non-public instance or static field and property of the source
        /// by reflection, including the auto-property backing fields. The copy is shallow, so
        /// reference values such as ExtensionData end up shared. A null copy throws at GetType.
        /// </summary>
        public DiagnosisMaster(DiagnosisMaster copy)
            : this()
        {
            foreach (MemberInfo member in copy.GetType().FindMembers(MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static, (info, criteria) => true, null))
            {
                switch (member.MemberType)
                {
                    case MemberTypes.Field:
                        ((FieldInfo)member).SetValue(this, ((FieldInfo)member).GetValue(copy));
                        break;
                    case MemberTypes.Property:
                        PropertyInfo property = ((PropertyInfo)member);
                        property.SetValue(this, property.GetValue(copy, null), null);
                        break;
                }
            }
        }

        public DiagnosisMaster(string icd9cmCodeId, string diagnosisCodeId, string description, string userDescription, string riskAdjustCodeIndicator)
        {
            this.Icd9cmCodeId = icd9cmCodeId;
            this.DiagnosisCodeId = diagnosisCodeId;
            this.Description = description;
            this.UserDescription = userDescription;
            this.RiskAdjustCodeIndicator = riskAdjustCodeIndicator;
        }

        #endregion

        #region Property

        [DataMember]
        [Column("icd9cm_code_id")]
        public string Icd9cmCodeId { get; set; }

        [DataMember]
        [Column("diagnosis_code_id")]
        public string DiagnosisCodeId { get; set; }

        [DataMember]
        [Column("description")]
        public string Description { get; set; }

        [DataMember]
        [Column("user_description")]
        public string UserDescription { get; set; }

        [DataMember]
        [Column("risk_adjust_code_ind")]
        public string RiskAdjustCodeIndicator { get; set; }

        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// The serializer stores unknown incoming members here and writes them back out when the
        /// object is serialized again.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
