// Shared layout of the small dialogs of the Belveza stand-ins: size and placement, and the button
// row at the bottom with an accept button and Cancel.
using System.Windows.Forms;

namespace Belveza.Forms
{
    internal static class DialogLayout
    {
        /// <summary>Sizes and centres the dialog and adds the button row; gives the accept button.</summary>
        public static Button Setup(Form form, int width, int height, string acceptText, DialogResult acceptResult)
        {
            form.Width = width;
            form.Height = height;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            form.MinimizeBox = false;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            var cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            var accept = new Button { Text = acceptText, DialogResult = acceptResult };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(accept);
            form.AcceptButton = accept;
            form.CancelButton = cancel;
            form.Controls.Add(buttons);
            return accept;
        }
    }
}
