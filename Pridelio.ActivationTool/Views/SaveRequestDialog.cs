namespace Pridelio.ActivationTool.Views
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Modal dialog that asks where to save a request file
    /// </summary>
    internal static class SaveRequestDialog
    {
        /// <summary>
        /// Asks for the file's path; the callback of the button pressed runs before this returns
        /// </summary>
        /// <param name="owner">Owner</param>
        /// <param name="message">Message</param>
        /// <param name="onSave">Gets the path on OK</param>
        /// <param name="onCancel">Gets the path on Cancel or close</param>
        internal static void Show(Form owner, string message, Action<string> onSave, Action<string> onCancel)
        {
            TextInputDialog.RequestText(owner, message, false, onSave, onCancel);
        }
    }
}
