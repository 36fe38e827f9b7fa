/*
 * Handles the form's action button by choosing a license operation from the `command` string and
 * starting it through `activationAction`. The command is hashed with FNV-1a to pick a case, and
 * then compared as a full string to confirm the match. Most commands take their file list from
 * `licenseFiles` when it is set, or from `GetLicenseFiles()` when it is not. The two
 * silent-activation commands also pull an activation code out of `licenseFiles`. Unknown commands
 * are traced and raised as `NotImplementedException`.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

public sealed partial class ActivationForm : System.Windows.Forms.Form
{
   /// <summary>
   /// Each recognised command returns from inside its case. Only an unmatched command reaches the
   /// trace and throw at the end.
   /// </summary>
   private void OnActionButtonClick(object sender, System.EventArgs e)
   {
      // Polling is stopped before any work starts. Nothing in this method turns it back on, so it
      // stays off after every path, including the no-op commands and the throw.
      pollTimer.Enabled = false;
      // A matching hash only narrows the choice. The string comparison in each case decides the
      // match, and a collision with the wrong text breaks out to the throw below.
      switch (Fnv1aHasher.ComputeFnv1aHash(command))
      {
         case 378005297:
            if (command == StringLookup.cy(-485410634))
            {
               // The traced count falls back to a fixed string when `licenseFiles` is null, so
               // this logging never dereferences null.
               Trace.WriteLine(StringLookup.cy(-485409581) + (licenseFiles != null ? licenseFiles.Length.ToString() : StringLookup.cy(-485409619)));
               if (licenseFiles != null)
               {
                  activationAction.StartReactivationProcess(licenseFiles, GetSettingValue());
               }
               else
               {
                  activationAction.StartReactivationProcess(GetLicenseFiles(), GetSettingValue());
               }
               return;
            }
            break;
         case 1044804153:
            if (command == StringLookup.cy(-485410473))
            {
               Trace.WriteLine(StringLookup.cy(-485409409) + (licenseFiles != null ? licenseFiles.Length.ToString() : StringLookup.cy(-485409619)));
               if (licenseFiles != null)
               {
                  Trace.WriteLine(StringLookup.cy(-485409608) + licenseFiles[0]);
                  // With files, the uninstall gets the list plus the setting value. Without them
                  // it calls the parameterless overload, not `GetLicenseFiles()` as the other
                  // commands do.
                  activationAction.StartUninstallationProcess(licenseFiles, GetSettingValue());
               }
               else
               {
                  Trace.WriteLine(StringLookup.cy(-485409655));
                  activationAction.StartUninstallationProcess();
               }
               return;
            }
            break;
         case 2360878000:
            if (command == StringLookup.cy(-485410649))
            {
               Trace.WriteLine(StringLookup.cy(-485409567) + (licenseFiles != null ? licenseFiles.Length.ToString() : StringLookup.cy(-485409619)));
               if (licenseFiles != null)
               {
                  activationAction.StartActivationProcess(licenseFiles, GetSettingValue());
               }
               else
               {
                  activationAction.StartActivationProcess(GetLicenseFiles(), GetSettingValue());
               }
               return;
            }
            break;
         case 1392163803:
            if (command == StringLookup.cy(-485410681))
            {
               Trace.WriteLine(StringLookup.cy(-485409789) + (licenseFiles != null ? licenseFiles.Length.ToString() : StringLookup.cy(-485409619)));
               if (licenseFiles != null)
               {
                  activationAction.StartCancellationProcess(licenseFiles, GetSettingValue());
               }
               else
               {
                  activationAction.StartCancellationProcess(GetLicenseFiles(), GetSettingValue());
               }
               return;
            }
            break;
         case 3007146422:
            // These two commands are accepted and return at once, with no action beyond the
            // disabled timer.
            if (command == StringLookup.cy(-485410672))
            {
               return;
            }
            break;
         case 2095186942:
            if (command == StringLookup.cy(-485410544))
            {
               return;
            }
            break;
         case 1918640316:
            if (command == StringLookup.cy(-485410588))
            {
               // In both silent branches a null `licenseFiles` does nothing but log and return.
               Trace.WriteLine(StringLookup.cy(-485409677) + (licenseFiles != null ? licenseFiles.Length.ToString() : StringLookup.cy(-485409619)));
               if (licenseFiles != null)
               {
                  Trace.WriteLine(StringLookup.cy(-485409608) + licenseFiles[0]);
                  try
                  {
                     string activationCode = null;
                     string[] param = null;
                     
                     //The file path is passed in the parameter
                     if (File.Exists(licenseFiles[0]))
                     {
                        // The activation code is the first line of the file named by element 0. An
                        // empty file makes `[0]` throw, and the catch below reports it.
                        activationCode = File.ReadAllLines(licenseFiles[0])[0];

                        // The remaining elements become the parameters. For example,
                        // {"code.txt","a","b"} copies length 3−1=2 items starting at index 1,
                        // giving {"a","b"}.
                        if (licenseFiles.Length > 1)
                        {
                           param = new String[licenseFiles.Length - 1];
                           Array.Copy(licenseFiles, 1, param, 0, param.Length);
                        }
                        else
                        {
                           param = GetLicenseFiles();
                        }

                        activationAction.StartSilentActivationProcess(param, activationCode);
                     }
                     else
                     {
                        // A missing file is reported on the label only, without calling the
                        // activation.
                        messageLabel.Text = StringLookup.cy(-485408857) + licenseFiles[0];
                     }

                  }
                  catch (Exception ex)
                  {
                     Trace.WriteLine(StringLookup.cy(-485408834) + ex.Message);
                     // Failures are shown to the user with the exception message instead of
                     // leaving the handler.
                     messageLabel.Text = StringLookup.cy(-485408868) + ex.Message;
                  }
               }
               return;
            }
            break;
         case 1346974676:
            if (command == StringLookup.cy(-485410570))
            {
               Trace.WriteLine(StringLookup.cy(-485409677) + (licenseFiles != null ? licenseFiles.Length.ToString() : StringLookup.cy(-485409619)));
               if (licenseFiles != null)
               {
                  Trace.WriteLine(StringLookup.cy(-485409608) + licenseFiles[0]);
                  try
                  {
                     // Here element 0 is the activation code itself, not a path to a file holding
                     // it.
                     string activationCode = licenseFiles[0];
                     string[] param = null;

                     if (licenseFiles.Length > 1)
                     {
                        param = new String[licenseFiles.Length - 1];
                        Array.Copy(licenseFiles, 1, param, 0, param.Length);
                     }
                     else
                     {
                        param = GetLicenseFiles();
                     }

                     activationAction.StartSilentActivationProcess(param, activationCode);
                  }
                  catch(Exception ex)
                  {
                     Trace.WriteLine(StringLookup.cy(-485408834) + ex.Message);
                     messageLabel.Text = StringLookup.cy(-485408868) + ex.Message;
                  }
               }
               return;
            }
            break;
      }
      // Reached only when no case both matched the hash and passed the string check.
      Trace.WriteLine(StringLookup.cy(-485408829));
      throw new NotImplementedException(command);
   }
}
