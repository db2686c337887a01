/*
 * Drives the clinical tasking service through the shared host. Each test logs in for a session,
 * calls the service under it, and checks the results against the data the database starts with, or
 * against rows read straight from the database. Tests that add tasks list only their own day, so
 * tasks added by other tests stay out of their lists. The one preference row a test inserts is
 * deleted in a finally block, because every class in the collection works on the same database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalTasking;
using GalraNo.Contract.Mobile.ClinicalTasking;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

/// <summary>
/// Puts the class in the xUnit "host" collection, so it gets that collection's Host through its
/// constructor and doesn't run in parallel with the other classes in it.
/// </summary>
[Collection("host")]
public class ClinicalTaskingTests
{
    /// <summary>
    /// Tab ids passed to GetTasksByTab; each tab's list is checked against a fixed expected list of
    /// subjects.
    /// </summary>
    private static readonly Guid LabTab = new Guid("dddddddd-0000-0000-0000-000000000001");
    private static readonly Guid FormsTab = new Guid("dddddddd-0000-0000-0000-000000000002");
    private readonly Host host;

    public ClinicalTaskingTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Each login gets a fresh random session id, so two users in one test keep separate sessions.
    /// A failed login stops the test here rather than at a later call.
    /// </summary>
    private Guid Login(string login, string password)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login(login, password, "00001", "0001", Guid.Empty, new Guid("22222222-0000-0000-0000-000000000001"), "Europe/Oslo")));
        return session;
    }

    /// <summary>
    /// Projects to subjects inside the service call, so only a string array comes back, in the
    /// order the service returned the tasks.
    /// </summary>
    private string[] Subjects(Guid session, Func<IClinicalTaskingManager, IEnumerable<ToDoTask>> call)
    {
        return host.Call<IClinicalTaskingManager, string[]>(session, s => call(s).Select(t => t.Subject).ToArray());
    }

    /// <summary>
    /// Assigns users by id alone. The task the service returns has its other fields filled in, such
    /// as status, creator and assignee names, and the tests read them from it.
    /// </summary>
    private ClinicalTask Add(Guid session, string subject, DateTime due, params int[] users)
    {
        var task = new ClinicalTask { Subject = subject, DueDate = due, Priority = TaskPriority.High, AssignedUsers = users.Select(u => new SimpleUser { UserId = u }).ToList() };
        return host.Call<IClinicalTaskingManager, ClinicalTask>(session, s => s.Add(task));
    }

    [Fact]
    public void SettingsListsAndTabs()
    {
        Guid session = Login("jdoe", "ENC-secret");
        ClinicalTaskingSettings settings = host.Call<IClinicalTaskingManager, ClinicalTaskingSettings>(session, s => s.GetSettings());
        Assert.Equal(new[] { "Forms", "Labs" }, settings.Categories.Select(c => c.Name).ToArray());
        TaskWorkgroup nursing = settings.Workgroups.Single();
        Assert.Equal("Nursing", nursing.Name);
        Assert.Equal(new[] { "Nurse" }, nursing.Users.Select(u => u.LastName).ToArray());
        // Favorites mix the workgroup and a single user, and the group comes first, flagged as a
        // group.
        Assert.Equal(new[] { "Nursing", "Nurse, Nora" }, settings.Favorites.Select(f => f.Name).ToArray());
        Assert.True(settings.Favorites.First().IsGroup);
        Assert.True(settings.ShowCompleted);
        Assert.Equal(new[] { "Lab work", "Paperwork" }, settings.Tabs.Select(t => t.Name).ToArray());

        DateTime start = new DateTime(2026, 4, 1), end = new DateTime(2026, 4, 30);
        // The expected order is the service's own, not alphabetical. With completed tasks left
        // out, "Old lab" isn't listed, and the next call shows it first once they are included.
        Assert.Equal(new[] { "Recheck A1C", "Review CBC", "Sign forms", "Call lab", "Triage call", "Fax results" }, Subjects(session, s => s.GetAllTasks(start, end, false)));
        Assert.Equal("Old lab", Subjects(session, s => s.GetAllTasks(start, end, true)).First());
        // The lab tab keeps four of the same tasks, in the same order as the full list.
        Assert.Equal(new[] { "Recheck A1C", "Review CBC", "Call lab", "Fax results" }, Subjects(session, s => s.GetTasksByTab(start, end, false, LabTab)));
        // A limit of 2 keeps the first two of the lab tab's four tasks: "Recheck A1C" and "Review
        // CBC".
        Assert.Equal(new[] { "Recheck A1C", "Review CBC" }, Subjects(session, s => s.GetLimitedTasksByTab(start, end, 2)));

        // The patient of the form task has a privacy level above the user's.
        ToDoTask forms = host.Call<IClinicalTaskingManager, ToDoTask[]>(session, s => s.GetTasksByTab(start, end, false, FormsTab).ToArray()).Single();
        Assert.True(forms.IsRestricted);
        Assert.Equal("Brown", forms.AttachedPersonLastName);

        // Others only, active only, by last name.
        Assert.Equal(new[] { "Lab", "Nurse" }, host.Call<IClinicalTaskingManager, string[]>(session, s => s.SearchUsers("a").Select(u => u.LastName).ToArray()));
    }

    [Fact]
    public void AssignUpdateAcceptAndComplete()
    {
        Guid jdoe = Login("jdoe", "ENC-secret");
        Guid nurse = Login("nurse", "ENC-nurse");
        DateTime day = new DateTime(2026, 5, 5);
        // Assigned to user 10 alone. The assertions below show this is the "nurse" login's user:
        // last name Nurse, and owner once that login accepts.
        ClinicalTask added = Add(jdoe, "Draw blood", day, 10);
        Assert.Equal(TaskStatus.Pending, added.Status);
        Assert.Equal("Doe", added.Creator.LastName);
        Assert.Equal("Nurse", added.AssignedUsers.Single().LastName);

        // The update reuses the returned task and its UniqueId, and the nurse's list then holds
        // one task with the new subject.
        added.Subject = "Draw blood now";
        host.Call<IClinicalTaskingManager>(jdoe, s => s.Update(added));
        Assert.Equal(new[] { "Draw blood now" }, Subjects(nurse, s => s.GetAllTasks(day, day, false)));
        ClinicalTask details = host.Call<IClinicalTaskingManager, ClinicalTask>(nurse, s => s.GetDetails(added.UniqueId));
        // Before acceptance, the assignee may accept but may not yet complete.
        Assert.True(details.CanAccept);
        Assert.False(details.CanComplete);

        host.Call<IClinicalTaskingManager>(nurse, s => s.Accept(added.UniqueId));
        details = host.Call<IClinicalTaskingManager, ClinicalTask>(nurse, s => s.GetDetails(added.UniqueId));
        Assert.Equal(TaskStatus.Accepted, details.Status);
        // Accepting makes the acceptor the task's owner.
        Assert.Equal(10, details.OwnerId);

        // Someone else can't take a task that its owner has accepted.
        Assert.ThrowsAny<FaultException>(() => host.Call<IClinicalTaskingManager>(jdoe, s => s.Accept(added.UniqueId)));
        // Reads task_owner straight from the table, to show the refused accept left the stored
        // owner unchanged and not only the service's view of it.
        Assert.Equal(10, Convert.ToInt32(host.Scalar("SELECT task_owner FROM user_todo_list WHERE task_id = '" + added.UniqueId + "'")));

        host.Call<IClinicalTaskingManager>(nurse, s => s.Complete(added.UniqueId));
        // A completed task drops out of the list without completed tasks and shows, with Completed
        // status, once they are included.
        Assert.Empty(Subjects(nurse, s => s.GetAllTasks(day, day, false)));
        Assert.Equal(TaskStatus.Completed, host.Call<IClinicalTaskingManager, ToDoTask[]>(nurse, s => s.GetAllTasks(day, day, true).ToArray()).Single().Status);
    }

    [Fact]
    public void RejectingClosesTheTaskOnlyWhenNoAssigneeIsLeft()
    {
        Guid jdoe = Login("jdoe", "ENC-secret");
        Guid nurse = Login("nurse", "ENC-nurse");
        DateTime day = new DateTime(2026, 6, 6);
        // Shared goes to users 10 and 11, single to 10 alone. After the nurse's rejection, only
        // the shared task still has an assignee left.
        ClinicalTask shared = Add(jdoe, "Shared", day, 10, 11);
        ClinicalTask single = Add(jdoe, "Single", day, 10);
        host.Call<IClinicalTaskingManager>(nurse, s => s.Reject(shared.UniqueId));
        host.Call<IClinicalTaskingManager>(nurse, s => s.Reject(single.UniqueId));

        // The other assignee still has to answer; the nurse can't answer again.
        ClinicalTask details = host.Call<IClinicalTaskingManager, ClinicalTask>(nurse, s => s.GetDetails(shared.UniqueId));
        Assert.Equal(TaskStatus.Assigned, details.Status);
        Assert.False(details.CanAccept);
        // Read through the creator's session, since the task is gone from the nurse's list.
        Assert.Equal(TaskStatus.Rejected, host.Call<IClinicalTaskingManager, ClinicalTask>(jdoe, s => s.GetDetails(single.UniqueId)).Status);
        // Neither rejected task stays in the nurse's active list for the day.
        Assert.Empty(Subjects(nurse, s => s.GetAllTasks(day, day, false)));
    }

    [Fact]
    public void TasksOfOtherPracticesShowOnlyWithTheShowAllFacilitiesPreference()
    {
        Guid jdoe = Login("jdoe", "ENC-secret");
        DateTime day = new DateTime(2026, 7, 7);
        // Raw rows in the table's column order. The two differ only in the third column and the
        // subject, and this row's second and third columns equal the values passed at login.
        host.Execute("INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000071', '00001', '0001', 7, 1, '2026-07-07 00:00:00', 'Here', '', ' ', NULL, '0', NULL, 'Y', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00')");
        host.Execute("INSERT INTO user_todo_list VALUES ('eeeeeeee-0000-0000-0000-000000000072', '00001', '0002', 7, 1, '2026-07-07 00:00:00', 'At the lake', '', ' ', NULL, '0', NULL, 'Y', NULL, NULL, NULL, ' ', '', '', 7, 7, '2026-03-01 00:00:00', '2026-03-01 00:00:00')");
        // Without the preference, only the row whose columns match the login's values is listed.
        Assert.Equal(new[] { "Here" }, Subjects(jdoe, s => s.GetAllTasks(day, day, false)));

        host.Execute("INSERT INTO universal_preferences VALUES ('ClinicalTasksShowAllFacilities', 'Y')");
        try
        {
            // Sorted before comparing, so the test doesn't depend on the order of the two rows.
            Assert.Equal(new[] { "At the lake", "Here" }, Subjects(jdoe, s => s.GetAllTasks(day, day, false)).OrderBy(t => t));
        }
        finally
        {
            // Runs even when the assertion fails, so later tests in the collection list tasks
            // without the preference.
            host.Execute("DELETE FROM universal_preferences WHERE item_name = 'ClinicalTasksShowAllFacilities'");
        }
    }

    [Fact]
    public void InvalidTasksAreRefused()
    {
        Guid jdoe = Login("jdoe", "ENC-secret");
        // Compared with the count afterwards, to show that none of the refused adds wrote a row.
        object before = host.Scalar("SELECT COUNT(*) FROM user_todo_list");
        // Each task departs from a valid one in the way its subject names, and each add must
        // fault.
        var invalid = new[]
        {
            new ClinicalTask { Subject = "No due date" },
            new ClinicalTask { Subject = "A subject that is far too long to keep", DueDate = DateTime.Today },
            new ClinicalTask { Subject = "No patient", DueDate = DateTime.Today, AttachedItemType = PatientItemType.Person, AttachedItemId = "1", AttachedItemDescription = "Chart" },
            new ClinicalTask { Subject = "Unknown user", DueDate = DateTime.Today, AssignedUsers = new List<SimpleUser> { new SimpleUser { UserId = 999 } } },
            new ClinicalTask { Subject = "Unknown group", DueDate = DateTime.Today, AssignedGroups = new List<TaskWorkgroup> { new TaskWorkgroup { GroupId = 2 } } },
        };
        foreach (ClinicalTask task in invalid)
        {
            Assert.ThrowsAny<FaultException>(() => host.Call<IClinicalTaskingManager, ClinicalTask>(jdoe, s => s.Add(task)));
        }

        Assert.Equal(before, host.Scalar("SELECT COUNT(*) FROM user_todo_list"));
        // Accepting an id that no task has faults as well.
        Assert.ThrowsAny<FaultException>(() => host.Call<IClinicalTaskingManager>(jdoe, s => s.Accept(Guid.NewGuid())));
    }
}
