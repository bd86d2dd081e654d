/*
 * Drives a signed-in phone session through the main menu and the work order lists, checking the
 * screens against the server's own state. Expected counts come from the server's orders through
 * Ids rather than fixed numbers, so the menu must agree with each order's Filters result. Between
 * steps, tests change server state under its lock to cause refusals or recounts, then read the
 * re-rendered screen text that Do returns.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Phone.Tests
{
    public class WorkOrderListTests
    {
        /// <summary>
        /// Returns tech 1001's order ids whose comma-separated Filters(DateTime.Now) result
        /// contains the name; a result such as "Today,All Active" counts for both filters.
        /// </summary>
        static string[] Ids(PhoneRun run, string filter)
        {
            // Reads under the State lock, the same lock the tests take when they change an order.
            lock (run.Server.State)
                return run.Server.State.WorkOrders.Where(w => w.TechID == "1001" && w.Filters(DateTime.Now).Split(',').Contains(filter))
                    .Select(w => w.WorkOrderID).ToArray();
        }

        [Fact]
        public void MainMenuCountsRefreshesAndSearchesAtMostTenWorkOrders()
        {
            using var run = new PhoneRun();
            // Adds orders 100111, 100112 and 100113 ("1001" + i) for tech 1001, so the "1001"
            // search below finds more than ten orders.
            for (var i = 11; i <= 13; i++)
                run.Server.State.AddWorkOrder("{ \"WorkOrderID\": \"1001" + i + "\", \"TechID\": \"1001\", \"Status\": \"Assigned\", \"IsAssigned\": true, " +
                    "\"IsAccepted\": true, \"IsConfirmed24Hour\": true, \"IsConfirmed4Hour\": true, \"ServiceIn\": 200, \"Subject\": \"Extra\" }");

            var menu = run.SignIn();

            // The All Active count is also the expected sync total.
            var active = Ids(run, "All Active").Length;
            Assert.Contains($"\"Today's Work Orders ({Ids(run, "Today").Length})\"", menu);
            Assert.Contains($"\"Pending Confirmation ({Ids(run, "Pending Confirmations").Length})\"", menu);
            Assert.Contains($"\"Pending Acceptance ({Ids(run, "Pending Acceptance").Length})\"", menu);
            Assert.Contains($"\"All Active Work Orders ({active})\"", menu);
            // These three counts are fixed numbers, not derived through Ids.
            Assert.Contains("\"Pending Payment (1)\"", menu);
            Assert.Contains("\"News & Alerts (2)\"", menu);
            Assert.Contains("\"Messages (3)\"", menu);
            Assert.Contains($"\"Synced Records: {active} from {active}\"", run.WaitFor($"Synced Records: {active} from {active}"));

            // Moving 100107 out of Pending Payment on the server must show up as 0 without signing
            // in again.
            lock (run.Server.State) run.Server.State.WorkOrder("100107").Status = "Complete PD";
            // Tapping the eighth menu row re-renders the menu with fresh counts.
            menu = run.Do("item WorkOrderListView 8");
            Assert.Contains("\"Pending Payment (0)\"", menu);
            // With no unpaid orders, row 5 opens no list and the menu stays.
            Assert.Contains("== MainMenuRootView", run.Do("item WorkOrderListView 5"));

            var search = run.Do("type SearchEditText 1001");
            // Cuts the text from the search list up to the next list, so only search rows are
            // counted.
            var rows = search.Substring(search.IndexOf("[SearchListView]")).Split("[WorkOrderListView]")[0];
            // Each row is dumped as an indented line holding only its index and a colon, such as "
            // 3:".
            Assert.Equal(10, Regex.Matches(rows, @"^ +\d+:$", RegexOptions.Multiline).Count);

            // A full id narrows the search so that row 1 is that order.
            run.Do("type SearchEditText 100103");
            var tabs = run.Do("item SearchListView 1");
            Assert.Contains("== WorkOrderTabsView", tabs);
            Assert.Contains("\"Survey a new store\"", tabs);
        }

        [Fact]
        public void TodayAllActiveAndPendingPaymentListGroupedByServiceDateAndOpenTabs()
        {
            using var run = new PhoneRun();
            run.SignIn();

            var today = run.Do("item WorkOrderListView 1");
            Assert.Contains("[universal_work_orders_title] TextView \"Schedule for\"", today);
            // Every id that Ids reports for Today must appear as a row starting "<id> - ".
            Assert.All(Ids(run, "Today"), id => Assert.Contains($"\"{id} - ", today));

            // Do runs its arguments in order: back to the menu, then row 4.
            var active = run.Do("back", "item WorkOrderListView 4");
            Assert.Contains("[universal_work_orders_title] TextView \"Schedule for\"", active);
            DateTime date;
            lock (run.Server.State) date = run.Server.State.WorkOrder("100110").ServiceDate;
            // 100110's ServiceDate, formatted in the invariant culture, must head a group whose
            // row 1 follows directly, with 100110 listed after it.
            Assert.Matches("universalHeaderLine1#\\d+\\] TextView \"" + date.ToString("dddd, MMMM d, yyyy", CultureInfo.InvariantCulture)
                + "\"\n  \\d+\\.1:\n.*\"100110 - ", active);
            // Selects group 1, row 1 of the grouped list.
            var tabs = run.Do("item universal_work_orders_list 1 1");
            Assert.Contains("== WorkOrderTabsView", tabs);

            // Two backs leave the tabs and the list before row 5 opens the unpaid orders.
            var payment = run.Do("back", "back", "item WorkOrderListView 5");
            Assert.Contains("[universal_work_orders_title] TextView \"Unpaid Work Orders\"", payment);
            Assert.Contains("\"100107 - ", payment);
            Assert.Contains("\"Install a kiosk (awaiting payment)\"", run.Do("item universal_work_orders_list 1 1"));
        }

        [Fact]
        public void PendingConfirmationsSubmitsTheTickedRowsAndKeepsARefusedOneSelected()
        {
            using var run = new PhoneRun();
            run.SignIn();
            run.WaitFor("Synced Records: 6 from 6"); // the background sync replaces the listed orders as it stores them

            // Opens the list and expands both groups; Submit stays disabled while nothing is
            // ticked.
            var list = run.Do("item WorkOrderListView 2", "item pendingConfirmationsList 1", "item pendingConfirmationsList 2");
            Assert.Contains("\"Schedule Confirmation (1)\"", list);
            Assert.Contains("\"Appointment Confirmation (1)\"", list);
            Assert.Contains("\"Submit\" (disabled)", list);

            list = run.Do("item pendingConfirmationsList 1 1", "item pendingConfirmationsList 2 1");
            Assert.Equal(2, Regex.Matches(list, "pending_confirmations_is_confirmed#\\d\\] CheckBox \"\" \\(checked\\)").Count);
            Assert.DoesNotContain("(disabled)", list);

            // Checking 100105 in on the server makes its confirmation fail while 100104's still
            // goes through.
            lock (run.Server.State) run.Server.State.WorkOrder("100105").IsCheckedIn = true;
            var refusal = run.Do("click btnSubmitPendingConfirmations", "dialog OK");
            Assert.Contains("\"Error: work order 100105 has nothing to confirm.\"", refusal);

            // After the error, 100104 is confirmed and removed, while the refused order stays
            // listed and ticked for a resend.
            list = run.Do("dialog OK");
            lock (run.Server.State) Assert.True(run.Server.State.WorkOrder("100104").IsConfirmed24Hour);
            Assert.DoesNotContain("100104", list);
            Assert.Contains("\"Appointment Confirmation (1)\"", list);
            Assert.Contains("[pending_confirmations_is_confirmed] CheckBox \"\" (checked)", list);

            // Giving 100105 to tech 1002 makes the resend come back as not found.
            lock (run.Server.State) run.Server.State.WorkOrder("100105").TechID = "1002";
            Assert.Contains("Work order 100105 was not found.", run.Do("click btnSubmitPendingConfirmations", "dialog OK"));
        }

        [Fact]
        public void PendingAcceptanceAcceptsOnlyAfterTheTermsAreAgreed()
        {
            using var run = new PhoneRun();
            run.SignIn();

            // Opens Pending Acceptance, expands group 1 and ticks its first row.
            run.Do("item WorkOrderListView 3", "item PendingAcceptanceView_ordersList 1", "item PendingAcceptanceView_ordersList 1 1");
            var terms = run.Do("click PendingAcceptanceView_submitButton");
            Assert.Contains("any associated Terms and Conditions.\"", terms);

            run.Do("dialog Cancel");
            lock (run.Server.State) Assert.False(run.Server.State.WorkOrder("100103").IsAccepted);

            // Agreeing accepts 100103, removes it from the list and brings the menu count to 0.
            var list = run.Do("click PendingAcceptanceView_submitButton", "dialog OK");
            lock (run.Server.State) Assert.True(run.Server.State.WorkOrder("100103").IsAccepted);
            Assert.DoesNotContain("100103", list);
            Assert.Contains("\"Pending Acceptance (0)\"", run.Do("back"));
        }
    }
}
