namespace Pridelio.ActivationTool.Views
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Modal dialog that asks for a line of text
    /// </summary>
    internal static class TextInputDialog
    {
        /// <summary>
        /// Asks for the text; the callback of the button pressed runs before this returns
        /// </summary>
        /// <param name="owner">Owner</param>
        /// <param name="tipText">What to enter</param>
        /// <param name="hideText">Whether the text is masked</param>
        /// <param name="onAccept">Gets the text on OK</param>
        /// <param name="onCancel">Gets the text on Cancel or close, or null</param>
        internal static void RequestText(Form owner, string tipText, bool hideText, Action<string> onAccept, Action<string> onCancel)
        {
            using (CustomMessageBox dialog = new CustomMessageBox(tipText))
            {
                TextBox textBox = new TextBox { Width = 400, UseSystemPasswordChar = hideText };
                dialog.AddInput(textBox);
                dialog.CancelButton = dialog.AddButton("Cancel", DialogResult.Cancel);

                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    onAccept(textBox.Text);
                }
                else if (onCancel != null)
                {
                    onCancel(textBox.Text);
                }
            }
        }
    }
}
