/*
 * Holds the allergy type, allergy id and person that a drug-allergy check is asked about,
 * serialized as a data contract, with a reflection-based copy constructor like the other contracts
 * in this namespace.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "DURAllergyCriteria",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class DURAllergyCriteria : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember]
		public int AllergyTypeId { get; set; }

		[DataMember]
		public string AllergyId { get; set; }

		[DataMember]
		public Guid PersonId { get; set; }

		#endregion
	
		#region Constructors

		public DURAllergyCriteria() {}

		/// <summary>
		/// The filter delegate accepts every member, so public and private, instance and static
		/// fields and properties are all assigned from source; reference values are shared, not
		/// cloned.
		/// </summary>
		public DURAllergyCriteria(DURAllergyCriteria source) : this()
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
