/*
 * Reads and writes clinical to-do tasks and the data around them: categories, tabs, workgroups,
 * favorites and accept or reject responses. Every method opens its own DatabaseClient from the
 * main database settings, builds SQL text, and binds values through SmartParam. Most parameters
 * come from the Session's enterprise, practice and user ids. GetTasks and Get share two helpers,
 * GetTaskSelectSql for the column list and FillTaskFromReader for row mapping, and both pass the
 * same patient-share flag to each so the selected columns and the mapped columns stay in step. The
 * write methods run their statements one after another on one client, and each operation sets
 * TransactionScopeRequired to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;

using GalraNo.iFX.Core;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Data.Entity;

using GalraNo.Core;
using GalraNo.Data;
using static GalraNo.Data.DBCommand;

using GalraNo.Contract.ClinicalTasking;

namespace GalraNo.DataAccess.ClinicalTasking
{
	#region Clinical Tasking Data Access
	/// <summary>
	/// In-process service class that implements IClinicalTaskingDataAccess. It keeps no fields of
	/// its own, so each call works only from its arguments, the Session and the settings.
	/// </summary>
	[InProcServiceBehavior()]
	public class ClinicalTaskingDataAccess : InProcServiceBase, IClinicalTaskingDataAccess
	{
		#region IClinicalTaskingDataAccess Members

		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<ToDoTask> GetTasks( DateTime startDate, DateTime endDate, bool showCompleted, bool showDeleted,
													bool showAssignedToOthers, IEnumerable<Guid> categories, int limitTasks )
		{
			// Universal preference with a default of false. While it is false, both queries are
			// limited to the session's enterprise and practice. When it is true, tasks from every
			// facility are returned.
			bool B_CURRENT_GET_ALL = PreferenceHelper.GetUniversalPreference<bool>( false,
																					UniversalPreferenceKey.ClinicalTasksShowAllFacilities );

			// Determine if auto-share is on.
			bool B_SHARE_PATIENTS = ( UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId) != PatientShareType.None );

			// Each result row adds one task here. If nothing matches, the list is returned empty.
			List<ToDoTask> tasks = new List<ToDoTask>();

			#region Build the SELECT statement.

			// Declare the Select statement.
			string _sqlTaskSelect = GetTaskSelectSql( B_SHARE_PATIENTS, "P", "PA", "X" );

			#region Create category join, if necessary.

			// A null categories argument and an empty one behave the same: no join is added and no
			// category filter applies.
			string _sqlCategoryJoin = string.Empty;
			// Count() enumerates categories once here, and the foreach below enumerates it a
			// second time.
			int _categoryCount = ( categories != null ? categories.Count() : 0 );
			bool _hasCategories = ( _categoryCount > 0 );
			if ( _hasCategories )
			{
				// These are INNER JOINs, so only tasks linked to at least one of the requested
				// categories remain. A task that matches two of the categories yields two
				// identical rows, because no category column is selected. The UNION then merges
				// them into one.
				_sqlCategoryJoin = "INNER JOIN todo_categ_xref tcx WITH (NOLOCK) ON tcx.task_id = U.task_id " +
									"INNER JOIN todo_categ_list tcl WITH (NOLOCK) ON tcl.categ_id = tcx.categ_id " +
									"AND tcl.categ_id IN (";
				// i counts the GUIDs already written so that a comma goes after every entry except
				// the last. For example, three GUIDs produce 'g1', 'g2', 'g3' with no trailing
				// comma.
				int i = 0;
				foreach ( Guid category in categories )
				{
					// Each Guid is written in its default hyphenated text form inside single
					// quotes, so it is compared as a literal in the IN list.
					_sqlCategoryJoin += "'" + category + "'";
					if ( ( i + 1 ) != _categoryCount )
						_sqlCategoryJoin += ", ";
					++i;
				}
				// Closes the IN list. The trailing space keeps the LEFT OUTER JOIN appended next
				// from running into it.
				_sqlCategoryJoin += ") ";
			}

			#endregion

			#region Build task query #1.

			// Using 2 queries for performance. Part 1.

			StringBuilder _sqlTasks1 = new StringBuilder( " FROM (user_todo_list U WITH (NOLOCK) " );
			// Add the category join conditions if necessary.
			if ( _hasCategories ) _sqlTasks1.Append( _sqlCategoryJoin );
			// Clinical_Patient manager does not make use of the Person_Alias table.
			_sqlTasks1.Append( "LEFT OUTER JOIN person P WITH (NOLOCK) ON U.pat_acct_id = P.person_id) " +
								"LEFT OUTER JOIN patient PA WITH (NOLOCK) ON (PA.person_id = P.person_id " +
								"AND PA.enterprise_id = @privacy_enterprise_id1 AND PA.practice_id = @privacy_practice_id1) " );

			// Include columns from the filter table if sharing is on.
			if ( B_SHARE_PATIENTS )
				_sqlTasks1.Append( "LEFT OUTER JOIN user_person_filter X WITH (NOLOCK) ON (X.person_id = P.person_id " +
									"AND X.user_id = @filter_user_id1 AND X.enterprise_id = @filter_enterprise_id1 " +
									"AND X.practice_id = @filter_practice_id1) " );

			#region WHERE

			// Opens two parentheses. The optional unassigned filter lands inside the user_id
			// branch only. With showAssignedToOthers false, the result reads WHERE ((U.user_id =
			// @simple_user_id AND (U.task_assgn Is Null OR U.task_assgn = '') ) OR (U.task_owner =
			// @owner_user_id AND U.task_assgn = 'A')).
			_sqlTasks1.Append( "WHERE ((U.user_id = @simple_user_id" );
			// Filter out tasks that are assigned to other users.
			if ( !showAssignedToOthers ) _sqlTasks1.Append( " AND (U.task_assgn Is Null OR U.task_assgn = '') " );

			// The closing "))" ends the whole OR group. This is why the completed, deleted,
			// facility and date conditions appended later with AND apply to both alternatives.
			_sqlTasks1.Append( String.Format( ") OR (U.task_owner = @owner_user_id " +
												"AND U.task_assgn = '{0}'))", 'A' ) );

			#endregion

			#endregion

			#region Build task query #2.

			// Repeats the base joins of query 1, but its parameter names end in 2. Every
			// placeholder in the combined statement therefore has its own entry in taskGetParams.
			StringBuilder _sqlTasks2 = new StringBuilder( " FROM (user_todo_list U WITH (NOLOCK) " );
			// Add the category join conditions if necessary.
			if ( _hasCategories ) _sqlTasks2.Append( _sqlCategoryJoin );
			// Clinical_Patient manager does not make use of the Person_Alias table.
			_sqlTasks2.Append( "LEFT OUTER JOIN person P WITH (NOLOCK) ON U.pat_acct_id = P.person_id) " +
								"LEFT OUTER JOIN patient PA WITH (NOLOCK) ON (PA.person_id = P.person_id " +
								"AND PA.enterprise_id = @privacy_enterprise_id2 AND PA.practice_id = @privacy_practice_id2) " );

			// Joins specific to this query.
			_sqlTasks2.Append( "LEFT OUTER JOIN todo_assign A WITH (NOLOCK) ON (U.task_id = A.task_id " +
								"AND A.assigned_to = @assigned_to_user_id) " +
								"LEFT OUTER JOIN group_assign T WITH (NOLOCK) ON (U.task_id = T.task_id " +
								"AND T.response IS NULL) " +
								"LEFT OUTER JOIN user_response R WITH (NOLOCK) ON (R.task_id = T.task_id " +
								"AND R.user_id = @user_response_user_id) " +
								"LEFT OUTER JOIN task_workgroup_mstr G WITH (NOLOCK) ON T.group_id = G.workgroup_id " +
								"LEFT OUTER JOIN task_workgroup_user_xref M WITH (NOLOCK) ON (M.workgroup_id = G.workgroup_id " +
								"AND M.user_id = @workgroup_user_id) " );

			// Include columns from the filter table if sharing is on.
			if ( B_SHARE_PATIENTS )
				_sqlTasks2.Append( "LEFT OUTER JOIN user_person_filter X WITH (NOLOCK) ON (X.person_id = P.person_id " +
									"AND X.user_id = @filter_user_id2 AND X.enterprise_id = @filter_enterprise_id2 " +
									"AND X.practice_id = @filter_practice_id2) " );

			#region WHERE

			// Skips tasks whose user_id is the session user, because query 1 already covers those.
			// Keeps rows where the user is a member of an assigned workgroup (M) or is directly
			// assigned (A), and task_assgn is 'G', 'Y' or 'A'. The direct response must be missing
			// or equal to the converter's non-group Accepted code. The group-level response must
			// be missing or equal to its group Accepted code. The group join only matches
			// group_assign rows whose response is still NULL.
			_sqlTasks2.Append( String.Format( "WHERE U.user_id <> @complex_user_id " +
												"AND (M.user_id Is Not Null OR A.assigned_to Is Not Null) " +
												"AND (U.task_assgn = '{0}' OR U.task_assgn = '{1}' OR U.task_assgn = '{2}') " +
												"AND (A.responce_flag IS NULL OR A.responce_flag = '{3}') " +
												"AND (R.response IS NULL OR R.response = '{4}')",
													'G', 'Y',
													'A', TaskEnumConverter.ToChar( TaskResponse.Accepted, false ),
													TaskEnumConverter.ToChar( TaskResponse.Accepted, true ) ) );

			#endregion

			#endregion

			#region Build common conditions.

			// These conditions are appended after each WHERE clause, which already ends with a
			// closed group. The same text therefore works unchanged on both builders.
			if ( !showCompleted )
			{
				// Uses the converter's character for false, so with showCompleted false only rows
				// stored with that code are returned.
				string _sqlCompleted = String.Format( " AND U.task_completed = '{0}'", TaskEnumConverter.ToChar( false ) );
				_sqlTasks1.Append( _sqlCompleted );
				_sqlTasks2.Append( _sqlCompleted );
			}

			if ( !showDeleted )
			{
				// Rows with a NULL task_deleted count as not deleted, so they stay visible when
				// showDeleted is false.
				string _sqlDeleted = String.Format( " AND (U.task_deleted = '{0}' OR U.task_deleted Is NULL)", TaskEnumConverter.ToChar( false ) );
				_sqlTasks1.Append( _sqlDeleted );
				_sqlTasks2.Append( _sqlDeleted );
			}

			// Filter out Tasks that don't match the current facility.
			if ( !B_CURRENT_GET_ALL )
			{
				// Uses separate 1 and 2 parameters. They are bound in taskGetParams under the same
				// !B_CURRENT_GET_ALL check that emits them here.
				_sqlTasks1.Append( " AND (U.enterprise_id = @current_enterprise_id1 AND U.practice_id = @current_practice_id1)" );
				_sqlTasks2.Append( " AND (U.enterprise_id = @current_enterprise_id2 AND U.practice_id = @current_practice_id2)" );
			}

			// Select only the tasks that fit within specified date range.
			_sqlTasks1.Append( " AND (U.task_due_date >= @date_start1" +
								" AND U.task_due_date <= @date_end1)" );
			// Both bounds use >= and <=. A task due exactly at endDate is included, and one due a
			// moment after it is excluded.
			_sqlTasks2.Append( " AND (U.task_due_date >= @date_start2" +
								" AND U.task_due_date <= @date_end2)" );

			#endregion

			#endregion

			#region Assemble the abridged SQL statement.

			// Create SELECT.
			StringBuilder _sqlTaskGet = new StringBuilder( "SELECT " );
			// Create TOP limitTasks and table alias.
			if ( limitTasks > 0 )
			{
				// Inside the derived table aliased U, the person, patient and filter columns are
				// exposed under U as well. The outer list therefore uses "U" for all three
				// aliases. For example, limitTasks = 50 gives SELECT TOP 50 U.enterprise_id, …,
				// U.last_name, …, U.privacy_level FROM (SELECT … UNION SELECT DISTINCT …) AS U
				// ORDER BY ….
				string _sqlSubSelect = GetTaskSelectSql( B_SHARE_PATIENTS, "U", "U", "U" );
				// limitTasks is an int and is formatted straight into the text as the TOP count.
				_sqlTaskGet.Append( String.Format( "TOP {0} {1} FROM (SELECT ", limitTasks, _sqlSubSelect ) );
			}

			// Add the SELECT columns.
			_sqlTaskGet.Append( _sqlTaskSelect );
			// Add the first left outer join.
			_sqlTaskGet.Append( _sqlTasks1 );

			// Add the UNION.
			_sqlTaskGet.Append( " UNION SELECT DISTINCT " );
			// Add the SELECT columns.
			_sqlTaskGet.Append( _sqlTaskSelect );
			// Add the second left outer join.
			_sqlTaskGet.Append( _sqlTasks2 );

			// Close the sub-query if limitTasks is > 0.
			if ( limitTasks > 0 ) _sqlTaskGet.Append( ") AS U" );

			// Order tasks by due date, completed status, priority, and create date.
			_sqlTaskGet.Append( " ORDER BY U.task_due_date DESC, " +
								"U.task_completed, U.task_priority, U.create_timestamp" );

			// The parameter list must match the placeholders in the built SQL. Share-dependent and
			// facility-dependent parameters are added only under the same flags that emitted their
			// placeholders. The order here follows the order of the clauses in the text.
			List<SmartParam> taskGetParams = new List<SmartParam>();
			taskGetParams.Add( new SmartParam( "@privacy_enterprise_id1", Session.EnterpriseId ) );
			taskGetParams.Add( new SmartParam( "@privacy_practice_id1", Session.PracticeId ) );
			if ( B_SHARE_PATIENTS )
			{
				taskGetParams.Add( new SmartParam( "@filter_user_id1", Session.UserId ) );
				taskGetParams.Add( new SmartParam( "@filter_enterprise_id1", Session.EnterpriseId ) );
				taskGetParams.Add( new SmartParam( "@filter_practice_id1", Session.PracticeId ) );
			}
			// Query 1 binds the session user id under two names, one for the user_id branch and
			// one for the owner branch.
			taskGetParams.Add( new SmartParam( "@simple_user_id", Session.UserId ) );
			taskGetParams.Add( new SmartParam( "@owner_user_id", Session.UserId ) );

			taskGetParams.Add( new SmartParam( "@privacy_enterprise_id2", Session.EnterpriseId ) );
			taskGetParams.Add( new SmartParam( "@privacy_practice_id2", Session.PracticeId ) );
			// Query 2 needs the session user id four times: for the direct assignment, the
			// response join, the workgroup membership and the exclusion in its WHERE clause.
			taskGetParams.Add( new SmartParam( "@assigned_to_user_id", Session.UserId ) );
			taskGetParams.Add( new SmartParam( "@user_response_user_id", Session.UserId ) );
			taskGetParams.Add( new SmartParam( "@workgroup_user_id", Session.UserId ) );
			if ( B_SHARE_PATIENTS )
			{
				taskGetParams.Add( new SmartParam( "@filter_user_id2", Session.UserId ) );
				taskGetParams.Add( new SmartParam( "@filter_enterprise_id2", Session.EnterpriseId ) );
				taskGetParams.Add( new SmartParam( "@filter_practice_id2", Session.PracticeId ) );
			}
			// Binds the session user id used by query 2 to exclude the user's own tasks.
			taskGetParams.Add( new SmartParam( "@complex_user_id", Session.UserId ) );
			if ( !B_CURRENT_GET_ALL )
			{
				// Binds the session facility ids for both queries, matching the placeholders added
				// when B_CURRENT_GET_ALL is false.
				taskGetParams.Add( new SmartParam( "@current_enterprise_id1", Session.EnterpriseId ) );
				taskGetParams.Add( new SmartParam( "@current_practice_id1", Session.PracticeId ) );
				taskGetParams.Add( new SmartParam( "@current_enterprise_id2", Session.EnterpriseId ) );
				taskGetParams.Add( new SmartParam( "@current_practice_id2", Session.PracticeId ) );
			}
			// Both queries receive the same start and end dates under distinct names.
			taskGetParams.Add( new SmartParam( "@date_start1", startDate ) );
			taskGetParams.Add( new SmartParam( "@date_end1", endDate ) );
			taskGetParams.Add( new SmartParam( "@date_start2", startDate ) );
			taskGetParams.Add( new SmartParam( "@date_end2", endDate ) );

			#endregion
		
			// Opens the client for the one SELECT. The client is disposed when the using block
			// ends, after all rows have been read.
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				// Runs the assembled SQL with the bound parameters. Rows come back in the ORDER BY
				// sequence: newest due date first, then completed flag, priority and create time.
				using ( SmartDataTable _table = new SmartDataTable( _sqlTaskGet.ToString(), _client, taskGetParams.ToArray() ) )
				{
					foreach ( SmartRow _row in _table )
					{
						ToDoTask _task = new ToDoTask();

						// The share flag is passed on so that incl_ind and excl_ind are read only
						// when GetTaskSelectSql selected them.
						FillTaskFromReader( _task, _row, B_SHARE_PATIENTS );

						tasks.Add( _task );
					}
				}
			}

			return tasks;
		}

		
		/// <summary>
		/// Inserts one user_todo_list row keyed by task.UniqueId, then one row per assigned user,
		/// one per assigned group and one per category, all with the same id. The caller supplies
		/// the id and both timestamps. created_by and modified_by are both set to task.UserId.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public void Add( ClinicalTask task )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				// Counts the recipients as assigned users plus assigned groups. A null collection
				// counts as 0.
				int _assignedCount = ( ( task.AssignedUsers != null ) ? task.AssignedUsers.Count() : 0 ) +
										( ( task.AssignedGroups != null ) ? task.AssignedGroups.Count() : 0 );
				// Picks the assignment code. With 0 recipients it stays a space. With exactly 1
				// user or 1 group it becomes 'Y'. With 1 user plus 1 group, or any 2 or more, it
				// becomes 'G'.
				char _assignedCode = ' ';
				if ( _assignedCount == 1 )
				{
					_assignedCode = 'Y';
				}
				else
					if ( _assignedCount > 1 )
					{
						_assignedCode = 'G';
					}

				// All twenty columns are bound by name. The task_deleted, task_owner and
				// rejected_ind columns are not set by this insert.
				string _sqlTask = "INSERT INTO user_todo_list (" +
									"enterprise_id, practice_id, user_id, task_id, task_priority, " +
									"task_due_date, task_subj, task_desc, task_assgn, task_completed, " +
									"read_flag, pat_acct_id, pat_enc_id, pat_item_type, " +
									"pat_item_id, pat_item_desc, created_by, modified_by, create_timestamp, " +
									"modify_timestamp) " +
				  "VALUES (@enterprise_id, @practice_id, @user_id, @task_id, @task_priority, @task_due_date, @task_subj, " +
						"@task_desc, @task_assgn, @task_completed, @read_flag, @pat_acct_id, @pat_enc_id, @pat_item_type, " +
						"@pat_item_id, @pat_item_desc, @created_by, @modified_by, @create_timestamp, @modify_timestamp)";

				// A null Subject, Description, AttachedItemId or AttachedItemDescription is stored
				// as an empty string. The person and encounter ids are bound with an explicit GUID
				// type and input direction.
				_client.ExecuteNonQuery( _sqlTask,
											new SmartParam( "@enterprise_id", task.EnterpriseId ),
											new SmartParam( "@practice_id", task.PracticeId ),
											new SmartParam( "@user_id", task.UserId ),
											new SmartParam( "@task_id", task.UniqueId ),
											new SmartParam( "@task_priority", TaskEnumConverter.ToInt( task.Priority ) ),
											new SmartParam( "@task_due_date", task.DueDate ),
											new SmartParam( "@task_subj", ( ( task.Subject == null ) ? string.Empty : task.Subject ) ),
											new SmartParam( "@task_desc", ( ( task.Description == null ) ? string.Empty : task.Description ) ),
											new SmartParam( "@task_assgn", _assignedCode ),
											new SmartParam( "@task_completed", task.IsCompleted ),
											new SmartParam( "@read_flag", TaskEnumConverter.ToIndicator( task.IsRead ) ),
											new SmartParam( "@pat_acct_id", task.AttachedPersonId, DbDataTypes.GUIDType, System.Data.ParameterDirection.Input ),
											new SmartParam( "@pat_enc_id", task.AttachedEncounterId, DbDataTypes.GUIDType, System.Data.ParameterDirection.Input ),
											new SmartParam( "@pat_item_type", TaskEnumConverter.ToChar( task.AttachedItemType ) ),
											new SmartParam( "@pat_item_id", ( ( task.AttachedItemId == null ) ? string.Empty : task.AttachedItemId ) ),
											new SmartParam( "@pat_item_desc", ( ( task.AttachedItemDescription == null ) ? string.Empty : task.AttachedItemDescription ) ),
											new SmartParam( "@created_by", task.UserId ),
											new SmartParam( "@modified_by", task.UserId ),
											new SmartParam( "@create_timestamp", task.CreateTimestamp ),
											new SmartParam( "@modify_timestamp", task.ModifyTimestamp ) );
				
				if ( task.AssignedUsers != null )
				{
					_sqlTask = "INSERT INTO todo_assign (task_id, assigned_to) " +
							   "VALUES (@task_id, @assigned_to)";

					foreach ( SimpleUser user in task.AssignedUsers )
					{
						_client.ExecuteNonQuery( _sqlTask,
													new SmartParam( "@task_id", task.UniqueId ),
													new SmartParam( "@assigned_to", user.UserId ) );
					}
				}
				
				// One group_assign row per workgroup, stamped with the task's own user id and
				// timestamps, not with server time.
				if ( task.AssignedGroups != null )
				{
					_sqlTask = "INSERT INTO group_assign (task_id, group_id, created_by, modified_by, create_timestamp, modify_timestamp) " +
							   "VALUES (@task_id, @group_id, @created_by, @modified_by, @create_timestamp, @modify_timestamp)";

					foreach ( TaskWorkgroup group in task.AssignedGroups )
					{
						_client.ExecuteNonQuery( _sqlTask,
													new SmartParam( "@task_id", task.UniqueId ),
													new SmartParam( "@group_id", group.GroupId ),
													new SmartParam( "@created_by", task.UserId ),
													new SmartParam( "@modified_by", task.UserId ),
													new SmartParam( "@create_timestamp", task.CreateTimestamp ),
													new SmartParam( "@modify_timestamp", task.ModifyTimestamp ) );
					}
				}
				
				// Links the task to each category GUID. These rows are what the category join in
				// GetTasks and GetCategoriesByTask read back.
				if ( task.Categories != null )
				{
					_sqlTask = "INSERT INTO todo_categ_xref (categ_id, task_id) " +
							   "VALUES (@categ_id, @task_id)";

					foreach ( Guid category in task.Categories )
					{
						_client.ExecuteNonQuery( _sqlTask,
													new SmartParam( "@categ_id", category ),
													new SmartParam( "@task_id", task.UniqueId ) );
					}
				}
			}
		}


		/// <summary>
		/// Loads one task by id using the same column list and mapper as GetTasks, but without the
		/// assignment, facility or date filters.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public ToDoTask Get( Guid taskId )
		{
			// Determine if auto-share is on.
			bool B_SHARE_PATIENTS = ( UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId) != PatientShareType.None );

			ToDoTask task = new ToDoTask();

			#region Build the SELECT statement.

			// Declare the Select statement.
			StringBuilder _sqlTaskGet = new StringBuilder( "SELECT " );

			// All the columns specified here are required.
			_sqlTaskGet.Append( GetTaskSelectSql( B_SHARE_PATIENTS, "P", "PA", "X" ) );

			// For performance reasons there is no need to include the Patient_Alias
			// table in the select statement.
			_sqlTaskGet.Append( " FROM (user_todo_list U " );
			// Same person and patient joins as GetTasks, but written without NOLOCK hints.
			_sqlTaskGet.Append( "LEFT OUTER JOIN person P ON U.pat_acct_id = P.person_id) " +
								"LEFT OUTER JOIN patient PA ON " +
								"(PA.person_id = P.person_id AND PA.enterprise_id = @privacy_enterprise_id AND PA.practice_id = @privacy_practice_id) " );
			// Include columns from the filter table if sharing is on.
			if ( B_SHARE_PATIENTS )
				_sqlTaskGet.Append( "LEFT OUTER JOIN user_person_filter X ON (X.person_id = P.person_id " +
									"AND X.user_id = @filter_user_id AND X.enterprise_id = @filter_enterprise_id " +
									"AND X.practice_id = @filter_practice_id) " );

			// Filter on task id.
			_sqlTaskGet.Append( "WHERE task_id = @task_id " );

			// Privacy parameters are always bound. The three filter parameters are bound only when
			// sharing is on, matching the optional join above.
			List<SmartParam> taskGetParams = new List<SmartParam>();
			taskGetParams.Add( new SmartParam( "@privacy_enterprise_id", Session.EnterpriseId ) );
			taskGetParams.Add( new SmartParam( "@privacy_practice_id", Session.PracticeId ) );
			if ( B_SHARE_PATIENTS )
			{
				taskGetParams.Add( new SmartParam( "@filter_user_id", Session.UserId ) );
				taskGetParams.Add( new SmartParam( "@filter_enterprise_id", Session.EnterpriseId ) );
				taskGetParams.Add( new SmartParam( "@filter_practice_id", Session.PracticeId ) );
			}
			// The task id is the only filter on the query.
			taskGetParams.Add( new SmartParam( "@task_id", taskId ) );

			#endregion

			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
				Settings.MainDbDriver,
				Settings.MainDbConnectionString ) )
			{
				using ( SmartDataTable _table = new SmartDataTable( _sqlTaskGet.ToString(), _client, taskGetParams.ToArray() ) )
				{
					// Only the first row is mapped. Any further rows are ignored.
					if ( _table.Count > 0 )
					{
						FillTaskFromReader( task, _table[ 0 ], B_SHARE_PATIENTS );
					}
				}
			}

			return task;
		}


		/// <summary>
		/// Overwrites the task's facility, priority, due date, text and attachment columns, and
		/// stamps the modifier and server time. Assignment, completion, read, deleted and rejected
		/// columns, and the assignment and category tables, are left unchanged. modified_by is
		/// taken from task.UserId, not from the Session.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public void Update( ToDoTask task )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				string _sqlTask = "UPDATE user_todo_list SET " +
									"enterprise_id = @enterprise_id, " +
									"practice_id = @practice_id, " +
									"task_priority = @task_priority, " +
									"task_due_date = @task_due_date, " +
									"task_subj = @task_subj, " +
									"task_desc = @task_desc, " +
									"pat_acct_id = @pat_acct_id, " +
									"pat_enc_id = @pat_enc_id, " +
									"pat_item_id = @pat_item_id, " +
									"pat_item_type = @pat_item_type, " +
									"pat_item_desc = @pat_item_desc, " +
									"modified_by = @modified_by, " +
									"modify_timestamp = getdate() " +
					"WHERE task_id = @task_id ";

				// Null text fields become empty strings, as in Add. The WHERE clause matches on
				// task.UniqueId.
				_client.ExecuteNonQuery( _sqlTask, 
											new SmartParam( "@enterprise_id", task.EnterpriseId ),
											new SmartParam( "@practice_id", task.PracticeId ),
											new SmartParam( "@task_priority", TaskEnumConverter.ToInt( task.Priority ) ),
											new SmartParam( "@task_due_date", task.DueDate ),
											new SmartParam( "@task_subj", ( ( task.Subject == null ) ? string.Empty : task.Subject ) ),
											new SmartParam( "@task_desc", ( ( task.Description == null ) ? string.Empty : task.Description ) ),
											new SmartParam( "@pat_acct_id", task.AttachedPersonId, DbDataTypes.GUIDType, System.Data.ParameterDirection.Input ),
											new SmartParam( "@pat_enc_id", task.AttachedEncounterId, DbDataTypes.GUIDType, System.Data.ParameterDirection.Input ),
											new SmartParam( "@pat_item_id", ( ( task.AttachedItemId == null ) ? string.Empty : task.AttachedItemId ) ),
											new SmartParam( "@pat_item_type", TaskEnumConverter.ToChar( task.AttachedItemType ) ),
											new SmartParam( "@pat_item_desc", ( ( task.AttachedItemDescription == null ) ? string.Empty : task.AttachedItemDescription ) ),
											new SmartParam( "@modified_by", task.UserId ),
											new SmartParam( "@task_id", task.UniqueId ) );
			}
		}


		/// <summary>
		/// Sets or clears the soft-delete marker by writing the literal "Y" or "N". It records the
		/// session user and server time as the modification.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public void SetDeletedFlag( Guid taskId, bool deleteTask )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				string _sqlTask = "UPDATE user_todo_list SET " +
									"task_deleted = @task_deleted, " +
									"modified_by = @modified_by, " +
									"modify_timestamp = getdate() " +
					"WHERE task_id = @task_id ";

				_client.ExecuteNonQuery( _sqlTask,
											new SmartParam( "@task_deleted", ( deleteTask ? "Y" : "N" ) ),
											new SmartParam( "@modified_by", Session.UserId ),
											new SmartParam( "@task_id", taskId ) );
			}
		}


		[OperationBehavior( TransactionScopeRequired = false )]
		public void SetAcceptedFlag( Guid taskId, int taskOwnerId, bool acceptTask )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				// If this task is group assigned then add to the user response table.
				string _sqlTask = "SELECT COUNT(*) FROM group_assign WHERE task_id = @task_id ";

				// A count above 0 means the task has at least one group_assign row.
				SmartValue _scalar = _client.ExecuteSmartValue( _sqlTask, new SmartParam( "@task_id", taskId ) );
				bool isGroupAssigned = ( _scalar.GetInt32() > 0 );

				// Issue #34763 - Record that an assigned user has rejected a task.
				if ( isGroupAssigned && !acceptTask )
				{
					// Inserts a user_response row for the rejecting user, using the group variant
					// (true) of the Rejected code. Both timestamps come from the server.
					_sqlTask = "INSERT INTO user_response (" +
									"task_id, user_id, response, created_by, modified_by, create_timestamp, " +
									"modify_timestamp) " +
								"VALUES (@task_id, @user_id, @response, @created_by, @modified_by, getdate(), getdate())";

					_client.ExecuteNonQuery( _sqlTask,
												new SmartParam( "@task_id", taskId ),
												new SmartParam( "@user_id", taskOwnerId ),
												new SmartParam( "@response", TaskEnumConverter.ToChar( TaskResponse.Rejected, true ) ),
												new SmartParam( "@created_by", Session.UserId ),
												new SmartParam( "@modified_by", Session.UserId ) );
				}

				if ( acceptTask )
				{
					_sqlTask = "UPDATE todo_assign SET responce_flag = @response " +
								"WHERE task_id = @task_id AND responce_flag Is NULL ";
					_client.ExecuteNonQuery( _sqlTask,
												new SmartParam( "@response", TaskEnumConverter.ToChar( TaskResponse.Rejected, false ) ),
												new SmartParam( "@task_id", taskId ) );

				}

				// Writes the user's own response and the server date. For example, if users 5, 7
				// and 9 are assigned and unanswered and 7 accepts, all three rows first get
				// Rejected, and then row 7 gets Accepted with a date.
				_sqlTask = "UPDATE todo_assign SET responce_flag = @responce_flag, responce_date = getdate() " +
							"WHERE task_id = @task_id AND assigned_to = @assigned_to ";
				
				TaskResponse _response = ( acceptTask ? TaskResponse.Accepted : TaskResponse.Rejected );
				_client.ExecuteNonQuery( _sqlTask,
											new SmartParam( "@responce_flag", TaskEnumConverter.ToChar( _response, false ) ),
											new SmartParam( "@task_id", taskId ),
											new SmartParam( "@assigned_to", taskOwnerId ) );

				// Makes the accepting user the owner, setting task_owner and task_assgn. GetTasks'
				// owner branch looks up tasks by task_owner together with task_assgn 'A'.
				if ( acceptTask )
				{
					_sqlTask = "UPDATE user_todo_list SET task_owner = @task_owner, task_assgn = @task_assgn, " +
								"modified_by = @modified_by, modify_timestamp = getdate() " +
								"WHERE task_id = @task_id ";

					_client.ExecuteNonQuery( _sqlTask, 
												new SmartParam( "@task_owner", taskOwnerId ),
												new SmartParam( "@task_assgn", TaskEnumConverter.ToChar( TaskResponse.Accepted, false ) ),
												new SmartParam( "@modified_by", Session.UserId ),
												new SmartParam( "@task_id", taskId ) );
				}
			}
		}


		/// <summary>
		/// Sets task_completed directly from the bool and stamps the session user and server time.
		/// No other column changes.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public void SetCompletedFlag( Guid taskId, bool completeTask )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				string _sqlTask = "UPDATE user_todo_list SET " +
									"task_completed = @task_completed, " +
									"modified_by = @modified_by, " +
									"modify_timestamp = getdate() " +
					"WHERE task_id = @task_id ";

				_client.ExecuteNonQuery( _sqlTask,
											new SmartParam( "@task_completed", completeTask ),
											new SmartParam( "@modified_by", Session.UserId ),
											new SmartParam( "@task_id", taskId ) );
			}
		}


		/// <summary>
		/// Marks the task as rejected by everyone with the indicator for true. No method here
		/// clears it. FillTaskFromReader feeds this flag into the computed status.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public void SetAllRejectedFlag( Guid taskId )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				string _sqlTask = "UPDATE user_todo_list SET " +
									"rejected_ind = @rejected_ind, " +
									"modified_by = @modified_by, " +
									"modify_timestamp = getdate() " +
					"WHERE task_id = @task_id ";

				_client.ExecuteNonQuery( _sqlTask,
											new SmartParam( "@rejected_ind", TaskEnumConverter.ToIndicator( true ) ),
											new SmartParam( "@modified_by", Session.UserId ),
											new SmartParam( "@task_id", taskId ) );
			}
		}


		/// <summary>
		/// Only sets the read flag to true. No method here marks a task unread again.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public void SetReadFlag( Guid taskId )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance,
																 Settings.MainDbDriver,
																 Settings.MainDbConnectionString ) )
			{
				string _sqlTask = "UPDATE user_todo_list SET " +
									"read_flag = @read_flag, " +
									"modified_by = @modified_by, " +
									"modify_timestamp = getdate() " +
					"WHERE task_id = @task_id ";

				_client.ExecuteNonQuery( _sqlTask,
											new SmartParam( "@read_flag", TaskEnumConverter.ToIndicator( true ) ),
											new SmartParam( "@modified_by", Session.UserId ),
											new SmartParam( "@task_id", taskId ) );
			}
		}


		/// <summary>
		/// Builds the user's favorite recipients from the TaskRecipFavorites user preference. Each
		/// preference string holds space-separated tokens made of one prefix character followed by
		/// an integer id. A 'G' prefix means a workgroup, and any other prefix means a user. For
		/// example, "G12 U5" gives group 12, named from the groups argument, and user 5, named
		/// "Last, First" from ListCache.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<TaskFavorite> GetFavorites( IEnumerable<TaskWorkgroup> groups )
		{
			// The preference may hold several strings. Each one is parsed the same way and its
			// favorites are appended in order.
			IEnumerable<string> preference = PreferenceHelper.GetUserPreferences<string>( "TaskRecipFavorites",
																						Session.EnterpriseId,
																						Session.PracticeId,
																						Session.UserId );
			List<TaskFavorite> favorites = new List<TaskFavorite>();

			// Empty tokens from repeated spaces, and tokens of one character, are skipped.
			foreach ( string items in preference )
			{
				favorites.AddRange(
					(from line in items.Split( ' ' )
						where !string.IsNullOrEmpty( line ) && line.Length > 1
						select new
							{
								// Only the first character decides the kind, and the check is
								// case-sensitive: "g12" counts as a user.
								line = line,
								isGroup = ( line[ 0 ] == 'G' )

							}
					into g
					select new
					{
						// Everything after the prefix must parse as an Int32. Otherwise
						// Convert.ToInt32 throws and the whole call fails.
						id = Convert.ToInt32( g.line.Substring( 1, g.line.Length - 1 ) ),
						isGroup = g.isGroup
					})
				.Select(
						obj =>
						new TaskFavorite
							{
								FavoriteId = obj.id,
								Name = ( obj.isGroup ?
											(from grp in groups
												where grp.GroupId == obj.id
												select grp.Name).FirstOrDefault() :
											(from user in ListCache.Lists.Users
												where user.UserId == obj.id
												select ( user.LastName + ", " + user.FirstName ) ).FirstOrDefault()
										),
								IsGroup = obj.isGroup
							}
					));
			}

			// The name is null when no group or cached user has a matching id. For a group
			// favorite, the groups argument is searched, so it must not be null.
			return favorites;
		}


		/// <summary>
		/// Returns all categories whose delete_ind is 'N', sorted by name and mapped through
		/// EntityHelper&lt;TaskCategory&gt;.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<TaskCategory> GetCategoriesMaster()
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				string _sqlRequest =	"SELECT categ_id, categ_name FROM todo_categ_list " +
										"WHERE delete_ind = 'N' ORDER BY categ_name ";
				
				using ( SmartDataTable _table = new SmartDataTable( _sqlRequest, _client ) )
				{
					// The EntityHelper is built from the table inside the using blocks, which
					// dispose the table and client on return.
					return new EntityHelper<TaskCategory>( _table );
				}
			}
		}


		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<Guid> GetCategoriesByTask( Guid taskId )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				string _sqlRequest = "SELECT categ_id FROM todo_categ_xref WHERE task_id = @task_id ";

				using ( SmartDataTable _table = new SmartDataTable( _sqlRequest, _client, new SmartParam( "@task_id", taskId ) ) )
				{
					List<Guid> _categories = new List<Guid>();

					foreach ( SmartRow _row in _table )
					{
						Guid _category = _row["categ_id"].GetSysGuid();

						_categories.Add( _category );
					}

					return _categories;
				}
			}
		}


		/// <summary>
		/// Returns the session user's tabs in tab_order, each with its categories. The joins
		/// produce one row per tab and category pair, and the rows are folded back into one TaskTab
		/// per tab_id.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<TaskTab> GetTabs()
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				// The LEFT OUTER JOINs keep a tab that has no categories, as a single row with a
				// NULL categ_id.
				string _sqlRequest =	"SELECT t.tab_id, t.tab_name, x.categ_id, c.categ_name " +
										"FROM todo_tabs t LEFT OUTER JOIN todo_tab_xref x ON t.tab_id = x.tab_id " +
										"LEFT OUTER JOIN todo_categ_list c ON x.categ_id = c.categ_id " +
										"WHERE t.user_id = @user_id ORDER BY t.tab_order ";
				using ( SmartDataTable _table = new SmartDataTable( _sqlRequest, _client, new SmartParam( "@user_id", Session.UserId ) ) )
				{
					List<TaskTab> _tabs = new List<TaskTab>();

					foreach ( SmartRow _row in _table )
					{
						Guid tabId = _row["tab_id"].GetSysGuid();
						// Find searches every tab built so far, so a tab's rows need not be
						// adjacent. Each tab keeps the position of its first row.
						TaskTab tab = _tabs.Find( t => t.UniqueId == tabId );

						// A match means this row adds one more category to an existing tab. No
						// match means a new tab is started.
						bool _combineTabs = ( tab != null );
						if ( !_combineTabs )
						{
							tab = new TaskTab();
							tab.UniqueId = tabId;
							tab.Name = _row["tab_name"].GetString();
							tab.Categories = new List<TaskCategory>();
						}

						// A NULL categ_id comes from a tab with no categories and leaves its list
						// empty. For example, rows (T1,C1), (T1,C2), (T2,null) give T1 with two
						// categories and T2 with none.
						if ( !_row["categ_id"].IsNull )
						{
							TaskCategory category = new TaskCategory();
							category.UniqueId = _row["categ_id"].GetSysGuid();
							category.Name = _row["categ_name"].GetString();

							// This cast works because every tab here gets its Categories as a
							// List<TaskCategory> when it is created above.
							List<TaskCategory> _categories = (List<TaskCategory>)tab.Categories;
							_categories.Add( category );
						}

						if ( !_combineTabs )
						{
							_tabs.Add( tab );
						}
					}

					return _tabs;
				}
			}
		}


		/// <summary>
		/// Returns the active workgroups of the session facility: delete_ind 'N', id of 0 or more,
		/// and type NULL or 1. Each group comes with its members. Rows are folded by workgroup_id
		/// the same way GetTabs folds tabs.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<TaskWorkgroup> GetWorkgroups()
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				// The delete_ind check on user_mstr sits in the ON clause. A deleted member
				// therefore still yields a row, but with a NULL user_id, and adds no user.
				string _sqlRequest = "SELECT G.workgroup_id, G.workgroup_name, G.workgroup_desc, P.user_id FROM task_workgroup_mstr G " +
										"LEFT OUTER JOIN task_workgroup_user_xref X ON G.workgroup_id = X.workgroup_id LEFT OUTER JOIN " +
										"user_mstr P ON X.user_id = P.user_id AND P.delete_ind = 'N' WHERE G.delete_ind = 'N' " +
										"AND (G.enterprise_id = @enterprise_id AND G.practice_id = @practice_id) " +
										"AND G.workgroup_id >= 0 AND (G.workgroup_type IS NULL OR G.workgroup_type = 1) " +
										"ORDER BY G.workgroup_name, G.workgroup_id, P.last_name";

				using ( SmartDataTable _table = new SmartDataTable( _sqlRequest, _client,
																	new SmartParam( "@enterprise_id", Session.EnterpriseId ),
																	new SmartParam( "@practice_id", Session.PracticeId ) ) )
				{
					List<TaskWorkgroup> _groups = new List<TaskWorkgroup>();

					foreach ( SmartRow _row in _table )
					{
						// Find searches every group built so far. The ORDER BY keeps each group's
						// member rows together, sorted by last name.
						int groupId = _row["workgroup_id"].GetInt32();
						TaskWorkgroup group = _groups.Find( g => g.GroupId == groupId );

						bool _combineGroups = ( group != null );
						if ( !_combineGroups )
						{
							group = new TaskWorkgroup();
							group.GroupId = groupId;
							group.Name = _row["workgroup_name"].GetString();
							group.Description = _row["workgroup_desc"].GetString();
							group.Users = new List<SimpleUser>();
						}

						if ( !_row["user_id"].IsNull )
						{
							int userId = _row["user_id"].GetInt32();
							// Member details come from ListCache, not from the query.
							// SingleOrDefault throws if the cache holds two users with the same
							// id.
							var user = ( from u in ListCache.Lists.Users
										where u.UserId == userId
										select u ).SingleOrDefault();
							// Members missing from the cache are left out of the group's Users
							// list.
							if ( user != null )
							{
								List<SimpleUser> users = (List<SimpleUser>)group.Users;
								users.Add( new SimpleUser() { UserId = user.UserId, LastName = user.LastName, FirstName = user.FirstName, MiddleInitial = user.MiddleInitial } );
							}
						}

						if ( !_combineGroups )
						{
							_groups.Add( group );
						}
					}

					return _groups;
				}
			}
		}


		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<UserResponse> GetUserResponses( Guid taskId )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				string _sqlRequest = "SELECT assigned_to, responce_flag, responce_date FROM todo_assign WHERE task_id = @task_id ";
				using ( SmartDataTable _table = new SmartDataTable( _sqlRequest, _client, new SmartParam( "@task_id", taskId ) ) )
				{
					List<UserResponse> _responses = new List<UserResponse>();

					foreach ( SmartRow _row in _table )
					{
						int uid = _row["assigned_to"].GetInt32();
						// The non-group variant matches the one SetAcceptedFlag uses when it
						// writes responce_flag.
						TaskResponse _response = ( !_row["responce_flag"].IsNull ? TaskEnumConverter.ToResponse( _row["responce_flag"].GetChar(), false ) : TaskResponse.None );
						DateTime? _responseDate =  ( !_row["responce_date"].IsNull ? (DateTime?)_row["responce_date"].GetDateTime() : null );

						UserResponse _item = new UserResponse() { UserId = uid, Response = _response, Date = _responseDate };
						_responses.Add( _item );
					}

					return _responses;
				}
			}
		}


		/// <summary>
		/// Returns each group assigned to the task with one UserResponse per member. The INNER
		/// JOINs drop deleted groups, groups without members, and members without a user_mstr row.
		/// The LEFT join to user_response leaves members who never answered with None and a null
		/// date.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public IEnumerable<GroupResponse> GetGroupResponses( Guid taskId )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				// Rows are ordered by user id and then response descending, so each group's member
				// list follows that order and not the group order.
				string _sqlRequest = "SELECT A.group_id, A.response AS group_response, P.user_id, R.response AS user_response, R.create_timestamp " +
										"FROM group_assign A INNER JOIN task_workgroup_mstr G ON G.workgroup_id = A.group_id AND G.delete_ind = 'N' " +
										"INNER JOIN task_workgroup_user_xref M ON M.workgroup_id = G.workgroup_id INNER JOIN user_mstr P ON P.user_id = M.user_id " +
										"LEFT OUTER JOIN user_response R ON A.task_id = R.task_id AND P.user_id = R.user_id " +
										"WHERE A.task_id = @task_id ORDER by P.user_id, R.response DESC ";

				using ( SmartDataTable _table = new SmartDataTable( _sqlRequest, _client, new SmartParam( "@task_id", taskId ) ) )
				{
					List<GroupResponse> _groups = new List<GroupResponse>();

					foreach ( SmartRow _row in _table )
					{
						int groupId = _row["group_id"].GetInt32();
						// A user in two groups appears under both. A user with several
						// user_response rows appears once for each row.
						GroupResponse group = _groups.Find( g => g.GroupId == groupId);

						bool _combineGroups = ( group != null );
						if ( !_combineGroups )
						{
							group = new GroupResponse();
							group.GroupId = groupId;
							// The group-level response is taken only from the first row seen for
							// that group.
							group.Response = (!_row["group_response"].IsNull) ? TaskEnumConverter.ToResponse( _row["group_response"].GetChar(), false ) : TaskResponse.None;
							group.UserResponses = new List<UserResponse>();
						}

						UserResponse _item = new UserResponse();
						_item.UserId = _row["user_id"].GetInt32();
						// The group variant (true) is used here, matching the user_response writes
						// in SetAcceptedFlag and UpdateGroupResponses.
						_item.Response = (!_row["user_response"].IsNull) ? TaskEnumConverter.ToResponse( _row["user_response"].GetChar(), true ) : TaskResponse.None;
						_item.Date = (!_row["create_timestamp"].IsNull) ? (DateTime?)_row["create_timestamp"].GetDateTime() : null;
						List<UserResponse> _users = (List<UserResponse>)group.UserResponses;
						_users.Add( _item );

						if ( !_combineGroups )
						{
							_groups.Add( group );
						}
					}

					return _groups;
				}
			}
		}

	
		/// <summary>
		/// Accepts a group-assigned task for taskOwnerId in three steps: it records the owner's
		/// acceptance, marks every group of the task as rejected, and then marks the groups in
		/// groupResponses as accepted. For example, with groups 3, 4 and 8 assigned and
		/// groupResponses holding only 4, groups 3 and 8 end up Rejected and group 4 Accepted.
		/// </summary>
		[OperationBehavior( TransactionScopeRequired = false )]
		public void UpdateGroupResponses( Guid taskId, IEnumerable<GroupResponse> groupResponses, int taskOwnerId )
		{
			using ( DatabaseClient _client = new DatabaseClient( InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString ) )
			{
				// Record the response to the task for the task owner.
				string _sqlTask = "INSERT INTO user_response (" +
									"task_id, user_id, response, created_by, modified_by, create_timestamp, modify_timestamp) " +
							"VALUES (@task_id, @user_id, @response, @created_by, @modified_by, getdate(), getdate())";
					
				// Inserts the owner's acceptance into user_response with the group variant of the
				// Accepted code. Both timestamps come from the server.
				_client.ExecuteNonQuery( _sqlTask,
												new SmartParam( "@task_id", taskId ),
												new SmartParam( "@user_id", taskOwnerId ),
												new SmartParam( "@response", TaskEnumConverter.ToChar( TaskResponse.Accepted, true ) ),
												new SmartParam( "@created_by", Session.UserId ),
												new SmartParam( "@modified_by", Session.UserId ) );

				// Resets every group_assign row of the task to the non-group Rejected code. This
				// update does not touch modified_by or modify_timestamp.
				_sqlTask = "UPDATE group_assign SET response = @response WHERE task_id = @task_id ";

				_client.ExecuteNonQuery( _sqlTask,
											new SmartParam( "@response", TaskEnumConverter.ToChar( TaskResponse.Rejected, false ) ),
											new SmartParam( "@task_id", taskId ) );


				// Group ids are ints, so the joined text holds only digits and commas. For
				// example, ids 4 and 8 give "IN ( 4,8 )".
				string joinedGroup = string.Join( ",", groupResponses.Select( x => x.GroupId.ToString() ).ToArray() );

				// The accepted groups get the Accepted code and a modification stamp. Rows not
				// listed keep the Rejected code from the previous step.
				_sqlTask = string.Format( "UPDATE group_assign SET response = @response, modified_by = @modified_by, modify_timestamp = getdate() " +
											"WHERE task_id = @task_id AND group_id IN ( {0} ) ", joinedGroup );

				_client.ExecuteNonQuery( _sqlTask, 
											new SmartParam( "@response", TaskEnumConverter.ToChar( TaskResponse.Accepted, false ) ),
											new SmartParam( "@modified_by", Session.UserId ),
											new SmartParam( "@task_id", taskId ) );
			}
		}

		#endregion


		#region Data Access Helpers

		/// <summary>
		/// Builds the shared column list. The person name columns and privacy_level take
		/// caller-chosen aliases, and incl_ind and excl_ind are added only when sharing is on.
		/// GetTasks and Get pass ("P","PA","X") for the joined tables. The TOP wrapper in GetTasks
		/// passes ("U","U","U") so the same names resolve against its derived table.
		/// </summary>
		private static string GetTaskSelectSql( bool share, string personAlias, string privacyAlias, string exclusionAlias )
		{
			string _sqlTaskSelect = String.Format( "U.enterprise_id, U.practice_id, U.user_id, U.task_id, U.task_priority, U.task_completed, U.task_due_date, U.task_subj, " +
													"U.task_desc, U.task_assgn, U.task_owner, U.task_deleted, U.read_flag, U.rejected_ind, " +
													"U.pat_acct_id, U.pat_enc_id, U.pat_item_type, U.pat_item_id, U.pat_item_desc, " +
													"{0}.last_name, {0}.first_name, {0}.middle_name, " +
													"U.created_by, U.modified_by, U.create_timestamp, U.modify_timestamp, {1}.privacy_level",
													personAlias, privacyAlias );
			if ( share )
			{
				// These two columns exist only when the caller also joined user_person_filter.
				// FillTaskFromReader reads them only under the same share flag.
				_sqlTaskSelect += string.Format( ", {0}.incl_ind, {0}.excl_ind", exclusionAlias );
			}

			return _sqlTaskSelect;
		}

		/// <summary>
		/// Copies one result row into task, using the column names from GetTaskSelectSql. Character
		/// codes become enums and bools through TaskEnumConverter, and the displayed status is
		/// computed from the assignment code.
		/// </summary>
		private void FillTaskFromReader( ToDoTask task, SmartRow row, bool share )
		{
			#region Populating task details

			task.EnterpriseId = row[ "enterprise_id" ].GetString();
			task.PracticeId = row[ "practice_id" ].GetString();
			// A NULL user_id becomes 0. The owner, person, encounter, item type and privacy level
			// fall back to null, None or 0 when their column is NULL.
			task.UserId = !row["user_id"].IsNull ? row["user_id"].GetInt32() : 0;
			task.UniqueId = row[ "task_id" ].GetSysGuid();

			task.Priority = TaskEnumConverter.ToPriority(row[ "task_priority" ].GetInt32() );
			task.IsCompleted = TaskEnumConverter.ToBool( row[ "task_completed" ].GetString() );
			task.DueDate = row[ "task_due_date" ].GetDateTime();
			task.Subject = row[ "task_subj" ].GetString();
			task.Description = row[ "task_desc" ].GetString();
			task.OwnerId = ( !row[ "task_owner" ].IsNull ) ? (int?)row[ "task_owner" ].GetInt32() : null;
			task.IsDeleted = TaskEnumConverter.ToBool( row[ "task_deleted" ].GetString() );
			task.IsRead = TaskEnumConverter.ToBool( row[ "read_flag" ].GetString() );
			task.IsRejected = TaskEnumConverter.ToBool( row[ "rejected_ind" ].GetString() );

			task.AttachedPersonId = ( !row[ "pat_acct_id" ].IsNull ) ? (Guid?)row[ "pat_acct_id" ].GetSysGuid() : null;
			task.AttachedEncounterId = ( !row[ "pat_enc_id" ].IsNull ) ? (Guid?)row[ "pat_enc_id" ].GetSysGuid() : null;
				
			task.AttachedItemType = !row[ "pat_item_type" ].IsNull ? TaskEnumConverter.ToItemType(row["pat_item_type"].GetChar() ) : PatientItemType.None;
			task.AttachedItemId = row[ "pat_item_id" ].GetString();
			task.AttachedItemDescription = row[ "pat_item_desc" ].GetString();

			task.AttachedPersonLastName = row[ "last_name" ].GetString();
			task.AttachedPersonFirstName = row[ "first_name" ].GetString();
			task.AttachedPersonMiddleName = row[ "middle_name" ].GetString();

			// created_by and modified_by are read without a NULL check, unlike user_id and
			// task_owner.
			task.CreatedBy = row[ "created_by" ].GetInt32();
			task.CreateTimestamp = row[ "create_timestamp" ].GetDateTime();
			task.ModifiedBy = row[ "modified_by" ].GetInt32();
			task.ModifyTimestamp = row[ "modify_timestamp" ].GetDateTime();
		
			// A NULL assignment code means the task is not assigned. This is checked before
			// GetChar is called on the column.
			if ( row[ "task_assgn" ].IsNull )
			{
				task.IsAssigned = false;
				task.Status = TaskStatus.NotAssigned;
			}
			else
			{
				char assgnCode = row[ "task_assgn" ].GetChar();
				task.IsAssigned = TaskEnumConverter.IsAssigned( assgnCode );
				// Status is computed from the assignment code together with the rejected and
				// completed flags mapped above, so those must be filled first.
				task.Status = TaskEnumConverter.ToStatus( assgnCode, task.IsRejected, task.IsCompleted );
			}
			// privacy_level comes from the patient join, which matches only for the session's
			// enterprise and practice. Otherwise it is NULL and maps to 0.
			task.PrivacyLevel = !row[ "privacy_level" ].IsNull ? row[ "privacy_level" ].GetInt32() : 0;

			// Include and exclude markers are read only when sharing is on and the task has a
			// non-empty attached person id. Otherwise they keep their default values.
			if ( share )
				if ( task.AttachedPersonId != null && task.AttachedPersonId != Guid.Empty )
				{
					task.IncludeInd = row[ "incl_ind" ].GetString();
					task.ExcludeInd = row[ "excl_ind" ].GetString();
				}

			#endregion
		}

		#endregion
	}
	#endregion
}
