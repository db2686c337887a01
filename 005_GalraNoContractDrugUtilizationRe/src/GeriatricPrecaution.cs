/*
 * Holds one geriatric precaution for a drug, keyed by its code and GcnSeqNo, with a severity
 * level, description, comment and six organ-system indicators, each mapped to a named column and
 * sent as a data contract. It has no copy constructor.
 */
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "GeriatricPrecaution",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class GeriatricPrecaution : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember, Column("geri_code")]
		public int Code { get; set; }

		[DataMember, Column("gcn_seqno")]
		public int GcnSeqNo { get; set; }

		[DataMember, Column("geri_desc")]
		public string Description { get; set; }

		[DataMember, Column("geri_sl")]
		public int SeverityLevel { get; set; }	

		/// <summary>
		/// The six indicator flags are independent booleans; nothing here combines them or ties
		/// them to SeverityLevel.
		/// </summary>
		[DataMember, Column("geri_rnl")]
		public bool RenalIndicator { get; set; }

		[DataMember, Column("geri_hep")]
		public bool HepaticIndicator { get; set; }

		[DataMember, Column("geri_card")]
		public bool CardiovascularIndicator { get; set; }

		[DataMember, Column("geri_pulm")]
		public bool PulmonaryIndicator { get; set; }

		[DataMember, Column("geri_neur")]
		public bool NeurologicIndicator { get; set; }

		[DataMember, Column("geri_end")]
		public bool EndocrineIndicator { get; set; }

		[DataMember, Column("geri_cmnt")]
		public string Comment { get; set; }

		#endregion
	}
}
