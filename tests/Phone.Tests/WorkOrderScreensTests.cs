/*
 * Walks single work orders through their screens: detail links, accept, confirm and decline
 * prompts, check-in and check-out, milestones, documents and overage entry. Each test opens an
 * order through search or a list, acts through dialogs, then checks the screen text and the
 * server's copy of the order read with Wo. Server-side fields are changed between steps so the
 * server refuses an action and the tests can see how the phone reports it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Phone.Tests
{
    public class WorkOrderScreensTests
    {
        /// <summary>
        /// Returns the server's own order object, read under the State lock; Single throws unless
        /// exactly one order has the id.
        /// </summary>
        internal static TechApi.WorkOrder Wo(PhoneRun run, string id)
        {
            lock (run.Server.State) return run.Server.State.WorkOrders.Single(w => w.WorkOrderID == id);
        }

        // The seed's 100102 is checked in; this frees the phone to check another order in.
        internal static PhoneRun SignedIn(bool free102 = false)
        {
            var run = new PhoneRun();
            // Done before SignIn so the phone's first load already sees it.
            if (free102) Wo(run, "100102").IsCheckedIn = false;
            run.SignIn();
            return run;
        }

        /// <summary>
        /// Opens search row 1, so it relies on the order being the first match for its id.
        /// </summary>
        internal static string Open(PhoneRun run, string id) => run.Do("type SearchEditText " + id, "item SearchListView 1");

        [Fact]
        public void DetailsShowSectionsAndOpenMapEmailAndDialer()
        {
            using var run = SignedIn();
            // Today's first row is 100101, as the email subject below shows.
            var details = run.Do("item WorkOrderListView 1", "item universal_work_orders_list 1 1");

            Assert.Contains("TextView \"Install 2 registers\"", details);
            foreach (var section in new[] { "Location", "Details", "Support", "Description" })
                Assert.Contains($"TextView \"{section}\"", details);
            Assert.DoesNotContain("MvxButton", details);
            // The address is joined with commas and URL-encoded: "5 Elm St,Plano,TX,75024,USA"
            // becomes "5+Elm+St%2CPlano%2CTX%2C75024%2CUSA".
            Assert.Contains("geo:0,0?q=5+Elm+St%2CPlano%2CTX%2C75024%2CUSA", run.Do("click ItemValue#3"));
            Assert.Contains("action.SEND type=plain/text EMAIL=[pm@example.com] SUBJECT=WO: 100101", run.Do("click ItemValue#15"));
            Assert.Contains("action.DIAL tel:9725550199", run.Do("click ItemValue#7"));
        }

        [Fact]
        public void AcceptConfirmAndDeclineAskFirstThenTheServerRecordsThem()
        {
            using var run = SignedIn();
            Open(run, "100103");
            // Each action asks first, and only the dialog answer reaches the server, which is
            // checked at the end.
            Assert.Contains("you are agreeing to perform the scope", run.Do("click Accept"));
            Assert.DoesNotContain("MvxButton \"Accept\"", run.Do("dialog Accept"));

            run.Do("back");
            Open(run, "100104");
            Assert.Contains("confirm your schedule for Work Order #100104?", run.Do("click Schedule"));
            run.Do("dialog OK", "back");

            Open(run, "100105");
            Assert.Contains("This will decline the work order", run.Do("click Decline"));
            // Declining returns to the menu; the order leaves the phone's search and the server
            // clears its TechID.
            var menu = run.Do("dialog Decline");

            Assert.Contains("== MainMenuRootView", menu);
            Assert.DoesNotContain("\"100105\"", run.Do("type SearchEditText 10010"));
            Assert.True(Wo(run, "100103").IsAccepted);
            Assert.True(Wo(run, "100104").IsConfirmed24Hour);
            Assert.Equal("", Wo(run, "100105").TechID);
        }

        [Fact]
        public void CheckInRecordsItsTimeBlocksASecondOneAndPhoneCheckOutDials()
        {
            // Freeing 100102 leaves only the acceptance check able to block this check-in.
            using var run = SignedIn(free102: true);
            Open(run, "100106");
            // Unaccepting on the server after opening leaves Check In offered while the server
            // refuses it.
            Wo(run, "100106").IsAccepted = false;
            Assert.Contains("work order 100106 cannot be checked in", run.Do("click Check In", "dialog OK"));
            Wo(run, "100106").IsAccepted = true;
            // OK dismisses the refusal; with 100106 accepted again, the Check In dialog shows.
            Assert.Contains("-- dialog \"Check In\"", run.Do("dialog OK", "click Check In"));
            var checkedIn = run.Do("dialog OK");

            // The shown start time must end with the server's StartServiceDate minutes and
            // seconds, e.g. a start at 9:14:05 shows text ending "14:05".
            Assert.Matches($"ItemValue#11. TextView \".+{Wo(run, "100106").StartServiceDate:mm:ss}", checkedIn);
            Assert.Contains("MvxButton \"Check Out\"", checkedIn);
            run.Do("back");
            // While 100106 is checked in, another order offers no Check In.
            Assert.DoesNotContain("\"Check In\"", Open(run, "100101"));

            run.Do("back");
            Open(run, "100106");
            run.Do("click Check Out");
            var menu = run.Do("dialog Yes");
            Assert.Contains("== MainMenuRootView", menu);
            Assert.Contains("action.DIAL tel:8005550123", menu);
        }

        [Fact]
        public void LocationProfileGroupsMilestonesAndSendsATechEditOnceCheckedIn()
        {
            using var run = SignedIn(free102: true);
            Open(run, "100101");
            // Tab 2 lists milestones; expanding group 1 shows its rows, the third titled "Install
            // result".
            var groups = run.Do("tab 2", "item workordermilestonesList 1");
            Assert.Contains("\"Tech Edit\"", groups);
            Assert.Contains("\"Project\"", groups);
            Assert.Contains("[cellmilestoneTitleLabel#3] TextView \"Install result\"", groups);

            Assert.Contains("[Switch] Switch", run.Do("item workordermilestonesList 1 2"));
            Assert.DoesNotContain("(checked)", run.Screen);
            Assert.Contains("[MilestoneValueEditText]", run.Do("back", "item workordermilestonesList 1 1"));
            // Saving before check-in is refused.
            Assert.Contains("Check In required before Submitting Milestones", run.Do("type MilestoneValueEditText SN-42", "click milestonesSaveButton"));

            // Checks in through tab 1 and returns to the milestones.
            run.Do("dialog OK", "back", "tab 1", "click Check In", "dialog OK", "tab 2");
            // Row 3 takes a value from a list of options; saving without a valid choice is refused
            // and the options are shown.
            var refused = run.Do("item workordermilestonesList 1 3", "click milestonesSaveButton");
            Assert.Contains("is not a valid value", refused);
            Assert.Contains("[OptionsList]", refused);
            // Option 2 is stored on the server as "Partly working" for milestone 9003, and the row
            // then shows a tick.
            run.Do("back", "item OptionsList 2");
            Assert.Contains("[cellmilestoneImage#3] ImageView @tick_25x25px", run.Do("click milestonesSaveButton"));
            Assert.Equal("Partly working", Wo(run, "100101").Milestones.Single(m => m.MilestoneID == "9003").MilestoneValue);

            // Group 2's row is read-only: its value shows with no save button.
            var readOnly = run.Do("item workordermilestonesList 2 1");
            Assert.Contains("TextView \"Done\"", readOnly);
            Assert.DoesNotContain("milestonesSaveButton", readOnly);

            // A milestone whose sending finds no server is not shown as sent.
            run.Do("back", "item workordermilestonesList 1 1", "type MilestoneValueEditText SN-43");
            // Stopping the server leaves the next save undelivered.
            run.Server.Stop();
            run.Do("click milestonesSaveButton");
            Open(run, "100101");
            // Group 1 may already be expanded after reopening, so it is expanded only when the
            // serial number row is missing.
            if (!run.Do("tab 2").Contains("Serial number")) run.Do("item workordermilestonesList 1");
            Assert.Contains("[cellmilestoneImage#1] ImageView @right_arrow_25x25px", run.Screen);
        }

        [Fact]
        public void DocumentsOpenTheDownloadedFileElseTheirUrl()
        {
            using var run = SignedIn();
            Open(run, "100101");
            // A downloaded file opens through a content URI under the cache folder, with its MIME
            // type.
            Assert.Contains("action.VIEW content://com.zalberia.techmobile.fileprovider/cache/", run.Do("tab 3", "item documentsList 1"));
            Assert.Contains("1_scope.txt type=text/plain", run.Screen);

            // Removes the single downloaded site-map.pdf under run.Storage, so row 2 falls back to
            // the server's files/ URL.
            File.Delete(Directory.GetFiles(run.Storage, "*site-map.pdf", SearchOption.AllDirectories).Single());
            Assert.Contains($"action.VIEW {run.Server.BaseUrl}files/", run.Do("item documentsList 2"));
        }

        [Fact]
        public void OutOfScopeExplainsTheOverageInQuartersThenCheckOutCarriesIt()
        {
            using var run = new PhoneRun();
            // A start 91 minutes ago gives a 31-minute overage, none of it explained yet.
            Wo(run, "100102").StartServiceDate = DateTime.Now.AddMinutes(-91);
            run.SignIn();
            run.Do("item WorkOrderListView 1", "item universal_work_orders_list 1 2");
            var summary = run.Do("click Check Out");
            Assert.Contains("\"Overage: 31 min\"", summary);
            Assert.Contains("\"Remaining: 31 min\"", summary);

            // Duration choices go in 15-minute steps: choice 3 shows 45 min and choice 2 gives 30.
            Assert.Contains("[DurationSpinner] MvxSpinner \"45 min\"", run.Do("menu Add", "select DurationSpinner 3"));
            run.Do("select DurationSpinner 2", "select ReasonSpinner 3", "type DescriptionEditText Drive died");
            // Explaining 30 of 31 minutes leaves 1 (31 - 30), so Add is still offered.
            var half = run.Do("dialog OK");
            Assert.Contains("\"Explained: 30 min\"", half);
            Assert.Contains("\"Remaining: 1 min\"", half);
            Assert.Contains("-- menu: Add", half);

            // A second entry with default choices covers the rest, and the menu then offers Done.
            Assert.Contains("-- menu: Done", run.Do("menu Add", "dialog OK"));
            Assert.Contains("== WorkOrderCheckoutView", run.Do("menu Done"));
            run.Do("type ElementValue#1 Swapped printer", "type ElementValue#2 Clean", "click SubmitButton", "dialog OK");

            // The server keeps both entries, the first with the reason picked as choice 3.
            var overages = Wo(run, "100102").Overages;
            Assert.Equal(2, overages.Count);
            Assert.Equal("Hardware Failure", (string)overages[0]["Reason"]);
        }

        [Fact]
        public void CheckOutRefusesEmptyRequiredFieldsThenSubmitsAndReturnsToTheMenu()
        {
            using var run = new PhoneRun();
            // A 30-minute service opens the check-out form straight away, with no overage summary.
            Wo(run, "100102").StartServiceDate = DateTime.Now.AddMinutes(-30);
            run.SignIn();
            Open(run, "100102");
            Assert.Contains("Please fill all required fields.", run.Do("click Check Out", "click SubmitButton"));

            run.Do("dialog OK", "type ElementValue#1 Swapped printer", "type ElementValue#2 Clean");
            // Clearing the check-in on the server makes the filled form's submission fail.
            Wo(run, "100102").IsCheckedIn = false;
            Assert.Contains("work order 100102 is not checked in.", run.Do("click SubmitButton"));
            Wo(run, "100102").IsCheckedIn = true;
            // Restoring it lets the same form through; the server marks the order checked out and
            // keeps the typed values.
            Assert.Contains("The check-out form was submitted successfully.", run.Do("dialog OK", "click SubmitButton"));
            Assert.Contains("== MainMenuRootView", run.Do("dialog OK"));
            var wo = Wo(run, "100102");
            Assert.True(wo.IsCheckedOut);
            Assert.Contains("Swapped printer", wo.CheckOutValues.ToString());
        }
    }
}
