/*
 * Starts a phone session, checks the login screen and its version label, then signs in and checks
 * the main menu's work order and message counts.
 */
using Xunit;

namespace Phone.Tests
{
    public class StartTests
    {
        [Fact]
        public void BootsToLoginAndSignsInToTheMainMenuWithItsCounts()
        {
            using var run = new PhoneRun();
            Assert.Contains("== LoginView", run.Screen);
            Assert.Contains("[AppVersionTextView] TextView \"ver. 1.0\"", run.Screen);

            var menu = run.SignIn();

            Assert.Contains("== MainMenuRootView", menu);
            Assert.Contains("\"Today's Work Orders (4)\"", menu);
            Assert.Contains("\"Messages (3)\"", menu);
        }
    }
}
