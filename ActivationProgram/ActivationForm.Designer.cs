using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Pridelio.ActivationTool.Core;
using Pridelio.Shared;

public sealed partial class ActivationForm : IApplicationSharedAction
{
   private readonly string command;
   private readonly string[] licenseFiles;
   private readonly Timer pollTimer = new Timer { Interval = 1000 };
   private readonly Label messageLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
   private readonly Button actionButton = new Button { Dock = DockStyle.Bottom, Text = "Run" };
   private readonly ActivationAction activationAction;

   /// <summary>
   /// The command runs when the form has loaded, by the timer, or when the button is pressed.
   /// </summary>
   public ActivationForm(string command, string[] licenseFiles)
   {
      this.command = command;
      this.licenseFiles = licenseFiles;
      this.Text = Application.ProductName;
      this.ClientSize = new Size(480, 160);
      this.Controls.Add(this.messageLabel);
      this.Controls.Add(this.actionButton);
      this.actionButton.Click += this.OnActionButtonClick;
      this.pollTimer.Tick += this.OnActionButtonClick;
      this.Load += (sender, e) => this.pollTimer.Start();
      this.activationAction = new ActivationAction(this, this);
   }

   public void HandleValidationResult(ValidationResult validationResult)
   {
      string message = string.Format(
         CultureInfo.InvariantCulture,
         "{0} {1}: error {2}/{3}, installation {4}, {5} valid licence(s)",
         validationResult.ProcessType,
         validationResult.Result ? "succeeded" : "failed",
         validationResult.ErrorCode,
         validationResult.ErrorSubCode,
         validationResult.InstallationID,
         validationResult.Licenses == null ? 0 : validationResult.Licenses.Count);
      this.messageLabel.Text = message;
      Trace.WriteLine(message);
   }

   /// <summary>
   /// The products' SWIDs that the settings name, comma separated; null when they name none.
   /// </summary>
   private string[] GetLicenseFiles()
   {
      string swIds = ConfigurationManager.AppSettings["SWIDs"];
      return string.IsNullOrEmpty(swIds) ? null : swIds.Split(',');
   }

   private bool GetSettingValue()
   {
      return bool.Parse(ConfigurationManager.AppSettings["Offline"] ?? bool.FalseString);
   }
}
