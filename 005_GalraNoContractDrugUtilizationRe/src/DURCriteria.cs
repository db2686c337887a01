/*
 * Describes the drug being reviewed and the patient it is for, as the input contract of a drug
 * utilization review. Members marked IsRequired must appear in an incoming message or
 * DataContractSerializer rejects it; the rest may be absent and keep their type defaults. The copy
 * constructor builds on the default constructor before copying every member of the source by
 * reflection.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "DURCriteria",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class DURCriteria : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }

		#region DataMembers

		[DataMember(IsRequired=true)]
		public int GcnSeqNo { get; set; }

		[DataMember(IsRequired=true)]
		public int HiclSeqNo { get; set; }

		[DataMember(IsRequired=true)]
		public string BrandName { get; set; }

		[DataMember(IsRequired=true)]
		public string GenericName { get; set; }

		[DataMember(IsRequired = true)]
		public bool GenericIndicator { get; set; }

		[DataMember(IsRequired=true)]
		public string NdcId { get; set; }

		[DataMember(IsRequired=true)]
		public bool IsGenericOK { get; set; }

		[DataMember(IsRequired=true)]
		public Guid UniqueId { get; set; }

		[DataMember(IsRequired=true)]
		public Guid RenewParentId { get; set; }

		[DataMember]
		public Guid PersonId { get; set; }

		[DataMember]
		public int PatientAgeInDays { get; set; }

		[DataMember]
		public int PatientAgeInYears { get; set; }	

		[DataMember]
		public int MedId { get; set; }

		[DataMember]
		public bool DisableMeaningfulUse { get; set; }
		#endregion

		#region Constructors

		/// <summary>
		/// DataContractSerializer does not run this constructor when reading a message, so these
		/// empty-string defaults apply only to instances built in code.
		/// </summary>
		public DURCriteria() 
		{
			DisableMeaningfulUse = false;
			NdcId = string.Empty;
			GenericName = string.Empty;
			BrandName = string.Empty;
		}

		/// <summary>
		/// Source values overwrite the defaults set by this(), so a null BrandName in source stays
		/// null in the copy.
		/// </summary>
		public DURCriteria(DURCriteria source) : this()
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
