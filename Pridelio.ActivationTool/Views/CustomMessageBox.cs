namespace Pridelio.ActivationTool.Views
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Modal box with a message and an OK button; the other dialogs add their input and buttons to it
    /// </summary>
    public class CustomMessageBox : Form
    {
        /// <summary>
        /// Message, input and buttons, top down
        /// </summary>
        private readonly FlowLayoutPanel content = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };

        /// <summary>
        /// Buttons
        /// </summary>
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };

        /// <summary>
        /// Creates the box
        /// </summary>
        /// <param name="message">Message</param>
        public CustomMessageBox(string message)
        {
            this.Text = Application.ProductName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.content.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(400, 0) });
            this.content.Controls.Add(this.buttons);
            this.Controls.Add(this.content);
            this.AcceptButton = this.AddButton("OK", DialogResult.OK);
        }

        /// <summary>
        /// Adds an input below the message
        /// </summary>
        /// <param name="input">Input</param>
        internal void AddInput(Control input)
        {
            this.content.Controls.Add(input);
            this.content.Controls.SetChildIndex(input, 1);
        }

        /// <summary>
        /// Adds a button that closes the box with the result
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="result">Result</param>
        /// <returns>Button</returns>
        internal Button AddButton(string text, DialogResult result)
        {
            Button button = new Button { Text = text, DialogResult = result };
            this.buttons.Controls.Add(button);
            return button;
        }
    }
}
