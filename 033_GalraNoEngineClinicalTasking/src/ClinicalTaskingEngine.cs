using System;
using System.Collections.Generic;
using System.Linq;
using GalraNo.Contract.ClinicalTasking;
using GalraNo.DataAccess.ClinicalTasking;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server;
using GalraNo.iFX.Server.Core;
using GalraNoDbImpl = GalraNo.iFX.Server.Core.InProcService<GalraNo.DataAccess.ClinicalTasking.ClinicalTaskingDataAccess, GalraNo.DataAccess.ClinicalTasking.IClinicalTaskingDataAccess>;

namespace GalraNo.Engine.ClinicalTasking
{
	[InProcServiceBehavior]
	public class ClinicalTaskingEngine : InProcServiceBase, IClinicalTaskingEngine
	{
		#region Constants

		/// <summary>
		/// These limits are enforced by ValidateTodoTask on both add and update.
		/// </summary>
		public const int TaskSubjectMaxLength = 30;
		public const int TaskDescriptionMaxLength = 1000;
		public const int TaskPatientItemDescriptionMaxLength = 40;

		/// <summary>
		/// This fixed id marks the synthesized All Tasks tab. GetCategoriesByTab compares against
		/// it to return every task.
		/// </summary>
		public static Guid AllTasksTabId = new Guid("11111111-1111-1111-1111-111111111111");
		public static string AllTasksTabName = Resources.AllTasksTabName;

		#endregion

		public void Dispose() { }

		#region Add

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public ClinicalTask Add(ClinicalTask task)
		{
			// Validate the task and the user and group xref info for reps that care
			ValidateTodoTask(task, true);
			ValidateAssignedUsers(task.AssignedUsers, true);
			// The returned list is every workgroup, not just the assigned ones. It is kept so the
			// lookups below need no second fetch. It is empty when no groups were given.
			IEnumerable<TaskWorkgroup> workgroups = ValidateAssignedGroups(task.AssignedGroups, true);

			// To populate/standardize session level info
			task.UniqueId = Guid.NewGuid();
			task.EnterpriseId = Session.EnterpriseId;
			task.PracticeId = Session.PracticeId;
			task.UserId = Session.UserId;
			task.CreatedBy = Session.UserId;
			task.ModifiedBy = Session.UserId;
			task.IsCompleted = false;
			task.IsDeleted = false;
			// The creator has seen the task, so it starts as read.
			task.IsRead = true;
			task.IsRejected = false;

			// Populate the Creator for return
			var cre = ListCache.Lists.Users.SingleOrDefault(u => u.UserId == task.UserId);
			if (cre != null)
				task.Creator = new SimpleUser
				               	{
				               		UserId = task.UserId,
				               		LastName = cre.LastName,
				               		FirstName = cre.FirstName,
				               		MiddleInitial = cre.MiddleInitial
				               	};

			// Populate needed dates
			var now = DateTime.Now;
			task.CreateTimestamp = now;
			task.ModifyTimestamp = now;

			// Populate task assignment status info and display names/workgroup descriptions
			var assignedToUsers = (task.AssignedUsers != null && task.AssignedUsers.Count() > 0);
			var assignedToGroups = (task.AssignedGroups != null && task.AssignedGroups.Count() > 0);
			// Assignment to either users or groups makes the task Pending. Only an assignment to
			// neither leaves it Unassigned.
			if (assignedToUsers) task.Status = TaskStatus.Pending;
			else if (assignedToGroups) task.Status = TaskStatus.Pending;
			else task.Status = TaskStatus.Unassigned;

			if(assignedToUsers)
				task.AssignedUsers.ForEach(
					delegate(SimpleUser u)
					{
						// ValidateAssignedUsers has already rejected any user id missing from the
						// cache, so this lookup finds a match before its names are copied.
						var user = ListCache.Lists.Users.SingleOrDefault(usr => usr.UserId == u.UserId);
						u.LastName = user.LastName;
						u.FirstName = user.FirstName;
						u.MiddleInitial = user.MiddleInitial;
					});

			if (assignedToGroups)
				task.AssignedGroups.ForEach( // Even if it's an empty user list -- * NB: Do not name variables 'group' if they contain GalraNo.Contract.ClinicalTasking.Group * !!!!!
					delegate(TaskWorkgroup g)
					{
						// The workgroups here are the full list returned by
						// ValidateAssignedGroups, which has checked that every assigned GroupId is
						// in it.
						var workgroup = workgroups.SingleOrDefault(grp => grp.GroupId == g.GroupId);
						g.Name = workgroup.Name;
						g.Description = workgroup.Description;
						g.Users = workgroup.Users.CopyMany().ToList(); // Just the Users with no traversed references
					});

			// GalraNo.Contract.ClinicalTasking.ClinicalTask does : GalraNo.Contract.ClinicalTasking.ToDoTask, so no autosubber definition is necessary
			using (var db = new GalraNoDbImpl())
			{
				// The task is stored after names and group members are filled in. The same object
				// is returned.
				db.Proxy.Add(task);
			}
			return task; 
		}

		#endregion

		#region Update

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public void Update(ToDoTask task)
		{
			// Validate the task
			ValidateTodoTask(task, false);
			
			// GalraNo.Contract.ClinicalTasking.ClinicalTask does : GalraNo.Contract.ClinicalTasking.ToDoTask, so no autosubber definition is necessary
			using (var db = new GalraNoDbImpl())
			{
				db.Proxy.Update(task);
			}
		}

		#endregion

		#region Accept/Reject

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public void Accept(Guid taskId, int taskOwnerId)
		{
			using (var db = new GalraNoDbImpl())
			{
				var task = db.Proxy.Get(taskId);
				// A task whose UniqueId is empty is treated as not found.
				if (task == null || task.UniqueId == Guid.Empty)
					throw new ArgumentException(string.Format(Resources.InvalidTaskId, taskId));
				var groups = db.Proxy.GetGroupResponses(taskId);
				var workgroups = db.Proxy.GetWorkgroups();

				// Make sure the target task doesn't already have an owner
				if (task.OwnerId.HasValue && task.OwnerId != taskOwnerId)
				{
					var users = db.Proxy.GetUserResponses(taskId);
					var acceptedUserResponse = users.Where(u => u.Response == TaskResponse.Accepted && u.UserId == task.OwnerId).FirstOrDefault();
					if (acceptedUserResponse != null)
					{
						var userResponseUserName = ListCache.Lists.Users.Where(u => u.UserId == acceptedUserResponse.UserId).Select(u => u.LastName + ", " + u.FirstName).FirstOrDefault();
						throw new ApplicationException(string.Format(Resources.TaskAlreadyAccepted, userResponseUserName, acceptedUserResponse.Date));
					}

					// Get group where the PersonNameID is in the WorkgroupNameUserXref file
					// for each group the taskowner has an accepted response for
					var acceptedGroupResponse = groups
                    .Where(g => g.Response == TaskResponse.Accepted)
                    .Select(g => new
					{
						g,
						ur = g.UserResponses.Where(
						u => u.Response == TaskResponse.Accepted && u.UserId == task.OwnerId
                        ).FirstOrDefault()
                    })
                    .Where(g => g.ur != null)
					.Select(g => g.ur)
					.SingleOrDefault();

					// There should only be 1
					if (acceptedGroupResponse != null)
					{
						var groupResponseUserName = ListCache.Lists.Users.Where(
							u => u.UserId == acceptedGroupResponse.UserId
						).Select(
							u => u.LastName + ", " + u.FirstName
						).FirstOrDefault();

						throw new ApplicationException(
							string.Format(Resources.TaskAlreadyAccepted, groupResponseUserName, acceptedGroupResponse.Date)
						);
					}
				}

				db.Proxy.SetAcceptedFlag(taskId, taskOwnerId, true);

				// This is a left join, but the next filter drops rows with no workgroup. Only
				// groups that have not yet responded, still exist, and list the new owner as a
				// member get updated.
				var groupTempsToAddUsers = from g in groups
                                       where g.Response == TaskResponse.NoResponse
                                       join w in workgroups on g.GroupId equals w.GroupId into temp
                                       from t in temp.DefaultIfEmpty()
                                       select new { g, t };

				var groupsToAdd = groupTempsToAddUsers
					.Where(g => g.t != null && g.t.Users.Any(u => u.UserId == taskOwnerId))
					.Select(g => g.g);

				// UpdateGroupResponses is only called when at least one group qualifies.
				if (groupsToAdd.Count() != 0)
					db.Proxy.UpdateGroupResponses(taskId, groupsToAdd, taskOwnerId);
			
			}
		}

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public void Reject(Guid taskId, int taskOwnerId)
		{
			using (var db = new GalraNoDbImpl())
			{
				var task = db.Proxy.Get(taskId);
				if (task == null || task.UniqueId == Guid.Empty)
					throw new ArgumentException(string.Format(Resources.InvalidTaskId, taskId));

				// Always set the rejected flag (they just might have changed their mind silly person)
				db.Proxy.SetAcceptedFlag(taskId, taskOwnerId, false);

				// Determine whether the task should be wholly rejected
				if (task.IsAssigned)
				{
					// Is there at least one person who still has to respond?
					// I.E. - They haven't accepted or rejected
					var users = db.Proxy.GetUserResponses(taskId);
					// A user still counts as pending only with NoResponse and no response date.
					// While anyone is pending, the task as a whole stays unrejected.
					var remainingUsers = users.Where(u => u.Response == TaskResponse.NoResponse && !u.Date.HasValue).Count();
					if (remainingUsers > 0) return;

					// No groups? Task Rejected
					var groups = db.Proxy.GetGroupResponses(taskId);
					// All direct assignees have responded and no groups are attached, so this
					// rejection ends the task.
					if (groups.Count() == 0)
					{
						db.Proxy.SetAllRejectedFlag(taskId);
						return;
					}

					// No group member still has to respond? Task Rejected
					var remainingGroupMembers = groups.Select(g => g.UserResponses.Where(u => u.Response == TaskResponse.NoResponse && !u.Date.HasValue).Count()).Sum();
					// The pending count is summed across every group's members. The task is wholly
					// rejected only when it reaches zero.
					if (remainingGroupMembers == 0)
					{
						db.Proxy.SetAllRejectedFlag(taskId);
					}
				}
			}
		}

		#endregion

		#region Get

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public ClinicalTask GetDetails(ToDoTask task)
		{
			if (task == null) throw new NullReferenceException(Resources.TaskIsNull + Resources.GetDetailsError);

			// Copies over the task and set Creator manually
			var vw = task.MapDown<ToDoTask, ClinicalTask>();
			var cre = ListCache.Lists.Users.SingleOrDefault(u => u.UserId == task.UserId);
			if (cre != null)
				vw.Creator = new SimpleUser
				             	{
				             		UserId = task.UserId,
				             		LastName = cre.LastName,
				             		FirstName = cre.FirstName,
				             		MiddleInitial = cre.MiddleInitial
				             	};

			using (var db = new GalraNoDbImpl())
			{
				// Update as read
				if (!task.IsRead)
				{
					db.Proxy.SetReadFlag(task.UniqueId);
					task.IsRead = true;
				}

				// Determine directionality of the assignment
				// 1. If this task is assigned, this User is the task User and not the Owner, Assigned To
				// 2. If it's assigned and not Assigned To, Assigned By
				vw.IsAssignedTo = (task.IsAssigned && (task.UserId == Session.UserId) && (task.OwnerId != Session.UserId));
				vw.IsAssignedBy = (task.IsAssigned && (!vw.IsAssignedTo));

				// Gets the user and group responses
				var users = db.Proxy.GetUserResponses(task.UniqueId);
				var groups = db.Proxy.GetGroupResponses(task.UniqueId);

				// Time to determine CanAccept and CanReject
				// FIRST RULE - 
				// 	Must be assigned, must not be assigned to this user, and the task status must not be accepted, rejected or completed
				// SECOND RULE - 
				// 	This User must not have rejected the task, neither directly nor as a member of a group
				var isResolved = task.Status == TaskStatus.Accepted || task.Status == TaskStatus.Rejected || task.Status == TaskStatus.Completed;
				
				var anyUserReject = users.Any(u => u.UserId == Session.UserId && u.Response == TaskResponse.Rejected);
				// The group responses are only searched when no direct rejection was found.
				var anyGroupReject = !anyUserReject && groups
					.Select(g=>new
                         	{
                         		g,
                         		ur = g.UserResponses.Where(u => u.Response == TaskResponse.Rejected && u.UserId == Session.UserId).FirstOrDefault()
                            })
                            .Where(g=>g.ur != null)
                            .Select(g=>g.ur).Any();

                // Accept, reject and refill share one rule. The task must be assigned, this user
                // must not be the assigned-to side, the status must be unresolved, and this user
                // must have rejected neither directly nor through a group.
                var isPotential = task.IsAssigned && (!vw.IsAssignedTo && isResolved == false && anyUserReject == false && anyGroupReject == false);

				vw.CanAccept = isPotential;
				vw.CanReject = isPotential;

				vw.CanRefillRequest = isPotential && task.AttachedItemType == PatientItemType.Medication;
				// An assigned task can only be completed by the other side after acceptance. An
				// unassigned task can be completed at any time until it is already completed.
				vw.CanComplete = task.IsAssigned ? (!vw.IsAssignedTo && task.Status == TaskStatus.Accepted) : (task.Status != TaskStatus.Completed);
				
				// Copy over the assigned users -- no recursion so it doesn't break
				vw.AssignedUsers = users.Join(
					ListCache.Lists.Users,
					ur => ur.UserId,
					um => um.UserId,
					(ur, um) => new SimpleUser
					{
						UserId = um.UserId,
						LastName = um.LastName,
						FirstName = um.FirstName,
						MiddleInitial = um.MiddleInitial
					}).ToList();

				// Copies over the groups
				var wrks = db.Proxy.GetWorkgroups();
				// Group responses whose workgroup no longer exists are likewise left out.
				vw.AssignedGroups = groups.Join(
					wrks,
					gr => gr.GroupId,
					wg => wg.GroupId,
					(gr, wg) => new TaskWorkgroup
					{
						GroupId = wg.GroupId,
						Name = wg.Name,
						Description = wg.Description,
						Users = wg.Users.ToList() // Stripped down to Users - no real group info
					}).ToList();

				// Copies over the categories this task has been placed into
				vw.Categories = db.Proxy.GetCategoriesByTask(task.UniqueId).ToList();
			}

			return vw;
		}

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<TaskTab> GetTabs()
		{
			using (var db = new GalraNoDbImpl())
			{
				var tabs = db.Proxy.GetTabs();
				// Make sure there's at least an All Tasks tab
				if (tabs.Count() == 0)
				{
					// The fallback All Tasks tab is built here and never stored. It always uses
					// AllTasksTabId.
					return new List<TaskTab>()
					{
						new TaskTab()
						{
							UniqueId = ClinicalTaskingEngine.AllTasksTabId,
							Name = ClinicalTaskingEngine.AllTasksTabName
						}
					};
				}
				return tabs;
			}
		}

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public System.Collections.Generic.IEnumerable<System.Guid> GetCategoriesByTab(System.Collections.Generic.IEnumerable<GalraNo.Contract.ClinicalTasking.TaskTab> allTabs, System.Guid selectedTab)
		{
			// Always get everything
			if (selectedTab == ClinicalTaskingEngine.AllTasksTabId || selectedTab == Guid.Empty || allTabs == null)
				return new List<System.Guid>();

			// Gets the appropriate set of Guids
			// Should never return null with a valid set of tabs and an identifiable selectedTab
			TaskTab tab = allTabs.FirstOrDefault(t => t.UniqueId == selectedTab);
			if (tab != null)
				return tab.Categories.Select(cat => cat.UniqueId).ToList();
			// A tab id that is not in allTabs also gets the unfiltered result.
			return new List<Guid>();
		}

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public bool IsPatientRestricted(int privacyLevel, string includeInd, string excludeInd)
		{
			var user = ListCache.Lists.Users.Where(u => u.UserId == Session.UserId).SingleOrDefault();

			// First, the system could bar the user access based on privacy level
			if (privacyLevel > user.PrivacyLevel)
				return true;

			// Then, the physician might be blocked
			var boolExcludeInd = excludeInd == "Y";

			// Finally, if they're not restricted by either of the above they need to 
			// pass the global restricted cohorts rule
			var patientShareType = UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId);
			if (patientShareType != PatientShareType.None)
			{
				switch (patientShareType)
				{
					case PatientShareType.Provider:
					case PatientShareType.ProviderOrGroup:
						// For these share types the patient is restricted unless includeInd is
						// exactly "Y" and excludeInd is not "Y".
						return boolExcludeInd || includeInd != "Y";
					case PatientShareType.ProviderAndGroup:
						// For this share type, only an explicit exclude restricts the patient.
						return boolExcludeInd;
				}
			}

			// None, and any share type not listed, leave the patient unrestricted.
			return false;
		}

		[System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<SimpleUser> SearchUsers(bool byPractice, string search)
		{
			// A user in several security groups yields one row per group. Distinct below collapses
			// them to one entry per user id.
			var matchingUsers = ListCache.Lists.SecurityGroups.Join(
				ListCache.Lists.UserGroupXrefs,
				grp => grp.GroupId,
				ugXref => ugXref.GroupId,
				(grp, ugXref) => new { grp, ugXref }).Join(
				ListCache.Lists.Users,
				g => g.ugXref.UserId,
				usr => usr.UserId,
				(g, usr) => new { g, usr }).Where(
				g => g.usr.UserId >= 0 && // System user is less than zero
				     g.usr.UserId != Session.UserId && // Can't send to self
				     g.usr.DeleteIndicator == 'N' && // Don't show deleted/inactive users
				     (g.usr.LastName.ContainsCaseInsensitive(search) || // Any kind of relevancy order based on input should occur on the client
				      g.usr.FirstName.ContainsCaseInsensitive(search))
				).OrderBy(
				g => g.usr.LastName).ThenBy(
				g => g.usr.FirstName).Select(
				g => new { g.g.grp.EnterpriseId, practice = g.g.grp.PracticeId, user = g.usr.UserId });

			// Determines whether this function works in multi-practice mode or is restricted to user's current practice
			if (byPractice)
			{
				// A user passes this filter if any one of their security groups belongs to the
				// session's enterprise and practice.
				matchingUsers = matchingUsers.Where(user => user.EnterpriseId == base.Session.EnterpriseId && user.practice == base.Session.PracticeId);
			}

			// Joins the distinct user ids back to the cached users and returns that
			var userIds = matchingUsers.Select(usr => usr.user).Distinct();

			return userIds.Join(
				GalraNo.iFX.Cache.ListCache.Lists.Users,
				id => id,
				usr => usr.UserId, (id, usr) => 
					new SimpleUser
					{ UserId = usr.UserId, LastName = usr.LastName, FirstName = usr.FirstName, MiddleInitial = usr.MiddleInitial }).ToList();
		}

		#endregion

		#region Validation Helpers

		private void ValidateTodoTask(ToDoTask task, bool adding)
		{
			string action = adding ? Resources.AddingTaskError : Resources.UpdatingTaskError;

			// Basic null check
			if (task == null) throw new NullReferenceException(Resources.TaskIsNull + action);

			// All tasks must have an initialized due date
			if (task.DueDate == DateTime.MinValue || task.DueDate == DateTime.MaxValue)
				throw new ArgumentException(Resources.TaskDueDateRequired + action);

			// Only these item types need the attached item, description, person and encounter. Any
			// other type, Medication included, skips those checks.
			Predicate<PatientItemType> filter = type => 
				type == PatientItemType.Person || 
				type == PatientItemType.Encounter || 
				type == PatientItemType.CareEvent ||
				type == PatientItemType.Document;

			// If there is a patient item type, the various pieces of information need to be present
			if (filter(task.AttachedItemType))
			{
				if (string.IsNullOrEmpty(task.AttachedItemId))
					throw new ArgumentException(Resources.ItemIdRequired + action);
				if (string.IsNullOrEmpty(task.AttachedItemDescription))
					throw new ArgumentException(Resources.ItemDescriptionRequired + action);
				if (task.AttachedPersonId == null || task.AttachedPersonId == Guid.Empty)
					throw new ArgumentException(Resources.PersonIdRequired + action);
				// Person items are the only filtered type that may have no encounter.
				if (task.AttachedItemType != PatientItemType.Person
				    && (task.AttachedEncounterId == null || task.AttachedEncounterId == Guid.Empty))
					throw new ArgumentException(Resources.EncounterIdRequired + action);
			}

			// Limit string lengths here as all tasks pass through here
			if (!string.IsNullOrEmpty(task.Subject) && task.Subject.Length > TaskSubjectMaxLength)
				throw new ArgumentException(Resources.TaskSubjectTooLong + action);
			if (!string.IsNullOrEmpty(task.Description) && task.Description.Length > TaskDescriptionMaxLength)
				throw new ArgumentException(Resources.TaskDescriptionTooLong + action);
			if (!string.IsNullOrEmpty(task.AttachedItemDescription) && task.AttachedItemDescription.Length > TaskPatientItemDescriptionMaxLength)
				throw new ArgumentException(Resources.TaskPatientItemDescriptionTooLong + action);
		}

		private void ValidateAssignedUsers(IEnumerable<SimpleUser> assignedUsers, bool adding)
		{
			if (assignedUsers != null)
			{
				foreach (var user in assignedUsers)
				{
					// Each user id must exist in the user cache. A null list passes.
					if (!ListCache.Lists.Users.Any(u => u.UserId == user.UserId))
						throw new ArgumentException(
							string.Format(
								Resources.ValidUsersRequired, 
								user.UserId, 
								adding ? Resources.AddingTaskError : Resources.UpdatingTaskError));
				}
			}
		}

		private IEnumerable<TaskWorkgroup> ValidateAssignedGroups(IEnumerable<TaskWorkgroup> assignedGroups, bool adding)
		{
			if (assignedGroups != null)
			{
				using (var db = new GalraNoDbImpl())
				{
					var workgroups = db.Proxy.GetWorkgroups();
					// Group membership is defined by a federation between users, groups, and user/group xrefs
					foreach (var group in assignedGroups)
					{
						if (!workgroups.Any(g => g.GroupId == group.GroupId))
							throw new ArgumentException(
								string.Format(
									Resources.ValidGroupsRequired,
									group.GroupId,
									adding ? Resources.AddingTaskError : Resources.UpdatingTaskError));
					}

					return workgroups;
				}
			}
			// With no groups given, nothing is validated and an empty list is returned.
			return new List<TaskWorkgroup>();
		}

		#endregion
	}
}
