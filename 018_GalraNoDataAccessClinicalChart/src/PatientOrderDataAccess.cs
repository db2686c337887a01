/*
 * Loads a patient's lab orders from the lab_nor table and returns them keyed by order number. Get
 * picks the enterprise and practice scope, from the Session when there is one and otherwise from
 * the constructor values. It then chooses one of two queries and runs it through a DatabaseClient.
 * GetOrders turns each reader row into a PatientOrder, filling in defaults and skipping NULL
 * columns where it checks for them. The scope lives in instance fields, so each Get call can
 * overwrite the scope that later calls will use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using GalraNo.iFX.Server.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.Contract.Orders;

namespace GalraNo.DataAccess.ClinicalChart
{
	using Core = GalraNo.Contract.ClinicalChart;

	/// <summary>
	/// The enterprise and practice IDs are kept per instance, and a call to Get can replace them,
	/// so the scope an instance uses depends on its last Get call.
	/// </summary>
	[InProcServiceBehavior]
	public class PatientOrderDataAccess : InProcServiceBase, IPatientOrderCrud, IPatientOrderGet
	{
		/// <summary>
		/// Returns only rows with delete_ind 'N', newest first by create_timestamp, limited to one
		/// enterprise, practice and person. Its select list matches the other queries column for
		/// column, which lets GetOrders read the results of any of them.
		/// </summary>
		private static string GetOrdersByPersonIDSql = @"SELECT o.order_num, o.enc_id, o.person_id, o.ufo_num, 
			o.delete_ind, o.generated_by, o.order_type, o.test_location, o.ordering_provider, o.enc_timestamp, 
			p.description, o.sign_off_date, l.location_name, o.test_status, o.ngn_status, o.test_desc, o.lab_id, 
			o.ng_order_ind, o.create_timestamp, o.modify_timestamp, o.sign_off_date_tz, o.create_timestamp_tz, 
			o.modify_timestamp_tz, o.created_by, o.modified_by, o.signoff_comments_ind, o.documents_ind,
			o.enc_timestamp_tz, u.last_name, u.first_name, u.mi, o.intrf_msg, o.practice_id, o.enterprise_id 
			FROM lab_nor o LEFT JOIN provider_mstr p ON o.ordering_provider = p.provider_id LEFT JOIN 
			location_mstr l ON o.test_location = l.location_id LEFT JOIN user_mstr u ON o.sign_off_person = 
			u.user_id WHERE o.enterprise_id = @enterpriseID AND o.practice_id = @practiceID AND o.person_id = 
			@personID AND o.delete_ind = 'N' ORDER BY o.create_timestamp DESC";


		/// <summary>
		/// Same select list, filter and order as GetOrdersByPersonIDSql, but with no practice
		/// condition, so orders from every practice in the enterprise are returned.
		/// </summary>
		private static string GetEnterpriseOrdersByPersonSql = @"SELECT o.order_num, o.enc_id, o.person_id, 
			o.ufo_num, o.delete_ind, o.generated_by, o.order_type, o.test_location, o.ordering_provider, 
			o.enc_timestamp, p.description, o.sign_off_date, l.location_name, o.test_status, o.ngn_status, 
			o.test_desc, o.lab_id, o.ng_order_ind, o.create_timestamp, o.modify_timestamp, o.sign_off_date_tz, 
			o.create_timestamp_tz, o.modify_timestamp_tz, o.created_by, o.modified_by, o.signoff_comments_ind, 
			o.documents_ind, o.enc_timestamp_tz, u.last_name, u.first_name, u.mi, o.intrf_msg, o.practice_id, 
			o.enterprise_id FROM lab_nor o LEFT JOIN provider_mstr p ON o.ordering_provider = p.provider_id LEFT JOIN 
			location_mstr l ON o.test_location = l.location_id LEFT JOIN user_mstr u ON o.sign_off_person = u.user_id 
			WHERE o.enterprise_id = @enterpriseID AND o.person_id = @personID AND o.delete_ind = 'N' 
			ORDER BY o.create_timestamp DESC";

        /// <summary>
        /// Filters by person only, with no enterprise or practice condition. Get does not use this
        /// query.
        /// </summary>
        private const string GetAllOrdersByPersonSql = "SELECT o.order_num, o.enc_id, o.person_id, o.ufo_num, o.delete_ind, o.generated_by, o.order_type, o.test_location, o.ordering_provider, o.enc_timestamp, p.description, o.sign_off_date, l.location_name, o.test_status, o.ngn_status, o.test_desc, o.lab_id, o.ng_order_ind, o.create_timestamp, o.modify_timestamp, o.sign_off_date_tz, o.create_timestamp_tz, o.modify_timestamp_tz, o.created_by, o.modified_by, o.signoff_comments_ind, o.documents_ind, o.enc_timestamp_tz, u.last_name, u.first_name, u.mi, o.intrf_msg, o.practice_id, o.enterprise_id FROM lab_nor o LEFT JOIN provider_mstr p ON o.ordering_provider = p.provider_id LEFT JOIN location_mstr l ON o.test_location = l.location_id LEFT JOIN user_mstr u ON o.sign_off_person = u.user_id WHERE o.person_id = @personID AND o.delete_ind = 'N' ORDER BY o.create_timestamp DESC";

		/// <summary>
		/// Both IDs start as empty strings and are bound as query parameters unless a constructor
		/// or the Session sets them.
		/// </summary>
		private string m_enterpriseId = string.Empty;
		private string m_practiceId = string.Empty;

        #region Constructor

        /// <summary>
        /// Leaves both scope IDs empty, so Get only filters on real IDs when a Session supplies
        /// them.
        /// </summary>
        public PatientOrderDataAccess()
        {
        }

		/// <summary>
		/// These values act as the scope only while Get finds no Session, because a Session
		/// overwrites them.
		/// </summary>
		public PatientOrderDataAccess( string enterpriseId, string practiceId )
		{
			m_enterpriseId = enterpriseId;
			m_practiceId = practiceId;
		}
        #endregion

        #region get

        /// <summary>
        /// Loads the patient's undeleted orders, keyed by order number. When enterpriseChart is
        /// true the query is limited to the current enterprise, ignoring practice; otherwise
        /// it is limited to the current enterprise and practice. An empty result gives an empty
        /// dictionary.
        /// </summary>
        public Dictionary<Guid, Core.PatientOrder> Get(Guid personId, bool enterpriseChart)
        {
            // When a Session is present, its IDs take precedence over the constructor values and
            // stay in the fields after the call returns.
            if (Session != null)
            {
                m_enterpriseId = Session.EnterpriseId;
                m_practiceId = Session.PracticeId;
            }

            IEnumerable<Core.PatientOrder> orders = null;
			// All three parameters are built before the branch, and each command binds only the
			// ones its query text uses.
			SmartParam personParam = new SmartParam( "@personID", personId );
			SmartParam enterpriseIDParam = new SmartParam( "@enterpriseID", m_enterpriseId );
			SmartParam practiceIDParam = new SmartParam( "@practiceID", m_practiceId );

			// Both branches fully read and close the reader inside this block, so the orders list
			// is already filled in memory before the client is disposed.
			using( DatabaseClient client = new DatabaseClient( GalraNo.Core.InstanceMgr.ProcessInstance,
				Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				if( enterpriseChart )
				{
					// Only the enterprise and person parameters are bound here because this query
					// text declares no practice placeholder.
					using( DBCommand cmd = client.CreateDBCommand( GetEnterpriseOrdersByPersonSql, enterpriseIDParam,
						personParam ) )
					{
						orders = GetOrders( cmd.ExecuteReader() );
					}
				}
				else
				{
					using( DBCommand cmd = client.CreateDBCommand( GetOrdersByPersonIDSql, enterpriseIDParam,
						practiceIDParam, personParam ) )
					{
						orders = GetOrders( cmd.ExecuteReader() );
					}
				}
			}

            // Dictionary.Add throws ArgumentException on a duplicate key, so two rows with the
            // same order_num would make Get fail instead of keeping one of them.
            Dictionary<Guid, Core.PatientOrder> orderData = new Dictionary<Guid, GalraNo.Contract.ClinicalChart.PatientOrder>();
			foreach( Core.PatientOrder order in orders )
			{
                orderData.Add(order.OrderNumber, order);
			}
            return orderData;
        }

        #endregion

        #region Add and Delete

        public void AddOrder(Core.PatientOrder order)
        {
            throw new NotImplementedException("");
        }

        #endregion

        /// <summary>
        /// Reads every row into a list in the order the query returns them. The reader is closed in
        /// the finally block even when a read or conversion throws. The caller's using then
        /// disposes the command.
        /// </summary>
        private IEnumerable<Core.PatientOrder> GetOrders( IDataReader reader )
        {
			IList<Core.PatientOrder> list = new List<Core.PatientOrder>();
			try
			{
				// A reader that is already closed gives an empty list, and the finally block still
				// calls Close on it.
				if( reader.IsClosed )
				{
					return list;
				}
				//order_num,	enc_id,	person_id,	ufo_num,	delete_ind,	generated_by,	order_type,	test_location,
				//ordering_provider,	enc_timestamp,	description,	sign_off_date,	location_name,	test_status,	ngn_status,	test_desc,
				//lab_id,	ng_order_ind,	create_timestamp,	modify_timestamp,	sign_off_date_tz,	create_timestamp_tz,	modify_timestamp_tz,	created_by,	
				//modified_by,	signoff_comments_ind,	documents_ind,	enc_timestamp_tz,	last_name,	first_name,	mi,	intrf_msg,	practice_id,	enterprise_id
				int orderNumIndex = reader.GetOrdinal( "order_num" );
				// Column positions are looked up once, before the loop, so each row is read by
				// index. GetOrdinal throws when a name is not in the result set, so these names
				// must stay in step with the select lists above.
				int encIDIndex = reader.GetOrdinal( "enc_id" );
				int personIDIndex = reader.GetOrdinal( "person_id" );
				int ufoNumIndex = reader.GetOrdinal( "ufo_num" );
				int deleteIndIndex = reader.GetOrdinal( "delete_ind" );
				int generatedIndex = reader.GetOrdinal( "generated_by" );
				int typeIndex = reader.GetOrdinal( "order_type" );
				int testLocIDIndex = reader.GetOrdinal( "test_location" );
				int orderingProdIndex = reader.GetOrdinal( "ordering_provider" );
				int encTS = reader.GetOrdinal( "enc_timestamp" );
				int providerIndex = reader.GetOrdinal( "description" );
				int signoffDateIndex = reader.GetOrdinal( "sign_off_date" );
				int locationNameIndex = reader.GetOrdinal( "location_name" );
				int statusIndex = reader.GetOrdinal( "test_status" );
				int ngStatusIndex = reader.GetOrdinal( "ngn_status" );
				int testDescIndex = reader.GetOrdinal( "test_desc" );
				int labIdIndex = reader.GetOrdinal( "lab_id" );
				int ngOrderIndex = reader.GetOrdinal( "ng_order_ind" );
				int createTSIndex = reader.GetOrdinal( "create_timestamp" );				
				int modifyTSIndex = reader.GetOrdinal( "modify_timestamp" );	
				int signDTZIndex = reader.GetOrdinal( "sign_off_date_tz" );				
				int createDTZIndex = reader.GetOrdinal( "create_timestamp_tz" );				
				int modifydTZIndex = reader.GetOrdinal( "modify_timestamp_tz" );	
				int createdByIndex = reader.GetOrdinal( "created_by" );
				int modifiedByIndex = reader.GetOrdinal( "modified_by" );
				int signOffCommentsIndex = reader.GetOrdinal( "signoff_comments_ind" );
				int documentsIndex = reader.GetOrdinal( "documents_ind" );
				int encTSTZ = reader.GetOrdinal( "enc_timestamp_tz" );
				int lastNameIndex = reader.GetOrdinal( "last_name" );
				int firstNameIndex = reader.GetOrdinal( "first_name" );
				int interfaceMessage = reader.GetOrdinal( "intrf_msg" );
				int practiceID = reader.GetOrdinal( "practice_id" );
				int enterpriseID = reader.GetOrdinal( "enterprise_id" );

				// Each row builds a new PatientOrder. The order number, encounter, UFO number,
				// practice, enterprise, order type, creator, modifier and the two indicator
				// columns are read without an IsDBNull check.
				while( reader.Read() )
				{
					Core.PatientOrder order = new Core.PatientOrder();
					order.OrderNumber = reader.GetGuid( orderNumIndex );
					order.EncounterID = reader.GetGuid( encIDIndex );
					order.UFONumber = reader.GetString( ufoNumIndex );
					order.PracticeID = reader.GetString( practiceID );
					order.EnterpriseID = reader.GetString( enterpriseID );
					if( !reader.IsDBNull( personIDIndex ) )
					{
						order.PersonID = reader.GetGuid( personIDIndex );
					}
					// Only the exact value "Y" sets DeleteInd. Both queries filter on delete_ind
					// 'N', so orders loaded here keep false.
					if( reader.GetString( deleteIndIndex ) == "Y" )
					{
						order.DeleteInd = true;
					}
					// Unknown is the fallback when generated_by is NULL. Otherwise the text is
					// mapped by Convert.ToApplication.
					order.GeneratedBy = GalraNo.Contract.ClinicalChart.Application.Unknown;
					if( !reader.IsDBNull( generatedIndex ) )
					{
						order.GeneratedBy = GalraNo.Contract.Orders.Convert.ToApplication( reader.GetString( generatedIndex ) );
					}
					// Diagnostic is the fallback for an empty order_type. Otherwise only the first
					// character is mapped, so "D" and "Dx" map the same way.
					order.OrderType = GalraNo.Contract.ClinicalChart.OrderType.Diagnostic;
					string orderType = reader.GetString( typeIndex );
					if( !string.IsNullOrEmpty( orderType ) )
					{
						order.OrderType = GalraNo.Contract.Orders.Convert.ToOrderType( orderType[0] );
					}
					if( !reader.IsDBNull( ngStatusIndex ) )
					{
						order.GalraNoStatus = reader.GetString( ngStatusIndex );
					}

					
					if (!reader.IsDBNull(interfaceMessage))
					{
						order.InterfaceMessage = reader.GetString(interfaceMessage);
					}

					// The sign-off name comes from the joined user row. With last "A" and first
					// "B" it is "A, B". With only one part it is that part alone. With neither,
					// SignoffPerson is set to first, which may be null or empty.
					string last = null;
					if( !reader.IsDBNull( lastNameIndex ) )
					{
						last = reader.GetString( lastNameIndex );
					}
					string first = null;
					if( !reader.IsDBNull( firstNameIndex ) )
					{
						first = reader.GetString( firstNameIndex );
					}
					if( string.IsNullOrEmpty( last ) )
					{
						order.SignoffPerson = first;
					}
					else
					{
						if( string.IsNullOrEmpty( first ) )
						{
							order.SignoffPerson = last;
						}
						else
						{
							order.SignoffPerson = string.Format( "{0}, {1}", last, first );
						}
					}
					// The IDs come from the order row itself, and the names come from the LEFT
					// JOINs. An ID can therefore be set while its matching name stays unset when
					// no provider or location row matches.
					if( !reader.IsDBNull( testLocIDIndex ) )
					{
						order.TestLocationID = reader.GetGuid( testLocIDIndex );
					}
					if( !reader.IsDBNull( orderingProdIndex ) )
					{
						order.OrderingProviderID = reader.GetGuid( orderingProdIndex );
					}
					if( !reader.IsDBNull( providerIndex ) )
					{
						order.OrderingProvider = reader.GetString( providerIndex );
					}
					if( !reader.IsDBNull( locationNameIndex ) )
					{
						order.TestLocation = reader.GetString( locationNameIndex );
					}
					if( !reader.IsDBNull( statusIndex ) )
					{
						order.TestStatus = reader.GetString( statusIndex );
					}
					if( !reader.IsDBNull( testDescIndex ) )
					{
						order.OrderDescription = reader.GetString( testDescIndex );
					}
					if( !reader.IsDBNull( labIdIndex ) )
					{
                        // lab_id is read as a 32-bit integer, so the column must hold a type the
                        // reader can return through GetInt32.
                        order.LabID = reader.GetInt32(labIdIndex); 
					}
					order.CreatedBy = reader.GetInt32( createdByIndex );
					order.ModifiedBy = reader.GetInt32( modifiedByIndex );
					// Only "Y" makes these flags true. Any other string, such as "N" or "y", gives
					// false.
					order.HasComments = reader.GetString( signOffCommentsIndex ) == "Y" ? true : false;
					order.HasDocuments = reader.GetString( documentsIndex ) == "Y" ? true : false;
					list.Add( order );
				}
			}
			finally
			{
				// Closing here frees the reader on both the normal and the exception path, before
				// the command's using block ends.
				reader.Close();
			}
			// The list keeps the create_timestamp DESC order of the query, and Get then copies it
			// into the dictionary.
			return list;
        }

    }
}
