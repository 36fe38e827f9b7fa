using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using LicenceServer;
using Pridelio.ActivationTool.Core;
using Pridelio.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// What the tests share: the licence server stand-in at the settings' URL, the library's helpers
    /// joined as the activation action joins them over a fresh storage folder, and a driver for the
    /// real dialogs.
    /// </summary>
    internal sealed class Harness : IApplicationSharedAction
    {
        internal static readonly StringWriter ServerLog = new StringWriter();

        private static readonly Lazy<LicenceServerStandIn> Server = new Lazy<LicenceServerStandIn>(
            () => new LicenceServerStandIn(ConfigurationManager.AppSettings["DataExchangeServiceUrl"], ServerLog));

        static Harness()
        {
            // Mono's System.Web, which the SOAP client loads at its first call, takes over
            // ConfigurationManager and hides the appSettings of a program that is no web application
            // (mono/mono#20205). A program makes one form and reads its settings before that; the tests
            // make many, so the first call is made here and the settings' system is put back.
            BindingFlags internalStatic = BindingFlags.NonPublic | BindingFlags.Static;
            object configurationSystem = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", internalStatic).GetValue(null);
            new ServiceHelper(new ConfigurationHelper(ConfigurationManager.AppSettings)).CheckConnection();
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", internalStatic).Invoke(null, new[] { configurationSystem });
        }

        internal readonly List<ValidationResult> Results = new List<ValidationResult>();

        internal readonly NameValueCollection Settings = new NameValueCollection(ConfigurationManager.AppSettings);

        /// <summary>
        /// Over a fresh storage folder, or over the settings' own one, emptied
        /// </summary>
        internal Harness(bool settingsStorage = false)
        {
            Server.Value.ToString();
            if (settingsStorage && Directory.Exists(this.Settings["StorageDirectory"]))
            {
                Directory.Delete(this.Settings["StorageDirectory"], true);
            }
            else if (!settingsStorage)
            {
                this.Settings["StorageDirectory"] = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }

            this.Configuration = new ConfigurationHelper(this.Settings);
            this.Installations = new InstallationHelper(this.Configuration);
            this.Licenses = new LicenseHelper(this.Configuration, this.Installations, new ClientMachineIdHelper(), new XmlRsaManager(this.Configuration.VendorPublicKey));
            this.Processes = new ProcessesHelper(new ServiceHelper(this.Configuration), new ClientMachineIdHelper(), this.Installations, this.Licenses, this.Configuration);
        }

        internal ConfigurationHelper Configuration { get; }

        internal InstallationHelper Installations { get; }

        internal LicenseHelper Licenses { get; }

        internal ProcessesHelper Processes { get; }

        public void HandleValidationResult(ValidationResult validationResult)
        {
            this.Results.Add(validationResult);
        }

        /// <summary>
        /// Installs an unsigned licence of the products, as a stored licence looks on disk
        /// </summary>
        internal Installation Install(int installationId, params string[] swIds)
        {
            this.Installations.CreateDirectoryAndCheckAccessRights();
            this.Licenses.CreateDirectoryAndCheckAccessRights();
            XmlDocument license = new XmlDocument();
            license.LoadXml("<License><InstallationId>" + installationId + "</InstallationId><SWIDs>"
                + string.Concat(swIds.Select(swId => "<SWID>" + swId + "</SWID>")) + "</SWIDs></License>");
            this.Processes.SaveOrUpdateLicenseAndRegisterInstallation(license, installationId);
            return this.Installations.GetOneById(this.Installations.GetAll(), installationId);
        }

        /// <summary>
        /// Runs the action while the real dialogs that it opens are answered in turn, each by
        /// filling the dialog's text box, if any, and pressing the button or closing the dialog;
        /// a dialog beyond the answers is closed and fails the test. Gives the dialogs' messages.
        /// </summary>
        internal static List<string> WithDialogs(Action action, params (string Text, string Button)[] answers)
        {
            Queue<(string Text, string Button)> queue = new Queue<(string Text, string Button)>(answers);
            List<string> messages = new List<string>();
            Form answered = null;
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible);
                if (dialog == null || dialog == answered)
                {
                    return;
                }

                answered = dialog;
                messages.Add(Descendants(dialog).OfType<Label>().First().Text);
                (string Text, string Button) answer = queue.Count > 0 ? queue.Dequeue() : (null, "close");
                foreach (TextBox textBox in Descendants(dialog).OfType<TextBox>())
                {
                    textBox.Text = answer.Text;
                }

                if (answer.Button == "close")
                {
                    dialog.Close();
                }
                else
                {
                    Descendants(dialog).OfType<Button>().First(button => button.Text == answer.Button).PerformClick();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }

            Assert.Empty(queue);
            Assert.Equal(answers.Length, messages.Count);
            return messages;
        }

        internal static List<string> CaptureTrace(Action action)
        {
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                action();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            return trace.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }
    }
}
