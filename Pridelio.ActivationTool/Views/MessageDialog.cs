namespace Pridelio.ActivationTool.Views
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Modal message with OK and, when asked, Cancel
    /// </summary>
    internal static class MessageDialog
    {
        /// <summary>
        /// Shows the message; the callback of the button pressed, or of closing, runs before this returns
        /// </summary>
        /// <param name="owner">Owner</param>
        /// <param name="message">Message</param>
        /// <param name="showCancel">Whether there is a Cancel button</param>
        /// <param name="onOk">Runs on OK</param>
        /// <param name="onClose">Runs when the dialog is closed otherwise, or null</param>
        /// <param name="onCancel">Runs on Cancel, or null</param>
        internal static void ShowMessage(Form owner, string message, bool showCancel, Action<object> onOk, Action<object> onClose, Action<object> onCancel)
        {
            using (CustomMessageBox dialog = new CustomMessageBox(message))
            {
                if (showCancel)
                {
                    dialog.AddButton("Cancel", DialogResult.Abort);
                }

                DialogResult result = dialog.ShowDialog(owner);
                Action<object> callback = result == DialogResult.OK ? onOk : result == DialogResult.Abort ? onCancel : onClose;
                if (callback != null)
                {
                    callback(null);
                }
            }
        }
    }
}
