// Stand-in for the Windows Home Server console's controls library (Microsoft.HomeServer.Controls),
// which can't be had here: thin subclasses of the WinForms controls they stand for, with the
// members the DHCP plug-in sets.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.HomeServer.Controls
{
    public class ConsoleToolBar : ToolStrip
    {
    }

    public class ConsoleToolBarButton : ToolStripButton
    {
    }

    public class RightClickMenu : ContextMenuStrip
    {
    }

    /// <summary>
    /// An owner-drawn list view; items and headers are drawn the default way.
    /// </summary>
    public class FancyListView : ListView
    {
        public ImageList BitmapList { get; set; }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawSubItem(e);
        }
    }

    /// <summary>
    /// A balloon tooltip that points at a control. Active only governs popping up on hover:
    /// a balloon shown by Show goes through its own tip, which is always active, and is placed
    /// at the control's middle rather than under the mouse, where leaving the control hides it.
    /// </summary>
    public class MessageBubble : ToolTip
    {
        private readonly ToolTip balloon = new ToolTip();

        public void Show(Control control, ToolTipIcon icon, string title, string text, int duration, int initialDelay)
        {
            balloon.ToolTipIcon = icon;
            ToolTipTitle = balloon.ToolTipTitle = title;
            balloon.Show(text, control, control.Width / 2, control.Height / 2, duration);
        }

        public new void Hide(IWin32Window window)
        {
            balloon.Hide(window);
        }
    }

    /// <summary>
    /// A box with a header label along its top.
    /// </summary>
    public class LineBox : Panel
    {
        private readonly Label header = new Label();

        public LineBox()
        {
            header.Dock = DockStyle.Top;
            header.Font = new Font(Font, FontStyle.Bold);
            header.Visible = false;
            Controls.Add(header);
        }

        public Label Header
        {
            get { return header; }
        }
    }

    public class WizardPageTextBox : TextBox
    {
    }

    public class WizardPageListBox : ListBox
    {
    }

    public class WizardTitleBar : Label
    {
    }

    public class WizardTitleLabel : Label
    {
    }

    public class WizardDescriptionLabel : Label
    {
    }

    public class PropertyPageTitleLabel : Label
    {
    }

    public class QButton : Button
    {
        public Color DisabledForeColor { get; set; }
        public bool IsHovered { get; set; }
        public bool IsPressed { get; set; }
        public int Margins { get; set; }
    }

    public class QRadioButton : RadioButton
    {
    }
}
