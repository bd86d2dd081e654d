/*
 * Exercises the app's offline mode: switching the network off, working from stored orders,
 * queueing requests in the app's SQLite file and replaying them once the server answers again.
 * Until collects screen text while the scripted clock advances, Queued counts the OfflineQueue
 * table directly, and LastContact rewinds the app's last sync time. Server state is read under its
 * lock to confirm what reached the back end. Further tests cover document download at sign-in, the
 * start-up expiry notification, push-driven syncs and the warning about stale data.
 */
using System;
using System.IO;
using System.Linq;
using MvvmCross.Platform;
using TechApi;
using Xunit;

namespace Phone.Tests
{
    public class OfflineTests
    {
        /// <summary>Waits (bounded) until the screens seen since the call satisfy done; returns them all.</summary>
        static string Until(PhoneRun run, Func<string, bool> done)
        {
            var seen = run.Screen;
            // At most 40 waits of 0.1 each; if done never holds, the collected text is still
            // returned and the caller's assertion decides.
            for (var i = 0; i < 40 && !done(seen); i++) seen += run.Do("wait 0.1");
            return seen;
        }

        static string Synced(PhoneRun run) => Until(run, s => s.Contains("Synced Records: 6 from 6"));

        static int Queued(PhoneRun run)
        {
            // A new connection on the app's database file for each count, disposed right after it.
            using var db = new SQLite.SQLiteConnection(Path.Combine(run.Storage, "Documents", "techMobile.sqlite"));
            return db.ExecuteScalar<int>("select count(*) from OfflineQueue");
        }

        static void LastContact(double hoursAgo) =>
            Mvx.Resolve<ZalbeRia.TechMobile.Core.Domain.IAppContext>().LastSyncDateUtc = DateTime.UtcNow.AddHours(-hoursAgo);

        [Fact]
        public void WorksOfflineFromTheStoredOrdersAndReplaysTheQueueOnceOnline()
        {
            using var run = new PhoneRun();
            var state = run.Server.State;
            lock (state) state.WorkOrder("100102").IsCheckedIn = false;
            run.SignIn();
            Synced(run);

            var menu = run.Do("net off");
            Assert.Contains("! toast: You are offline.", menu);
            // Both counts come from the orders stored by the earlier sync, since the network is
            // now off.
            Assert.Contains("\"Today's Work Orders (4)\"", menu);
            Assert.Contains("\"All Active Work Orders (6)\"", menu);
            // Opening the second list while offline does not leave the main menu.
            Assert.Contains("== MainMenuRootView", run.Do("item WorkOrderListView 2"));

            // Offline, Check In asks the technician to call instead, and Yes hands the number to
            // the dialer.
            run.Do("item WorkOrderListView 1", "item universal_work_orders_list 1 1", "click Check In");
            Assert.Contains("Please call 9725550199 to check-in.", run.Screen);
            Assert.Contains("! intent: android.intent.action.DIAL tel:9725550199", run.Do("dialog Yes"));
            // The groups show expanded only when the milestones were read before the tab resumed.
            if (!run.Do("tab 2").Contains("Serial number")) run.Do("item workordermilestonesList 1");
            // Saves a milestone value that the server must hold after the replay.
            run.Do("item workordermilestonesList 1 1", "type MilestoneValueEditText SN-42", "click milestonesSaveButton");
            run.Do("tab 4", "item WorkOrderTasksListView 1 1", "picture " + Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", "logo.png"),
                "click ib_menu", "dialog Camera", "type editText_input Rack done", "click btn_submit",
                "item WorkOrderTasksListView 1 2", "type ElementValue#1 SN-1", "type ElementValue#2 Yes", "click SubmitButton",
                "sign signature_pad", "click ButtonSignatureAccept");
            // The form's deliverable is already Submitted in the local database before any replay.
            using (var db = new SQLite.SQLiteConnection(Path.Combine(run.Storage, "Documents", "techMobile.sqlite")))
                Assert.Equal("Submitted", db.ExecuteScalar<string>("select Status from Deliverable where DeliverableID = '5002'"));
            run.Do("click Check Out", "type ElementValue#1 Installed", "type ElementValue#2 Clean", "click SubmitButton", "dialog OK",
                "item WorkOrderListView 7", "longitem listView 1", "dialog OK", "back");
            // Seven requests wait in the queue and none has reached the server, which still shows
            // order 100101 not checked in.
            Assert.Equal(7, Queued(run));
            lock (state) Assert.False(state.WorkOrder("100101").IsCheckedIn);

            // Going online replays the whole queue; afterwards the server holds every change made
            // offline.
            Assert.Contains("! toast: You are online.", run.Do("net on"));
            Assert.Equal(0, Queued(run));
            lock (state)
            {
                var order = state.WorkOrder("100101");
                Assert.True(order.IsCheckedIn && order.IsCheckedOut);
                Assert.All(order.Deliverables, d => Assert.Equal("Submitted", d.Status));
                Assert.Contains(order.Files, f => f.FileComment == "Rack done");
                Assert.Equal("SN-42", order.Milestones.First(m => m.MilestoneID == "9001").MilestoneValue);
                Assert.Contains("1001", state.Messages.First(m => m.MessageId == "77").AckedBy);
            }
        }

        [Fact]
        public void ALostServerSwitchesOfflineUntilItAnswersAgainThenTheQueueGoesUp()
        {
            using var run = new PhoneRun();
            run.SignIn();
            Synced(run);
            // Queues one message acknowledgement while offline, then stops the server.
            run.Do("net off", "item WorkOrderListView 7", "longitem listView 1", "dialog OK", "back");
            run.Server.Stop();

            // Turning the network on with no server answering keeps the app offline and the row
            // queued.
            Assert.Contains("! toast: You are offline.", run.Do("net on"));
            Assert.Equal(1, Queued(run));

            // The restarted back end keeps its sign-ins, as a real one keeps them in its database.
            var again = TechApiServer.Start(new Uri(run.Server.BaseUrl).Port);
            lock (again.State) again.State.Sessions.AddRange(run.Server.State.Sessions);
            try
            {
                // This predicate ignores the screen text and re-counts the queue on every poll, so
                // the wait ends once the replay reaches the restarted server.
                Until(run, s => Queued(run) == 0);
                lock (again.State) Assert.Contains("1001", again.State.Messages.First(m => m.MessageId == "77").AckedBy);
            }
            finally
            {
                // Runs even when an assertion fails, so the second server is always stopped.
                again.Stop();
            }
        }

        [Fact]
        public void AfterSignInTheLogsGoUpAndTheOrdersAndTheirDocumentsAreStored()
        {
            using var run = new PhoneRun();
            run.SignIn();
            var documents = Path.Combine(run.Storage, "Documents");

            Assert.Contains("Synced Records: 6 from 6", Synced(run));
            // Two text documents are expected in Documents once the download finishes; the next
            // lines tell them apart by file name suffix.
            Until(run, _ => Directory.GetFiles(documents, "*.txt").Length == 2);

            Assert.Contains("Scope of work for WO 100101", File.ReadAllText(Directory.GetFiles(documents, "*scope.txt").Single()));
            Assert.Single(Directory.GetFiles(documents, "*printer-steps.txt"));
            // The sign-in request itself appears among the logs the app sent to the server.
            lock (run.Server.State) Assert.Contains(run.Server.State.Logs, l => (string)l["Method"] == "GetLoginToken");
        }

        [Fact]
        public void ACheckedInOrderNearItsEndIsNotifiedOnceAtStart()
        {
            using var run = new PhoneRun();
            run.SignIn();
            Synced(run);

            // Restarting after a sync raises one notification for order 100102.
            run.Start();
            Assert.Contains("! notification: Some of your work orders are going expire: Work order # 100102 is going to expire",
                Until(run, s => s.Contains("! notification")));

            // A second restart raises none; the screen plus half a second of waiting is searched.
            run.Start();
            Assert.DoesNotContain("! notification", run.Screen + run.Do("wait 0.5"));
        }

        [Fact]
        public void PushesSyncWhatTheServerGained()
        {
            using var run = new PhoneRun();
            run.SignIn();
            var state = run.Server.State;

            state.AddMessage("{ 'MessageId': '90', 'TechID': '1001', 'From': 'Dispatch', 'Subject': 'Pushed', 'MessageBody': 'New' }");
            // Three stored messages plus the pushed one give the count of four.
            Assert.Contains("\"Messages (4)\"", run.Do("push Message 90"));

            state.AddWorkOrder("{ 'WorkOrderID': '100120', 'TechID': '1001', 'Status': 'Assigned', 'IsAssigned': true, 'IsAccepted': true," +
                " 'ServiceIn': 1, 'Today': true, 'ExpectedDurationMinutes': 60, 'Subject': 'Pushed order' }");
            // A pushed work order is fetched and then shown in the first list.
            Assert.Contains("\"Pushed order\"", run.Do("push WorkOrder 100120", "item WorkOrderListView 1"));

            state.AddAlert("{ 'ReferenceType': 'NEWS', 'ReferenceID': 'A-9', 'Title': 'Pushed alert', 'Body': 'Read me' }");
            Assert.Contains("\"Pushed alert\"", run.Do("back", "push Alert A-9", "item WorkOrderListView 6"));
        }

        [Fact]
        public void AfterThirtySixHoursWithoutContactAWorkOrderScreenWarns()
        {
            using var run = new PhoneRun();
            run.SignIn();
            Synced(run);
            run.Do("item WorkOrderListView 1");

            LastContact(37);
            // 37 hours is past the 36-hour limit, so opening an order warns first; OK continues
            // into the order.
            Assert.Contains("not been synchronized with the server for more than 36 hours", run.Do("item universal_work_orders_list 1 1"));
            var after = run.Do("dialog OK");
            Assert.Contains("== WorkOrderTabsView", after);
            Assert.DoesNotContain("-- dialog", after);

            // The time is rewound again before the second open, where Cancel closes the app
            // instead.
            LastContact(37);
            run.Do("back", "item universal_work_orders_list 1 1", "dialog Cancel");
            Assert.True(run.Phone.Closed);
        }
    }
}
