/*
 * Represents one drug allergy record with its sequence numbers, allergy group, cross-sensitivity
 * and resolution date, read from named columns and sent as a data contract. Its copy constructor
 * duplicates every field and property of a source instance by reflection.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "DrugAllergyMaster",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class DrugAllergyMaster : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember, Column("allergy_id")]
		public string AllergyId { get; set; }

		[DataMember, Column("hic_seqn")]
		public int HicSeqn { get; set; }

		[DataMember, Column("hicl_seqno")]
		public int HiclSeqno { get; set; }

		/// <summary>
		/// Separate attribute lines have the same effect as the comma form used on the other
		/// members.
		/// </summary>
		[DataMember]
		[Column("hic_root")]
		public int HicRoot { get; set; }

		[DataMember, Column("dam_agcsp")]
		public int AllergyGroup { get; set; }

		[DataMember, Column("dam_agccs")]
		public int CrossSensitivity { get; set; }

		[DataMember, Column("description")]
		public string Description { get; set; }

		/// <summary>
		/// DateTime is a value type, so a record whose resolution date was never set holds
		/// DateTime.MinValue rather than null.
		/// </summary>
		[DataMember, Column("date_resolved")]
		public DateTime DateResolved { get; set; }

		#endregion

		#region Constructors

		public DrugAllergyMaster() {}

		public DrugAllergyMaster(DrugAllergyMaster source) : this()
		{
			foreach (MemberInfo item in source.GetType().FindMembers(
					MemberTypes.Field | MemberTypes.Property, 
					BindingFlags.Public |BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static, 
					delegate(MemberInfo info, object criteria) {return true;}, 
					null))
			{
				switch(item.MemberType)
				{
					case MemberTypes.Field  : ((FieldInfo)item).SetValue(this, ((FieldInfo)item).GetValue(source)); break;
					default:
					{
						PropertyInfo info = (PropertyInfo)item;
						info.SetValue(this, info.GetValue(source, null), null);
					}
					break;
				}
			}
		}
		#endregion	
	}
}
