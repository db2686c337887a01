/*
 * Pairs an audit Guid with an integer mask as a small data contract; it has no copy constructor,
 * and unknown incoming members land in ExtensionData.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "DURAuditInformation",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class DURAuditInformation : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember]
		public Guid AuditId { get; set; }
		
		[DataMember]
		public int AuditMask { get; set; }

		#endregion
	}
}
