/*
 * Drives the work order's deliverables tab through the scripted phone run: adding supplemental
 * rows, sending photos with comments, filling forms that end in a signature, and submitting all
 * deliverables. Each step feeds command strings to run.Do and checks the returned screen text,
 * then checks the server's copy of the order through D. Session loss, a stopped server and an
 * order flagged not accepted show which failures leave a deliverable unsent.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Phone.Tests.WorkOrderScreensTests;

namespace Phone.Tests
{
    public class DeliverablesTests
    {
        /// <summary>
        /// Writes the fixed bytes of the embedded string to photo.png in the run's storage and
        /// returns the picture command that hands that file to the next camera or gallery pick.
        /// </summary>
        static string Photo(PhoneRun run)
        {
            var path = Path.Combine(run.Storage, "photo.png");
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg=="));
            return "picture " + path;
        }

        /// <summary>
        /// Single throws unless order 100101 holds exactly one deliverable with that id.
        /// </summary>
        static TechApi.Deliverable D(PhoneRun run, string id) => Wo(run, "100101").Deliverables.Single(d => d.DeliverableID == id);

        /// <summary>Runs the command while the back end knows no session, as when the sign-in has expired.</summary>
        static string SessionLost(PhoneRun run, string command)
        {
            // The list is copied first so the same sessions can be put back after the command,
            // leaving later steps signed in.
            var sessions = run.Server.State.Sessions.ToList();
            lock (run.Server.State) run.Server.State.Sessions.Clear();
            var screen = run.Do(command);
            lock (run.Server.State) run.Server.State.Sessions.AddRange(sessions);
            return screen;
        }

        [Fact]
        public void SectionsAddASupplementalAndAPhotoIsSentWithItsComment()
        {
            using var run = SignedIn();
            Open(run, "100101");
            var tab = run.Do("tab 4");
            Assert.Contains("TextView \"Deliverables\"", tab);
            Assert.Contains("TextView \"Supplemental\"", tab);
            // Pressing OK with both fields still empty triggers the warning.
            Assert.Contains("Please fill in both the name and the description.", run.Do("click AddNewButt", "dialog OK"));
            // The first OK dismisses the warning; with both fields typed, the new row shows as the
            // third in the list.
            Assert.Contains("[celldeliverableTitleLabel#3] TextView \"Extra\"", run.Do("dialog OK", "dialog type 1 Extra", "dialog type 2 Back room", "dialog OK"));
            // Cancel drops a half-filled entry without raising another dialog.
            Assert.DoesNotContain("-- dialog", run.Do("click AddNewButt", "dialog type 1 Spare", "dialog Cancel"));

            // Opens the first deliverable, 5001, whose server status is checked once the photo is
            // sent.
            run.Do("item WorkOrderTasksListView 1 1", "click ib_menu", Photo(run));
            Assert.Contains("[imageView] ImageView (picture)", run.Do("dialog Camera"));
            var back = run.Do("type editText_input Rack front", "click btn_submit");

            // A tick on the first row shows the app marked it sent once the server accepted the
            // photo.
            Assert.Contains("[celldeliverableImage#1] ImageView @tick_25x25px", back);
            Assert.Equal("Submitted", D(run, "5001").Status);
            Assert.Contains(Wo(run, "100101").Files, f => f.ReferenceID == "5001" && f.FileComment == "Rack front");

            // A photo whose sending finds no server is not taken as sent.
            run.Do("item WorkOrderTasksListView 2 1", "click ib_menu", Photo(run), "dialog Camera");
            // Stopping the server before submitting leaves no back end to answer the upload.
            run.Server.Stop();
            Assert.Contains("! toast: An error has occurred: the server cannot be reached.", run.Do("click btn_submit"));
        }

        [Fact]
        public void AFormNeedsEveryFieldThenASignature()
        {
            using var run = SignedIn();
            Open(run, "100101");
            run.Do("tab 4", "item WorkOrderTasksListView 1 2");
            // Submitting with the two required values empty is refused.
            Assert.Contains("All required fields must be entered.", run.Do("click SubmitButton"));
            run.Do("dialog OK", "type ElementValue#1 RS-9", "type ElementValue#2 Yes");
            // The values are complete but the server knows no session, so the submit fails and the
            // form stays open.
            Assert.Contains("Your session is not valid.", SessionLost(run, "click SubmitButton"));
            Assert.Contains("== SignatureView", run.Do("dialog OK", "click SubmitButton"));
            Assert.Contains("Your signature is required.", run.Do("click ButtonSignatureAccept"));

            // With the order flagged not accepted the server refuses the signed form; the flag is
            // set back before the retry.
            Wo(run, "100101").IsAccepted = false;
            Assert.Contains("Work order 100101 is not accepted.", run.Do("dialog OK", "sign signature_pad", "click ButtonSignatureAccept"));
            Wo(run, "100101").IsAccepted = true;
            Assert.Contains("== WorkOrderTabsView", run.Do("dialog OK", "click ButtonSignatureAccept"));
            // Both the form values and a signature file end up on the server's order.
            Assert.Contains("RS-9", D(run, "5002").FormValues.ToString());
            Assert.Contains(Wo(run, "100101").Files, f => f.FileComment == "Signature Capture");
        }

        [Fact]
        public void SubmitAllNeedsCheckInThenSendsAPhotoTheServerRefused()
        {
            using var run = SignedIn(free102: true);
            Open(run, "100101");
            // Submit all is refused until the order has been checked in on the first tab.
            Assert.Contains("Check In required before Submitting Deliverables", run.Do("tab 4", "click SubmitButton"));
            run.Do("dialog OK", "tab 1", "click Check In", "dialog OK", "tab 4");

            run.Do("item WorkOrderTasksListView 1 1", "click ib_menu", Photo(run), "dialog Gallery");
            Wo(run, "100101").IsAccepted = false;
            // The server refuses the photo for the not-accepted order, so the app stays on the
            // deliverables screen and 5001 stays Pending.
            Assert.Contains("== DeliverablesView", run.Do("click btn_submit"));
            Wo(run, "100101").IsAccepted = true;
            Assert.Equal("Pending", D(run, "5001").Status);

            run.Do("back");
            Assert.Contains("Your session is not valid.", SessionLost(run, "click SubmitButton"));
            // After the session error, a second submit all resends the refused photo, which the
            // server now accepts.
            run.Do("dialog OK", "click SubmitButton");
            Assert.Equal("Submitted", D(run, "5001").Status);
        }
    }
}
