using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.HomeServer.Controls;
using Microsoft.HomeServer.Extensibility;
using Microsoft.HomeServer.HomeServerConsoleTab.Properties;


namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    /// <summary>
    /// Primary form for the Dhcp Plug-in.
    /// </summary>
    public partial class DhcpConsoleViewer : UserControl
    {
        #region Private Fields
        /// <summary>
        /// Holds the last EventHandler that was called to refresh the display.
        /// </summary>
        private EventHandler lastButton;

        /// <summary>
        /// Holds the console services for the HomeServer.
        /// </summary>
        private IConsoleServices consoleServices;
        #endregion

        #region Public Constructor / Destructor
        /// <summary>
        /// Creates a new instance of the form.
        /// </summary>
        public DhcpConsoleViewer()
        {
            InitializeComponent();

            // The click handlers also set Checked explicitly, which keeps exactly one of the two
            // view buttons checked.
            leasesConsoleToolBarButton.CheckOnClick = true;
            reservationsConsoleToolBarButton.CheckOnClick = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the console services for the HomeServer.
        /// </summary>
        public IConsoleServices ConsoleServices
        {
            get { return this.consoleServices; }
            set { this.consoleServices = value; }
        }
        #endregion

        #region Private Methods / Functions
        /// <summary>
        /// This function checks to see if the current view is OK to show.
        /// </summary>
        /// <returns>True if the view is OK, and false otherwise.</returns>
        private bool IsOK()
        {
            // Shows a modal warning every time no scope exists; callers must then disable Add and
            // Remove themselves.
            if (!DhcpScope.ScopeExists())
            {
                NoScopeWarningDialog ncd = new NoScopeWarningDialog();
                ncd.ShowDialog(this);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Handle the LinkClicked event of the serverNotConfigured1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void serverNotConfigured1_LinkClicked(object sender, EventArgs e)
        {
            try
            {
                // The GUID names the settings tab to open; any failure is shown as the raw
                // exception text instead of propagating.
                consoleServices.OpenSettings(new Guid("bf6d0c22-803a-4bf8-9337-0d81191c09ee"));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
        }

        /// <summary>
        /// Changes the columns to reflect whether we are viewing leases or reservations.
        /// </summary>
        /// <param name="showExpires">True if showing leases (which have expiry dates), and false otherwise.</param>
        private void ResizeColumns(bool showExpires)
        {
            if (showExpires)
            {
                // Expires is appended, so it is always the last column and lines up with items[4];
                // the Contains checks keep it from being added twice or removed when absent.
                if (!this.fancyListView1.Columns.Contains(this.expiresColumnHeader))
                {
                    this.fancyListView1.Columns.Add(this.expiresColumnHeader);
                }
            }
            else
            {
                if (this.fancyListView1.Columns.Contains(this.expiresColumnHeader))
                {
                    this.fancyListView1.Columns.Remove(this.expiresColumnHeader);
                }
            }

            // Widths are reset on every switch and replace the designer widths; Expires keeps
            // whatever width it had.
            this.nameColumnHeader.Width = 120;
            this.descriptionColumnHeader.Width = 150;
            this.ipAddressColumnHeader.Width = 120;
            this.physicalAddressColumnHeader.Width = 120;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// This function is called when the mouse moves over a ConsoleToolBarButton
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void ConsoleToolBarButton_MouseEnter(object sender, EventArgs e)
        {
            // Wired only to ConsoleToolBarButton items; any other sender would give null here.
            ConsoleToolBarButton c = sender as ConsoleToolBarButton;
            c.ForeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// This function is called when the mouse moves away from a ConsoleToolBarButton 
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void ConsoleToolBarButton_MouseLeave(object sender, EventArgs e)
        {
            ConsoleToolBarButton c = sender as ConsoleToolBarButton;
            c.ForeColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// This function is called when the leases button is clicked.  It needs to repopulate the listview with the leases.
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void leasesConsoleToolBarButton_Click(object sender, EventArgs e)
        {
            // Checked is set before the scope check so the toggle shows the chosen view even when
            // loading is refused.
            leasesConsoleToolBarButton.Checked = true;
            reservationsConsoleToolBarButton.Checked = false;

            if (!IsOK())
            {
                addConsoleToolBarButton.Enabled = false;
                removeConsoleToolBarButton.Enabled = false;
                return;
            }

            ResizeColumns(true);

            // Keyed by ClientIdentifier, so each client shows at most once.
            Dictionary<ClientIdentifier, DhcpLease> l = new Dictionary<ClientIdentifier, DhcpLease>();

            DhcpScope.LoadLeases(l);

            // Cleared only after loading, so if LoadLeases throws the list keeps its previous
            // rows.
            fancyListView1.Items.Clear();

            foreach (DhcpLease cur in l.Values)
            {
                // Index order must match the column order: name, description, IP, physical,
                // expires.
                String[] items = new String[5];

                items[0] = cur.Name;
                items[1] = cur.Description;
                items[2] = cur.ClientAddress.ToString();
                items[3] = cur.PhysicalAddress.ToString();
                items[4] = cur.Expires.ToString();

                ListViewItem item = new ListViewItem(items);

                // The Tag holds the lease itself; remove and make-reservation tell the view apart
                // by the Tag's type.
                item.Tag = cur;

                fancyListView1.Items.Add(item);
            }

            fancyListView1.ContextMenuStrip = this.leasesContextMenuStrip;

            addConsoleToolBarButton.Enabled = false;
            removeConsoleToolBarButton.Enabled = false;
            makeReservationToolStripMenuItem.Visible = true;

            // Recorded only after a successful load, so RefreshData repeats the last view that
            // actually loaded rather than one that was refused by IsOK.
            lastButton = new EventHandler(leasesConsoleToolBarButton_Click);
        }

        /// <summary>
        /// This function is called when the reservations button is clicked.  It needs to repopulate the listview with the reservations.
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void reservationsConsoleToolBarButton_Click(object sender, EventArgs e)
        {
            leasesConsoleToolBarButton.Checked = false;
            reservationsConsoleToolBarButton.Checked = true;

            if (!IsOK())
            {
                addConsoleToolBarButton.Enabled = false;
                removeConsoleToolBarButton.Enabled = false;
                return;
            }

            ResizeColumns(false);

            Dictionary<ClientIdentifier, DhcpReservation> r = new Dictionary<ClientIdentifier, DhcpReservation>();

            DhcpScope.LoadReservations(r);

            fancyListView1.Items.Clear();

            foreach (DhcpReservation cur in r.Values)
            {
                String[] items = new String[4];

                items[0] = cur.Name;
                items[1] = cur.Description;
                items[2] = cur.ClientAddress.ToString();
                items[3] = cur.PhysicalAddress.ToString();

                ListViewItem item = new ListViewItem(items);

                item.Tag = cur;

                fancyListView1.Items.Add(item);
            }

            // Reservations start with no context menu; one is attached once an item is selected.
            fancyListView1.ContextMenuStrip = null;
            addConsoleToolBarButton.Enabled = true;
            removeConsoleToolBarButton.Enabled = false;
            makeReservationToolStripMenuItem.Visible = false;

            lastButton = new EventHandler(reservationsConsoleToolBarButton_Click);
        }

        /// <summary>
        /// This function is called when the selection in the fancyListView1 changes.
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void fancyListView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // The event fires for both selecting and deselecting, so the selection count decides
            // rather than the event arguments.
            if (fancyListView1.SelectedIndices.Count > 0)
            {
                removeConsoleToolBarButton.Enabled = true;
                // The same strip is used in both views; in the reservations view only Delete shows
                // because Make Reservation is hidden there.
                fancyListView1.ContextMenuStrip = this.leasesContextMenuStrip;
            }
            else
            {
                removeConsoleToolBarButton.Enabled = false;
                fancyListView1.ContextMenuStrip = null;
            }
        }

        /// <summary>
        /// This function is called when the user clicks the remove button.  
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void removeConsoleToolBarButton_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item is selected and only the first is used.
            if (fancyListView1.SelectedItems.Count == 0)
                return;

            ListViewItem item = fancyListView1.SelectedItems[0];

            if (item.Tag is DhcpLease)
            {
                DialogResult dr = WhsMessageBox.Show("Are you sure you want to delete this lease?" + Environment.NewLine + Environment.NewLine +
                    "Leases should only be deleted when the computer using it no longer exists or will no longer be needing this lease " +
                    "(ex: has a reservation or ip address is needed by another computer).",
                    "Confirm Lease Delete", WhsMessageBoxButtons.FinishCancel);

                // Only OK proceeds; Cancel or closing the box leaves the lease in place.
                if (dr != DialogResult.OK)
                    return;

                DhcpLease l = item.Tag as DhcpLease;
                DhcpScope scope = new DhcpScope();

                scope.DeleteLease(l);

                // Reload is raised before the view is rebuilt so listeners see the deletion.
                DhcpScope.RaiseLeasesReload();

                // Called directly with null arguments, so the handler must not depend on sender or
                // e.
                leasesConsoleToolBarButton_Click(null, null);
            }
            else if (item.Tag is DhcpReservation)
            {
                DialogResult dr = WhsMessageBox.Show("Are you sure you want to delete this reservation?" + Environment.NewLine + Environment.NewLine +
                    "Reservations should only be deleted when the computer using it no longer exists or will no longer be needing this reservation.",
                    "Confirm Reservation Delete", WhsMessageBoxButtons.FinishCancel);

                if (dr != DialogResult.OK)
                    return;

                // Reservations are deleted by loading the whole set, removing one entry and saving
                // the whole set back, so entries added elsewhere between the load and the save are
                // overwritten.
                Dictionary<ClientIdentifier, DhcpReservation> r = new Dictionary<ClientIdentifier, DhcpReservation>();
                DhcpReservation rs = item.Tag as DhcpReservation;

                DhcpScope.LoadReservations(r);

                // The key is rebuilt from hardware type Ethernet10Mb and the physical address, so only
                // entries keyed that way match; when none matches, Remove leaves the set unchanged
                // and it is still saved.
                r.Remove(new ClientIdentifier(RalvedorGrant.Net.Dhcp.DhcpTypes.HardwareType.Ethernet10Mb, rs.PhysicalAddress));

                DhcpScope.SaveReservations(r);
                DhcpScope.RaiseReservationReload();

                reservationsConsoleToolBarButton_Click(null, null);
            }
        }

        /// <summary>
        /// This function is called when the add button is clicked.  It needs to bring up an approriate dialog for the viewing
        /// mode.
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void addConsoleToolBarButton_Click(object sender, EventArgs e)
        {
            // Add is enabled only in the reservations view, so this always adds a reservation and
            // then reloads that view.
            AddReservationWizard arw = new AddReservationWizard();

            if (arw.ShowDialog(this) == DialogResult.OK)
            {
                reservationsConsoleToolBarButton.PerformClick();
            }
        }

        /// <summary>
        /// This function is called when the delete option is selected from the leases context menu strip.
        /// </summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">The EventArgs associated with this event.</param>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.removeConsoleToolBarButton_Click(sender, e);
        }

        /// <summary>
        /// Handles the Load event of the DhcpConsoleViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DhcpConsoleViewer_Load(object sender, EventArgs e)
        {
            // Skipped in the designer so loading does not touch the address service at design
            // time.
            if (!this.DesignMode)
            {
                leasesConsoleToolBarButton.PerformClick();
            }

            deleteToolStripMenuItem.Image = Resources.user_account_remove_rc.ToBitmap();
            makeReservationToolStripMenuItem.Image = Resources.user_account_add_rc.ToBitmap();
        }

        /// <summary>
        /// This function can be called if the Dhcp Service settings are changed.  It will refresh the window, and is used
        /// when from the settings panel one needs to view the leases/reservations.
        /// </summary>
        public void RefreshData()
        {
            // Before any view has loaded, refresh falls back to the leases view and records it.
            if (lastButton != null)
            {
                lastButton(null, null);
            }
            else
            {
                lastButton = new EventHandler(leasesConsoleToolBarButton_Click);
                lastButton(null, null);
            }

            Refresh();
        }

        /// <summary>
        /// Handle the Click event of the consoleToolBarButton1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void consoleToolBarButton1_Click(object sender, EventArgs e)
        {
            // Opens the view menu just below the toolbar's bottom edge.
            this.rightClickMenu1.Show(this.consoleToolBar1, 0, this.consoleToolBar1.Height);
        }

        /// <summary>
        /// Handle the Click event of the leasesToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void leasesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.leasesConsoleToolBarButton_Click(sender, e);
        }

        /// <summary>
        /// Handle the Click event of the reservationsToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void reservationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.reservationsConsoleToolBarButton_Click(sender, e);
        }

        /// <summary>
        /// Handle the Click event of the makeReservationToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void makeReservationToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (fancyListView1.SelectedItems.Count == 0)
                return;

            ListViewItem item = fancyListView1.SelectedItems[0];

            // Null when the Tag is not a lease; the menu item is visible only in the leases view.
            DhcpLease l = item.Tag as DhcpLease;

            AddReservationWizard arw = new AddReservationWizard();

            // The wizard is shown only when MakeFromLease succeeds, because && skips ShowDialog
            // when it returns false.
            if (arw.MakeFromLease(l) && arw.ShowDialog(this) == DialogResult.OK)
            {
                reservationsConsoleToolBarButton.PerformClick();
            }
        }
        #endregion
    }
}
