using System.Drawing;
using System.Windows.Forms;

namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    /// <summary>
    /// A modal message box with an optional bold header above its text.
    /// </summary>
    public class WhsMessageBox : Form
    {
        protected WhsMessageBox(string text, string caption, string header, WhsMessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            this.Text = caption;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(420, 170);
            this.Font = new Font("Tahoma", 8F);

            Label textLabel = new Label();
            textLabel.Dock = DockStyle.Fill;
            textLabel.Padding = new Padding(12);
            textLabel.Text = text;
            this.Controls.Add(textLabel);

            if (!string.IsNullOrEmpty(header))
            {
                Label headerLabel = new Label();
                headerLabel.Dock = DockStyle.Top;
                headerLabel.Padding = new Padding(12, 12, 12, 0);
                headerLabel.Height = 32;
                headerLabel.Font = new Font(this.Font, FontStyle.Bold);
                headerLabel.Text = header;
                this.Controls.Add(headerLabel);
            }

            // Buttons flow from the right: Cancel last, so Finish stands to its left.
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Height = 36;
            this.Controls.Add(buttonPanel);

            if (buttons == WhsMessageBoxButtons.FinishCancel)
            {
                Button cancelButton = AddButton(buttonPanel, "Cancel", DialogResult.Cancel);
                Button finishButton = AddButton(buttonPanel, "Finish", DialogResult.OK);
                this.CancelButton = cancelButton;
                this.AcceptButton = defaultButton == MessageBoxDefaultButton.Button2 ? cancelButton : finishButton;
            }
            else
            {
                Button okButton = AddButton(buttonPanel, "OK", DialogResult.OK);
                this.CancelButton = okButton;
                this.AcceptButton = okButton;
            }
        }

        private static Button AddButton(FlowLayoutPanel panel, string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            panel.Controls.Add(button);
            return button;
        }

        public static DialogResult Show(string text, string caption, WhsMessageBoxButtons buttons)
        {
            return Show(null, text, caption, null, buttons, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, string header, WhsMessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            using (WhsMessageBox box = new WhsMessageBox(text, caption, header, buttons, defaultButton))
            {
                return box.ShowDialog(owner);
            }
        }
    }
}
