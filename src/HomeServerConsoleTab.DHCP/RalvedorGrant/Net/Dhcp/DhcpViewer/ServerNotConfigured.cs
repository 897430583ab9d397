using System.Windows.Forms;

namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    /// <summary>
    /// Says that the DHCP server is not configured yet.
    /// </summary>
    public class ServerNotConfigured : UserControl
    {
        public ServerNotConfigured()
        {
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label.Text = "The DHCP server is not configured. Set its scope on the DHCP4WHS settings tab.";
            this.Controls.Add(label);
        }
    }
}
