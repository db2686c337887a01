/*
 * Describes one problem found by a drug utilization review: its kind as both an EventType and a
 * WarningType, its severity and texts, the monograph, and flags for whether it is required,
 * acknowledged and displayed. The constructor gives every member an explicit starting value, so an
 * instance built in code has empty strings rather than nulls and None for both enum kinds.
 */
using System.Runtime.Serialization;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(
		Name = "DrugInteractionProblem",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public class DrugInteractionProblem : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember]
		public bool IsRequired { get; set; }

		[DataMember]
		public bool Acknowledged { get; set; }

		[DataMember]
		public bool Display { get; set; }

		[DataMember]
		public int SeverityLevel { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public string Cause { get; set; }

		[DataMember]
		public string Warning { get; set; }

		[DataMember]
		public string WarningDetail { get; set; }

		[DataMember]
		public WarningType WarningType { get; set; }

		[DataMember]
		public EventType EventType { get; set; }

		[DataMember]
		public string CauseText { get; set; }

		[DataMember]
		public string OverrideText { get; set; }

		[DataMember]
		public int CreatedBy { get; set; }

		[DataMember]
		public string MonographTitle { get; set; }

		[DataMember]
		public string MonographText { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Instances read by DataContractSerializer skip this constructor, so strings missing from
		/// a message are still null.
		/// </summary>
		public DrugInteractionProblem()
		{
			IsRequired = false;
			Acknowledged = false;
			Display = false;
			SeverityLevel = 0;
			Description = string.Empty;
			Cause = string.Empty;			
			Warning = string.Empty;
			WarningDetail = string.Empty;
			WarningType = WarningType.None;
			EventType = EventType.None;
			CauseText = string.Empty;
			OverrideText = string.Empty;
			CreatedBy = 0;
			MonographTitle = string.Empty;
			MonographText = string.Empty;
		}

		#endregion
	}
}
