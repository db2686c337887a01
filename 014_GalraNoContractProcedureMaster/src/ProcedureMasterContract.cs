/*
 * Declares the WCF data and service contracts for reading service categories and searching
 * procedure records. A caller fills a SearchCriteria and passes it to
 * IProcedureMasterManager.Search, which returns ProcedureMaster items, while Load and
 * IServiceCategoryMaster.Get both return ServiceCategoryMaster lists. Each Column attribute ties a
 * property to a column name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;
using System.ServiceModel;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.ProcedureMaster
{ 
	[DataContract(Name="ServiceCategoryMaster", Namespace="GalraNo.Contract.ProcedureMaster")]
	public class ServiceCategoryMaster:  IExtensibleDataObject
	{
		/// <summary>
		/// Holds any members that arrive in a message but are not declared here, so they are sent
		/// back out rather than lost; it carries no DataMember itself.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
		[DataMember]
		[Column("svc_category_id")]
		public Guid ServiceCategoryId { get; set; }

		[DataMember]
		[Column("description")]
		public string Description { get; set; }
	}
	[DataContract(Name="SearchCriteria", Namespace="GalraNo.Contract.ProcedureMaster")]
	public class SearchCriteria:  IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }
		/// <summary>
		/// Starts as an empty string rather than null when the object is built with new; the same
		/// holds for the other two backing fields.
		/// </summary>
		private string _service_item_id = string.Empty;
		[DataMember]
		[Column("service_item_id")]
		public string ServiceItemId {
			get {
				return _service_item_id;
			}
			set {
				_service_item_id = value;
			}
		}

		private string _ServiceItemDescription = string.Empty;
		[Column("service_item_desc")]
		[DataMember]
		public string ServiceItemDescription {
			get {
				return _ServiceItemDescription;
			}
			set {
				_ServiceItemDescription = value;
			}
		}

		/// <summary>
		/// An unset category is Guid.Empty, not null, because Guid is a value type.
		/// </summary>
		private Guid _ServiceCategoryId = Guid.Empty;
		[DataMember]
		[Column("svc_category_id")]
		public Guid ServiceCategoryId {
			get {
				return _ServiceCategoryId;
			}
			set {
				_ServiceCategoryId = value;
			}
		}
	}
	[DataContract(Name="ProcedureMaster", Namespace="GalraNo.Contract.ProcedureMaster")]
	public class ProcedureMaster : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember]
		[Column("service_item_id")]
		public string ServiceItemId{ get; set; }

		[Column("cpt4_code_id")]
		[DataMember]
        public string CPT4CodeId { get; set; }

		[Column("service_item_desc")]
		[DataMember]
		public string ServiceItemDescription { get; set; }
	}
	[ServiceContract(Namespace="http://www.contracts.example")]
	public interface IServiceCategoryMaster : IService
	{
		[OperationContract]
		IEnumerable<ServiceCategoryMaster> Get();
	}
	[ServiceContract(Namespace="http://www.contracts.example")]
	public interface IProcedureMasterManager : IService
	{
		/// <summary>
		/// Returns the same ServiceCategoryMaster type as IServiceCategoryMaster.Get, so both
		/// contracts share one category shape.
		/// </summary>
		[OperationContract]
		IEnumerable<ServiceCategoryMaster> Load();

		[OperationContract]
		IEnumerable<ProcedureMaster> Search(SearchCriteria searchCriteria);
	}
}
