/*
 * Represents one drug interaction found for a medication: its code, description, significance
 * level, monograph and stop date, filled from named columns and exposed as a data contract. A
 * reflection-based copy constructor clones all members of a source instance into a new one,
 * sharing reference values such as strings.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "DrugInteraction",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class DrugInteraction : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember, Column("di_code")]
		public int DrugInteractionCode { get; set; }

		[DataMember, Column("di_desc")]
		public string Description { get; set; }

		[DataMember, Column("sig_lvl")]
		public int Level { get; set; }

		[DataMember, Column("mono_id")]
		public int MonoId { get; set; }

		/// <summary>
		/// MonographTitle and Monograph are the only members here with no Column name.
		/// </summary>
		[DataMember]
		public string MonographTitle { get; set; }

		[DataMember]
		public string Monograph { get; set; }

		[DataMember, Column("clinical_effect")]
		public string ClinicalEffect { get; set; }

		[DataMember, Column("medication_name")]
		public string MedicationName { get; set; }

		[DataMember, Column("gcn_seqno")]
		public int GCNSeqNo { get; set; }

		[DataMember, Column("date_stopped")]
		public DateTime DateStopped { get; set; }

		#endregion

		#region Constructors

		public DrugInteraction() {}

		/// <summary>
		/// The switch treats every non-field member as a property, which holds because FindMembers
		/// was asked only for fields and properties.
		/// </summary>
		public DrugInteraction(DrugInteraction source) : this()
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
