using System.Windows.Forms;

namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    /// <summary>
    /// Shown by the DHCP tab while no scope is saved.
    /// </summary>
    public class NoScopeWarningDialog : WhsMessageBox
    {
        public NoScopeWarningDialog()
            : base("Leases and reservations can be managed once the server's address range and options are set on the DHCP4WHS settings tab.",
                "No DHCP Scope", "The DHCP server has no scope yet", WhsMessageBoxButtons.OK, MessageBoxDefaultButton.Button1)
        {
        }
    }
}
