/*
 * Defines the two enumerations that classify review findings: EventType numbers the kinds 0 to 12
 * in sequence, while WarningType gives each kind its own bit so values can be combined.
 */
using System.Runtime.Serialization;

namespace GalraNo.Contract.DrugUtilizationReview
{
	[DataContract(Name = "EventType",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public enum EventType
	{
		[EnumMember]
		None = 0,

		[EnumMember]
		DrugDrug = 1,

		[EnumMember]
		DrugAllergy = 2,

		[EnumMember]
		DrugDuplicate = 3,

		[EnumMember]
		DrugCondition = 4,

		[EnumMember]
		RefillLimit = 5,

		[EnumMember]
		UDMAlert = 6,

		[EnumMember]
		DrugLab = 7,

		[EnumMember]
		UDAAlert = 8,

		[EnumMember]
		IneffectiveMedAlert = 9,

		[EnumMember]
		DURCancelled = 10,

		[EnumMember]
		PediatricPrecaution = 11,

		[EnumMember]
		GeriatricPrecaution = 12
	}

	/// <summary>
	/// Numbers differ between the enums for most names, e.g. DrugDuplicate is 3 as an EventType but
	/// 4 as a WarningType, so casting the integer across maps to another name; (WarningType)3 is
	/// DrugDrug and DrugAllergy combined.
	/// </summary>
	[DataContract(
		Name = "WarningType",
		Namespace = "GalraNo.Contract.DrugUtilizationReview")]
	public enum WarningType
	{
		[EnumMember]
		None = 0,

		[EnumMember]
		DrugDrug = 1,

		[EnumMember]
		DrugAllergy = 2,

		[EnumMember]
		DrugDuplicate = 4,

		[EnumMember]
		DrugCondition = 8,

		[EnumMember]
		RefillLimit = 16,

		[EnumMember]
		UDMAlert = 32,

		[EnumMember]
		DrugLab = 64,

		[EnumMember]
		Unknown = 128,

		[EnumMember]
		UDAAlert = 256,

		[EnumMember]
		IneffectiveMedAlert = 512,

		[EnumMember]
		PediatricPrecaution = 1024,

		[EnumMember]
		GeriatricPrecaution = 2048
	}
}
