/*
 * Collects the switches and numeric levels that steer a drug utilization review: which checks run,
 * which review modes apply, which warning kinds demand entered text, and the contraindication
 * levels and geriatric age. It has no constructor, so an instance built in code starts with every
 * flag false and every number zero.
 */
using System.Runtime.Serialization;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "DURPreferences",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class DURPreferences : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }

		#region Data Members

		[DataMember]
		public bool CheckInteraction { get; set; }

		[DataMember]
		public bool CheckContraindications { get; set; }

		[DataMember]
		public bool CheckDuplicateMeds { get; set; }

		[DataMember]
		public bool IsRenew { get; set; }

		[DataMember]
		public bool IsReviewMode { get; set; }

		[DataMember]
		public bool IsCheckUDM { get; set; }

		[DataMember]
		public bool IncludeStoppedToday { get; set; }

		[DataMember]
		public bool TextRequiredForContraindication { get; set; }

		[DataMember]
		public bool TextRequiredForAllergy { get; set; }

		[DataMember]
		public bool TextRequiredForDrug { get; set; }

		[DataMember]
		public bool TextRequiredForDuplicateMedication { get; set; }

		/// <summary>
		/// The Default and non-Default level pairs are separate members; nothing in this class
		/// derives one from the other or from UseContraindicationLevel.
		/// </summary>
		[DataMember]
		public int ContraindicationDirectLevelDefault { get; set; }

		[DataMember]
		public int ContraindicationRelatedLevelDefault { get; set; }

		[DataMember]
		public int GeriatricAge { get; set; }

		[DataMember]
		public bool UseContraindicationLevel { get; set; }

		[DataMember]
		public int ContraindicationDirectLevel { get; set; }

		[DataMember]
		public int ContraindicationRelatedLevel { get; set; }

		#endregion
	}
}
