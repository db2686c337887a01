/*
 * Holds one pediatric precaution for a drug: its code, GcnSeqNo, description, severity level, age
 * range and precaution text, each mapped to a named column and serialized as a data contract.
 */
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "PediatricPrecaution",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class PediatricPrecaution : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember, Column("pedi_code")]
		public int Code { get; set; }

		[DataMember, Column("gcn_seqno")]
		public int GcnSeqNo { get; set; }

		[DataMember, Column("pedi_desc")]
		public string Description { get; set; }

		[DataMember, Column("pedi_sl")]
		public int SeverityLevel { get; set; }	

		/// <summary>
		/// MinAge and MaxAge are plain integers with no check here that MinAge is not above MaxAge.
		/// </summary>
		[DataMember, Column("pedi_minag")]
		public int MinAge { get; set; }

		[DataMember, Column("pedi_maxag")]
		public int MaxAge { get; set; }

		[DataMember, Column("pedi_prctn")]
		public string Precaution { get; set; }

		#endregion
	}
}
