/*
 * Exposes clinical tasking operations to mobile clients by opening short-lived in-process engine
 * and data-access services for each call and disposing them when the call ends. Settings combine
 * fixed priority and attachment lists with categories, workgroups, favorites, a user preference
 * and tabs read from those services. The three task-listing methods all go through GetTasks, which
 * turns a tab into category ids, reads the user's visibility preferences, fetches the tasks and
 * sets each task's restriction flag. Accept and Reject pass the current session user's id to the
 * engine, while Complete writes the completed flag through data access alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace GalraNo.Manager.Mobile.ClinicalTasking
{
	using GalraNo.Contract.ClinicalTasking;
	using GalraNo.Contract.Mobile.ClinicalTasking;
	using GalraNo.DataAccess.ClinicalTasking;
	using GalraNo.Engine.ClinicalTasking;
	using GalraNo.iFX.Cache;
	using GalraNo.iFX.Server.Core;
	using System.ServiceModel;

	public class ClinicalTaskingManager : ServiceBase, IClinicalTaskingManager
	{
		#region Dispose

		[OperationBehaviorAttribute(TransactionScopeRequired = false)]
		public override void Dispose()
		{
			// The Disposed check keeps base disposal from running again when Dispose is called
			// more than once.
			if (!this.Disposed)
			{
				base.Dispose();
			}
		}
		#endregion

		#region Methods

		public ClinicalTaskingSettings GetSettings()
		{
			var settings = new ClinicalTaskingSettings();
			using (var dataAccess =
				new InProcService<ClinicalTaskingDataAccess, IClinicalTaskingDataAccess>())
			{
				// Priorities and attachment types are fixed lists built here, not read from the
				// data access service.
				settings.Priorities = new List<TaskPriority> { TaskPriority.Normal, TaskPriority.Low, TaskPriority.High };
				settings.AttachmentTypes = new List<PatientItemType>
												  {
													  PatientItemType.Person,
													  PatientItemType.Encounter,
													  PatientItemType.Visit
												  };
				settings.Categories = dataAccess.Proxy.GetCategoriesMaster();
				settings.Workgroups = dataAccess.Proxy.GetWorkgroups();
				// Favorites are looked up from the workgroups loaded on the line above, so these
				// two calls must stay in this order.
				settings.Favorites = dataAccess.Proxy.GetFavorites(settings.Workgroups);
				settings.ShowCompleted = PreferenceHelper.GetUserPreference(true, "Show Completed Tasks", Session.User.UserId);
				settings.AllTasksTabId = ClinicalTaskingEngine.AllTasksTabId;
			}
			using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				settings.Tabs = engine.Proxy.GetTabs();
			}
			return settings;

		}

		public IEnumerable<ToDoTask> GetAllTasks(DateTime startDate, DateTime endDate, bool showCompleted)
		{
			// Passes no tab list, an empty tab id and a limit of 0, so the engine gets no tab
			// selection to turn into categories.
			return GetTasks(startDate, endDate, showCompleted, null, Guid.Empty, 0);
		}

		public IEnumerable<ToDoTask> GetTasksByTab(DateTime startDate, DateTime endDate, bool showCompleted, Guid selectedTab)
		{
			using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				var allTabs = engine.Proxy.GetTabs();
				return GetTasks(startDate, endDate, showCompleted, allTabs, selectedTab, 0);
			}
		}

		public IEnumerable<ToDoTask> GetLimitedTasksByTab(DateTime startDate, DateTime endDate, int limitTasks)
		{
			using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				var allTabs = engine.Proxy.GetTabs();
				// First throws InvalidOperationException when the engine returns no tabs;
				// otherwise the first tab's id becomes the selection, and completed tasks are
				// always left out here.
				var defaultTab = allTabs.First().UniqueId;
				return GetTasks(startDate, endDate, false, allTabs, defaultTab, limitTasks);
			}
		}


		public ClinicalTask Add(ClinicalTask task)
		{
			using (var engine =
				new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				return engine.Proxy.Add(task);
			}
		}

		public void Update(ClinicalTask task)
		{
			using (var engine =
				new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				engine.Proxy.Update(task);
			}
		}

		public void Accept(Guid taskId)
		{
			using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				var userId = Session.User.UserId;
				engine.Proxy.Accept(taskId, userId);
			}
		}

		public void Reject(Guid taskId)
		{
			using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				var userId = Session.User.UserId;
				engine.Proxy.Reject(taskId, userId);
			}
		}

		public void Complete(Guid taskId)
		{
			using (var dataAccess = new InProcService<ClinicalTaskingDataAccess, IClinicalTaskingDataAccess>())
			{
				dataAccess.Proxy.SetCompletedFlag(taskId, true);
			}
		}

		public ClinicalTask GetDetails(Guid taskId)
		{
			ToDoTask task = null;
			using (var dataAccess = new InProcService<ClinicalTaskingDataAccess, IClinicalTaskingDataAccess>())
			{
				// The task is read and the data access service disposed before the engine builds
				// the details from that task object.
				task = dataAccess.Proxy.Get(taskId);
			}
			using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
				return engine.Proxy.GetDetails(task);
		}

		public IEnumerable<SimpleUser> SearchUsers(string search)
		{
			// A universal setting, not a per-user one, decides whether restricted users appear in
			// the search results.
			var includeRestricted = PreferenceHelper.GetUniversalPreference(false, UniversalPreferenceKey.InProcUserLookupIncludeRestrictedUsers);
			using (var engine =
				new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				return engine.Proxy.SearchUsers(includeRestricted, search);
			}
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Uses one engine instance for both the category lookup and every restriction check, with
		/// the data access service nested inside it so both stay open while results are marked.
		/// </summary>
		private IEnumerable<ToDoTask> GetTasks(DateTime startDate, DateTime endDate, bool showCompleted, IEnumerable<TaskTab> allTabs, Guid selectedTab, int limitTasks)
		{
			using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
			{
				var categoryIds = engine.Proxy.GetCategoriesByTab(allTabs, selectedTab);
				using (var dataAccess = new InProcService<ClinicalTaskingDataAccess, IClinicalTaskingDataAccess>())
				{
					// Deleted tasks and tasks assigned to others are controlled by user
					// preferences, not by the caller's arguments.
					var showDeletedTasks = PreferenceHelper.GetUserPreference(false, "Show Deleted Tasks", Session.User.UserId);
					var showTasksAssignedToOthers = PreferenceHelper.GetUserPreference(true, "Show Tasks Assigned To Others", Session.User.UserId);
					var results = dataAccess.Proxy.GetTasks(startDate, endDate, showCompleted, showDeletedTasks, showTasksAssignedToOthers, categoryIds, limitTasks);

					foreach (var task in results)
					{
						// A task counts as attached to a person only when AttachedPersonId has a
						// value other than Guid.Empty; for example, a null id or Guid.Empty sends
						// "Y" in place of the task's IncludeInd.
						var isRestricted = task.AttachedPersonId.HasValue && task.AttachedPersonId != Guid.Empty;
						task.IsRestricted = engine.Proxy.IsPatientRestricted(task.PrivacyLevel, isRestricted ? task.IncludeInd : "Y", task.ExcludeInd);
					}
					return results;
				}
			}
		}
		#endregion

	}
}
