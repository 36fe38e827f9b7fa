using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LicenceServer;
using Pridelio.ActivationTool.Core;
using Pridelio.ActivationTool.Properties;
using Xunit;

namespace Tests
{
    public class ActivationProgramTests
    {
        [Fact]
        public void CommandEndsInNotImplementedExceptionWithThePollTimerOff()
        {
            new Harness(true);
            using (ActivationForm form = Program.CreateForm(new[] { "any-command", "SW-A" }))
            {
                form.Show();
                // The poll timer is expected to run once the form is shown, and to be stopped
                // after the click ends in the exception.
                System.Windows.Forms.Timer pollTimer = Field<System.Windows.Forms.Timer>(form, "pollTimer");
                Assert.True(pollTimer.Enabled);

                // Single() requires exactly one Button among the form's direct controls. The
                // exception's message is the first command-line argument.
                NotImplementedException exception = Assert.Throws<NotImplementedException>(() => form.Controls.OfType<Button>().Single().PerformClick());

                Assert.Equal("any-command", exception.Message);
                Assert.False(pollTimer.Enabled);
            }
        }

        [Fact]
        public void OnlineActivationTakesTheTypedTokenToTheServer()
        {
            new Harness(true);
            using (ActivationForm form = Program.CreateForm(new string[0]))
            {
                // Passing false selects the online path. It opens one dialog, which gets the token
                // TOKEN-F and OK; WithDialogs fails if any other dialog opens.
                Harness.WithDialogs(() => Field<ActivationAction>(form, "activationAction").StartActivationProcess(new[] { "SW-A" }, false), ("TOKEN-F", "OK"));

                AssertRefusalShown(form);
                // The log is shared by all tests, so each test uses a token of its own to find its
                // own call.
                Assert.Contains("<license>TOKEN-F</license>", Harness.ServerLog.ToString());
            }
        }

        [Fact]
        public void SilentActivationReachesTheServerWithNoDialog()
        {
            new Harness(true);
            using (ActivationForm form = Program.CreateForm(new string[0]))
            {
                // With no answers given, WithDialogs fails if the silent path opens any dialog at
                // all.
                Harness.WithDialogs(() => Field<ActivationAction>(form, "activationAction").StartSilentActivationProcess(new[] { "SW-A" }, "CODE-F"));

                AssertRefusalShown(form);
                Assert.Contains("<license>CODE-F</license>", Harness.ServerLog.ToString());
            }
        }

        [Fact]
        public void UninstallationWithNoArgumentsRunsOverEveryInstallation()
        {
            Harness harness = new Harness(true);
            Installation product = harness.Install(1, "SW-A");
            Installation other = harness.Install(2, "SW-B");
            using (ActivationForm form = Program.CreateForm(new string[0]))
            {
                // Gives no product IDs, unlike the other start methods.
                Field<ActivationAction>(form, "activationAction").StartUninstallationProcess();

                AssertRefusalShown(form);
                string cancelAll = Harness.ServerLog.ToString().Split('\n').Last(call => call.StartsWith("<CancelAll "));
                Assert.DoesNotContain("SW-A", cancelAll);
                Assert.True(File.Exists(product.Path) && File.Exists(other.Path));
            }
        }

        [Fact]
        public void OfflineActivationWritesTheRequestThroughTheDialogsAndAsksForTheLicence()
        {
            new Harness(true);
            // A random temp path for the request file, typed into the second dialog.
            string requestPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (ActivationForm form = Program.CreateForm(new string[0]))
            using (Form exitGuard = new Form())
            {
                // Closing the licence prompt exits the application; an open form refuses that exit,
                // so that the message loops of the tests go on.
                bool exitAsked = false;
                // Records an exit request and cancels only that kind of close. Any other close,
                // such as the one at the end of the using block, goes through.
                exitGuard.FormClosing += (sender, e) => e.Cancel = exitAsked = e.CloseReason == CloseReason.ApplicationExitCall;
                exitGuard.Show();

                // There are three dialogs in order: the token, the request file's path, and the
                // licence prompt, which is closed with no text.
                var messages = Harness.WithDialogs(
                    () => Field<ActivationAction>(form, "activationAction").StartActivationProcess(new[] { "SW-A" }, true),
                    ("TOKEN-O", "OK"),
                    (requestPath, "OK"),
                    (null, "close"));

                Assert.Equal(new[] { Resources.AskTokenMessageText, Resources.SaveRequestMessageText, Resources.AskLicenseMessageText }, messages);
                Assert.True(File.Exists(requestPath));
                Assert.StartsWith("Activation succeeded: error 5/509", Field<Label>(form, "messageLabel").Text);
                Assert.True(exitAsked);
            }
        }

        private static void AssertRefusalShown(ActivationForm form)
        {
            Assert.Contains("failed: error " + LicenceServerStandIn.ErrorCode + "/" + LicenceServerStandIn.ErrorSubCode, Field<Label>(form, "messageLabel").Text);
        }

        private static T Field<T>(ActivationForm form, string name)
        {
            // An unknown name makes GetField return null, and GetValue then throws. A field of
            // another type fails the cast.
            return (T)typeof(ActivationForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
