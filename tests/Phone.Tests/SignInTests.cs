/*
 * Walks the sign-in screen through its refusals and its account-recovery and registration flows.
 * Each test drives the UI with run.Do command strings and then checks the screen text. Under its
 * lock it also checks the scripted server's state: registered push devices, issued access codes,
 * the outbox and the stored tech record.
 */
using System.Linq;
using Com.OneSignal;
using Xunit;

namespace Phone.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignsInRefusingEmptyWrongInactiveAndBlockedAndRecordsThePushId()
        {
            using var run = new PhoneRun();
            // Typing only the user name and pressing login leaves the password field on screen.
            var screen = run.Do("type UserNameEditText tech1@example.com", "click LoginButton");
            Assert.Contains("[PasswordEditText]", screen);
            // With the password still empty the app asks for all data.
            Assert.Contains("\"Please fill all data.\"", run.Do("click LoginButton"));

            // OK closes that dialog; a wrong password then gets the server's refusal and, after
            // OK, the login screen again.
            screen = run.Do("dialog OK", "type PasswordEditText wrong", "click LoginButton");
            Assert.Contains("Invalid user name or password.", screen);
            Assert.Contains("== LoginView", run.Do("dialog OK"));

            screen = run.Do("type UserNameEditText tech2@example.com", "type PasswordEditText Inactive1!", "click LoginButton");
            Assert.Contains("-- dialog \"Account Inactive\"", screen);
            // For an inactive account, Email Now opens a plain-text mail intent to support whose
            // subject names the account state.
            Assert.Contains("! intent: android.intent.action.SEND type=plain/text EMAIL=[support@company.example] SUBJECT=Inactive User", run.Do("dialog Email Now"));

            screen = run.Do("type UserNameEditText tech3@example.com", "type PasswordEditText Blocked1!", "click LoginButton");
            Assert.Contains("-- dialog \"Account Blocked\"", screen);
            // A blocked account gets the same dialog and mail intent with its own subject.
            Assert.Contains("EMAIL=[support@company.example] SUBJECT=Blocked User", run.Do("dialog Email Now"));

            screen = run.Do("type UserNameEditText tech1@example.com", "type PasswordEditText Passw0rd!", "click LoginButton");
            Assert.Contains("== MainMenuRootView", screen);
            // A successful sign-in with the server reachable shows no offline notice.
            Assert.DoesNotContain("offline", screen);
            // The push id the push client reports must be registered on the server for tech 1001.
            var pushId = ((OneSignalImplementation)OneSignal.Current).PushId;
            lock (run.Server.State)
                Assert.Contains(run.Server.State.PushDevices, d => d.TechID == "1001" && d.DeviceId == pushId);
        }

        [Fact]
        public void SignsInAgainAfterARestartUntilLoggedOffFromTheDrawer()
        {
            using var run = new PhoneRun();
            run.SignIn();
            // Restarting the app with a stored sign-in goes straight to the main menu.
            run.Start();
            Assert.Contains("== MainMenuRootView", run.Screen);

            // The second drawer item logs off; after that a restart shows the login screen.
            Assert.Contains("== LoginView", run.Do("item left_drawer 2"));
            run.Start();
            Assert.Contains("== LoginView", run.Screen);
        }

        [Fact]
        public void ForgotPasswordAsksTheEmailThenTheMailedAccessCode()
        {
            using var run = new PhoneRun();
            run.Do("type UserNameEditText tech1@example.com", "click LoginButton");
            // Confirming the forgot-password prompt with no address is refused.
            Assert.Contains("\"Email Address is empty.\"", run.Do("click ForgotPasswordButton", "dialog OK"));
            var screen = run.Do("dialog OK", "dialog type 1 nobody@example.com", "dialog OK");
            // An address the server does not know is refused with a request to use the registered
            // one.
            Assert.Contains("has not been registered.  Please use your registered email address.", screen);

            screen = run.Do("dialog OK", "click ForgotPasswordButton", "dialog type 1 tech1@example.com", "dialog OK");
            Assert.Contains("An access code has been sent to tech1@example.com.", screen);
            Assert.Contains("-- dialog \"Access Code\"", run.Do("dialog OK"));
            string code;
            // The code is read from the server's state; Single requires exactly one unused code to
            // have been issued.
            lock (run.Server.State) code = run.Server.State.AccessCodes.Single(c => !c.Used).Code;
            screen = run.Do("dialog type 1 " + code, "dialog OK");
            Assert.Contains("\"Your password has been sent to tech1@example.com.\"", screen);
        }

        [Fact]
        public void ForgotEmailAnswersATechIdOnceAndRefusesASecondAskLocally()
        {
            using var run = new PhoneRun();
            var screen = run.Do("click ForgotLoginButton", "dialog type 1 1001", "dialog OK");
            // The server answers with the address partly masked.
            Assert.Contains("The e-mail address on file for Tech ID 1001 is t***1@example.com.", screen);

            screen = run.Do("dialog OK", "click ForgotLoginButton", "dialog type 1 1001", "dialog OK");
            // A second ask for the same Tech ID is refused by the app itself, so the server's
            // outbox holds only the first mail.
            Assert.Contains("You have already asked to retrieve an email address for Tech ID 1001.", screen);
            lock (run.Server.State) Assert.Single(run.Server.State.Outbox);
        }

        [Fact]
        public void RegistersANewTechWithTheChosenSkillStrengths()
        {
            using var run = new PhoneRun();
            // An address without a full domain is refused before the next page.
            Assert.Contains("\"Please enter correct email.\"", run.Do("type UserNameEditText new@tech", "click RegisterButton"));
            var screen = run.Do("dialog OK", "type UserNameEditText new.tech@example.info", "click RegisterButton", "click Next");
            // The demographics page carries the entered email into its first field, and Next with
            // the rest empty is refused.
            Assert.Contains("[DemographicsEdittext#1] EditText \"new.tech@example.info\"", screen);
            Assert.Contains("\"Please fill all Fields\"", screen);
            screen = run.Do("dialog Ok", "type DemographicsEdittext#2 Ann", "type DemographicsEdittext#3 Lee",
                "type DemographicsEdittext#4 2 Elm St", "type DemographicsEdittext#5 Austin", "select DemographicsStatePicker 44",
                "type DemographicsEdittext#6 73301", "type DemographicsEdittext#8 512555010", "type DemographicsEdittext#9 5125550102",
                "type DemographicsEdittext#10 30", "type DemographicsEdittext#11 40", "click Next");
            // Field 8 got only nine digits, so Next is refused.
            Assert.Contains("The phone number should be 10 digits", screen);

            screen = run.Do("dialog Ok", "type DemographicsEdittext#8 5125550101", "click Next");
            // The skills page lists skills under their categories, and the fifth skill row is
            // Printer repair.
            Assert.Contains("[txt_skillcategory_view_title#1] TextView \"Cabling\"", screen);
            Assert.Contains("[txt_skillcategory_view_title#2] TextView \"Hardware\"", screen);
            Assert.Contains("[txt_skill_view_name#5] TextView \"Printer repair\"", screen);

            // Sets strengths on skill rows 1 and 5 only, then moves on and submits.
            screen = run.Do("select spn_skill_strength#1 3", "select spn_skill_strength#5 2", "click Next", "click Submit");
            Assert.Contains("Registration received. Your Tech ID is 1004.", screen);
            Assert.Contains("== LoginView", run.Do("dialog OK"));
            lock (run.Server.State)
            {
                // The stored name is the entered first and last names joined by a space.
                var tech = run.Server.State.TechByEmail("new.tech@example.info");
                Assert.Equal("Ann Lee", tech.Name);
                // Each skill id with its stored strength: row 1 set to position 3 stores 2 for
                // skill 11, row 5 set to position 2 stores 1 for skill 22, and untouched rows
                // store 0. For the picked rows, the stored strength is therefore one less than the
                // picked position.
                Assert.Equal("11:2 12:0 13:0 21:0 22:1 23:0", string.Join(" ", tech.Skills.Select(s => $"{s["SkillId"]}:{s["Strength"]}")));
            }
        }
    }
}
