/*
 * Checks the alerts and messages screens and the logs screen after sign-in against the scripted
 * back end. Alert read state is read straight from the app's repository through Mvx, while
 * acknowledgements and titles are read or changed in the server's state under its lock. This lets
 * each test tell which side a change reached.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Text;
using MvvmCross.Platform;
using Xunit;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace Phone.Tests
{
    public class MessagesAlertsTests
    {
        /// <summary>
        /// Blocks on the repository call and throws unless exactly one stored alert has that
        /// reference id.
        /// </summary>
        static bool Seen(string referenceId) =>
            Mvx.Resolve<IRepository>().GetAllAsync<Alert>().Result.Single(a => a.ReferenceID == referenceId).IsLook;

        [Fact]
        public void AnOpenedAlertShowsItsTextAndStaysSeenAfterTheNextSync()
        {
            using var run = new PhoneRun();
            run.SignIn();

            var list = run.Do("item WorkOrderListView 6");
            Assert.Contains("\"Update your profile\"", list);
            Assert.DoesNotContain("Old notice", list);

            var alert = run.Do("item alertsList 1");
            string expires;
            // The expected date is taken from the server's own alert and formatted the same way,
            // so the test does not fix a date in its text.
            lock (run.Server.State) expires = run.Server.State.Alerts.Single(a => a.ReferenceID == "A-1").Expires.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            Assert.Contains("== SingleAlertView", alert);
            // The body is shown as raw HTML text, and the date is followed by a space in the shown
            // text.
            Assert.Contains("\"New safety rules\"\nTextView \"<p>Wear a high-visibility vest in loading areas.</p>\"\nTextView \"" + expires + " ", alert);
            // Opening A-1 marks only that alert as seen in the local store.
            Assert.True(Seen("A-1"));
            Assert.False(Seen("A-2"));

            // Changing the title on the server and returning to the list through the drawer brings
            // in the new title, yet the local seen flag survives the refresh.
            lock (run.Server.State) run.Server.State.Alerts.Single(a => a.ReferenceID == "A-1").Title = "New safety rules (2)";
            run.Do("back", "back", "item left_drawer 1");
            Assert.Contains("\"New safety rules (2)\"", run.Do("item WorkOrderListView 6"));
            Assert.True(Seen("A-1"));
        }

        [Fact]
        public void MessagesListNewestFirstAndALongPressDeletesAfterOk()
        {
            using var run = new PhoneRun();
            run.SignIn();
            // At one hour old, message 80 is the newest and so must list first.
            run.Server.State.AddMessage("{ \"MessageId\": \"80\", \"From\": \"Dispatch\", \"Subject\": \"Latest\", \"MessageBody\": \"<p>New.</p>\", \"HoursAgo\": 1 }");

            var list = run.Do("item left_drawer 1", "item WorkOrderListView 7");
            Assert.Contains("[subject#1] TextView \"Latest\"", list);
            Assert.Contains("[subject#2] TextView \"Parts arrived\"", list);
            Assert.Contains("[subject#3] TextView \"Schedule change\"", list);
            Assert.Contains("[subject#4] TextView \"Holiday hours\"", list);

            // Row 3 is Schedule change; a long press only asks, and Cancel keeps it.
            Assert.Contains("\"Are you sure you want to delete this message?\"", run.Do("longitem listView 3"));
            Assert.Contains("\"Schedule change\"", run.Do("dialog Cancel"));

            list = run.Do("longitem listView 3", "dialog OK");
            Assert.DoesNotContain("Schedule change", list);
            Assert.Contains("[subject#3] TextView \"Holiday hours\"", list);
            lock (run.Server.State)
            {
                // Deleting acknowledges message 78 on the server for tech 1001 and leaves message
                // 79 unacknowledged.
                Assert.Equal(new[] { "1001" }, run.Server.State.Messages.Single(m => m.MessageId == "78").AckedBy);
                Assert.Empty(run.Server.State.Messages.Single(m => m.MessageId == "79").AckedBy);
            }
            // Removing message 80 on the server makes its later acknowledgement fail.
            lock (run.Server.State) run.Server.State.Messages.RemoveAll(m => m.MessageId == "80");
            Assert.Contains("Message #80 was not acknowledged", run.Do("longitem listView 1", "dialog OK"));
            // With four messages listed and two deletes tried, a count of two shows the refused
            // delete also left the list.
            Assert.Contains("\"Messages (2)\"", run.Do("dialog OK", "back"));
        }

        [Fact]
        public async Task TheLogsScreenListsEachLoggedRequest()
        {
            using var run = new PhoneRun();
            run.SignIn();
            // Waits for the sync so the log rows exist before they are read.
            run.WaitFor("Synced Records: 6 from 6");
            var logs = await Mvx.Resolve<IRepository>().GetAllAsync<Log>();

            var screen = run.Do("item WorkOrderListView 9");

            Assert.Contains("== LogsView", screen);
            // The first five rows must show each stored log's HTML rendered to text, in the
            // repository's order.
            for (var i = 0; i < 5; i++)
                Assert.Contains($"[logRow#{i + 1}] TextView \"{Html.FromHtml(logs[i].HtmlFormattedText)}\"", screen);
        }
    }
}
