/*
 * Carries one contraindication record for a drug utilization review as a data contract whose
 * members are filled from named columns. The copy constructor walks every field and property of
 * the source by reflection and assigns each value to the new instance, so a copy shares the same
 * string and extension data references as the original.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "Contraindication",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class Contraindication : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		/// <summary>
		/// Holds members of an incoming message that this contract does not declare, so they
		/// survive being read and written again; it has no DataMember of its own.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember, Column("ddxcn")]
		public int DDXCN { get; set; }

		[DataMember, Column("dxid")]
		public int DXID { get; set; }

		[DataMember, Column("ddxcn_sl")]
		public int SeverityLevel { get; set; }

		[DataMember, Column("fml_nav_code")]
		public int NavCode { get; set; }

		[DataMember, Column("dxid_desc56")]
		public string Description { get; set; }

		[DataMember, Column("generic_name")]
		public string GenericName { get; set; }

		[DataMember, Column("brand_name")]
		public string BrandName { get; set; }

		[DataMember, Column("generic_indicator")]
		public string IsGenericOK { get; set; }

		[DataMember, Column("selected_generic_ind")]
		public bool SelectedGeneric { get; set; }

		[DataMember, Column("search_icd9m")]
		public string SearchICD9M { get; set; }

		[DataMember, Column("end_date")]
		public DateTime EndDate { get; set; }

		[DataMember]
		public string Warning { get; set; }

		[DataMember]
		public bool Display { get; set; }

		#endregion	
		
		#region Constructors

		public Contraindication() {}

		/// <summary>
		/// A null source throws NullReferenceException at GetType; this() runs first, so the source
		/// values overwrite any defaults.
		/// </summary>
		public Contraindication(Contraindication source) : this()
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
