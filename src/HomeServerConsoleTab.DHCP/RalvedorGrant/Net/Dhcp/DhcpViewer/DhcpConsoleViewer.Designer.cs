namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    partial class DhcpConsoleViewer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DhcpConsoleViewer));
            this.consoleToolBar1 = new Microsoft.HomeServer.Controls.ConsoleToolBar();
            this.consoleToolBarButton1 = new Microsoft.HomeServer.Controls.ConsoleToolBarButton();
            this.leasesConsoleToolBarButton = new Microsoft.HomeServer.Controls.ConsoleToolBarButton();
            this.reservationsConsoleToolBarButton = new Microsoft.HomeServer.Controls.ConsoleToolBarButton();
            this.addConsoleToolBarButton = new Microsoft.HomeServer.Controls.ConsoleToolBarButton();
            this.removeConsoleToolBarButton = new Microsoft.HomeServer.Controls.ConsoleToolBarButton();
            this.fancyListView1 = new Microsoft.HomeServer.Controls.FancyListView();
            this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.descriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.ipAddressColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.physicalAddressColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.expiresColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.leasesContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makeReservationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rightClickMenu1 = new Microsoft.HomeServer.Controls.RightClickMenu();
            this.leasesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reservationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serverNotConfigured1 = new ServerNotConfigured();
            this.consoleToolBar1.SuspendLayout();
            this.leasesContextMenuStrip.SuspendLayout();
            this.rightClickMenu1.SuspendLayout();
            this.SuspendLayout();
            // 
            // consoleToolBar1
            // 
            this.consoleToolBar1.AutoSize = false;
            this.consoleToolBar1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("consoleToolBar1.BackgroundImage")));
            this.consoleToolBar1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.consoleToolBar1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.consoleToolBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.consoleToolBarButton1,
            this.leasesConsoleToolBarButton,
            this.reservationsConsoleToolBarButton,
            this.addConsoleToolBarButton,
            this.removeConsoleToolBarButton});
            this.consoleToolBar1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.consoleToolBar1.Location = new System.Drawing.Point(0, 0);
            this.consoleToolBar1.Name = "consoleToolBar1";
            this.consoleToolBar1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.consoleToolBar1.Size = new System.Drawing.Size(728, 31);
            this.consoleToolBar1.TabIndex = 11;
            this.consoleToolBar1.Text = "consoleToolBar1";
            // 
            // consoleToolBarButton1
            // 
            this.consoleToolBarButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.consoleToolBarButton1.ForeColor = System.Drawing.Color.FromArgb(235, 251, 255);
            this.consoleToolBarButton1.Image = ((System.Drawing.Image)(resources.GetObject("consoleToolBarButton1.Image")));
            this.consoleToolBarButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.consoleToolBarButton1.Name = "consoleToolBarButton1";
            this.consoleToolBarButton1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.consoleToolBarButton1.Size = new System.Drawing.Size(56, 28);
            this.consoleToolBarButton1.Text = "View";
            this.consoleToolBarButton1.Visible = false;
            this.consoleToolBarButton1.MouseLeave += new System.EventHandler(this.ConsoleToolBarButton_MouseLeave);
            this.consoleToolBarButton1.MouseEnter += new System.EventHandler(this.ConsoleToolBarButton_MouseEnter);
            this.consoleToolBarButton1.Click += new System.EventHandler(this.consoleToolBarButton1_Click);
            // 
            // leasesConsoleToolBarButton
            // 
            this.leasesConsoleToolBarButton.ForeColor = System.Drawing.Color.FromArgb(235, 251, 255);
            this.leasesConsoleToolBarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.leasesConsoleToolBarButton.Name = "leasesConsoleToolBarButton";
            this.leasesConsoleToolBarButton.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.leasesConsoleToolBarButton.Size = new System.Drawing.Size(65, 28);
            this.leasesConsoleToolBarButton.Text = "&Leases";
            this.leasesConsoleToolBarButton.MouseLeave += new System.EventHandler(this.ConsoleToolBarButton_MouseLeave);
            this.leasesConsoleToolBarButton.MouseEnter += new System.EventHandler(this.ConsoleToolBarButton_MouseEnter);
            this.leasesConsoleToolBarButton.Click += new System.EventHandler(this.leasesConsoleToolBarButton_Click);
            // 
            // reservationsConsoleToolBarButton
            // 
            this.reservationsConsoleToolBarButton.ForeColor = System.Drawing.Color.FromArgb(235, 251, 255);
            this.reservationsConsoleToolBarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.reservationsConsoleToolBarButton.Name = "reservationsConsoleToolBarButton";
            this.reservationsConsoleToolBarButton.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.reservationsConsoleToolBarButton.Size = new System.Drawing.Size(97, 28);
            this.reservationsConsoleToolBarButton.Text = "R&eservations";
            this.reservationsConsoleToolBarButton.MouseLeave += new System.EventHandler(this.ConsoleToolBarButton_MouseLeave);
            this.reservationsConsoleToolBarButton.MouseEnter += new System.EventHandler(this.ConsoleToolBarButton_MouseEnter);
            this.reservationsConsoleToolBarButton.Click += new System.EventHandler(this.reservationsConsoleToolBarButton_Click);
            // 
            // addConsoleToolBarButton
            // 
            this.addConsoleToolBarButton.ForeColor = System.Drawing.Color.FromArgb(235, 251, 255);
            this.addConsoleToolBarButton.Image = ((System.Drawing.Image)(resources.GetObject("addConsoleToolBarButton.Image")));
            this.addConsoleToolBarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addConsoleToolBarButton.Name = "addConsoleToolBarButton";
            this.addConsoleToolBarButton.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.addConsoleToolBarButton.Size = new System.Drawing.Size(69, 28);
            this.addConsoleToolBarButton.Text = "&Add";
            this.addConsoleToolBarButton.MouseLeave += new System.EventHandler(this.ConsoleToolBarButton_MouseLeave);
            this.addConsoleToolBarButton.MouseEnter += new System.EventHandler(this.ConsoleToolBarButton_MouseEnter);
            this.addConsoleToolBarButton.Click += new System.EventHandler(this.addConsoleToolBarButton_Click);
            // 
            // removeConsoleToolBarButton
            // 
            this.removeConsoleToolBarButton.ForeColor = System.Drawing.Color.FromArgb(235, 251, 255);
            this.removeConsoleToolBarButton.Image = ((System.Drawing.Image)(resources.GetObject("removeConsoleToolBarButton.Image")));
            this.removeConsoleToolBarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.removeConsoleToolBarButton.Name = "removeConsoleToolBarButton";
            this.removeConsoleToolBarButton.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.removeConsoleToolBarButton.Size = new System.Drawing.Size(90, 28);
            this.removeConsoleToolBarButton.Text = "&Remove";
            this.removeConsoleToolBarButton.MouseLeave += new System.EventHandler(this.ConsoleToolBarButton_MouseLeave);
            this.removeConsoleToolBarButton.MouseEnter += new System.EventHandler(this.ConsoleToolBarButton_MouseEnter);
            this.removeConsoleToolBarButton.Click += new System.EventHandler(this.removeConsoleToolBarButton_Click);
            // 
            // fancyListView1
            // 
            this.fancyListView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fancyListView1.BitmapList = null;
            this.fancyListView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fancyListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumnHeader,
            this.descriptionColumnHeader,
            this.ipAddressColumnHeader,
            this.physicalAddressColumnHeader,
            this.expiresColumnHeader});
            this.fancyListView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fancyListView1.FullRowSelect = true;
            this.fancyListView1.Location = new System.Drawing.Point(0, 30);
            this.fancyListView1.MultiSelect = false;
            this.fancyListView1.Name = "fancyListView1";
            this.fancyListView1.OwnerDraw = true;
            this.fancyListView1.Size = new System.Drawing.Size(728, 377);
            this.fancyListView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.fancyListView1.TabIndex = 10;
            this.fancyListView1.UseCompatibleStateImageBehavior = false;
            this.fancyListView1.View = System.Windows.Forms.View.Details;
            this.fancyListView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.fancyListView1_ItemSelectionChanged);
            // 
            // nameColumnHeader
            // 
            this.nameColumnHeader.Text = "Name";
            this.nameColumnHeader.Width = 134;
            // 
            // descriptionColumnHeader
            // 
            this.descriptionColumnHeader.Text = "Description";
            this.descriptionColumnHeader.Width = 103;
            // 
            // ipAddressColumnHeader
            // 
            this.ipAddressColumnHeader.Text = "IP Address";
            this.ipAddressColumnHeader.Width = 142;
            // 
            // physicalAddressColumnHeader
            // 
            this.physicalAddressColumnHeader.Text = "Physical Address";
            this.physicalAddressColumnHeader.Width = 137;
            // 
            // expiresColumnHeader
            // 
            this.expiresColumnHeader.Text = "Expires";
            this.expiresColumnHeader.Width = 212;
            // 
            // leasesContextMenuStrip
            // 
            this.leasesContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem,
            this.makeReservationToolStripMenuItem});
            this.leasesContextMenuStrip.Name = "leasesContextMenuStrip";
            this.leasesContextMenuStrip.Size = new System.Drawing.Size(168, 48);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.deleteToolStripMenuItem.Text = "&Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // makeReservationToolStripMenuItem
            // 
            this.makeReservationToolStripMenuItem.Name = "makeReservationToolStripMenuItem";
            this.makeReservationToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.makeReservationToolStripMenuItem.Text = "&Make Reservation";
            this.makeReservationToolStripMenuItem.Click += new System.EventHandler(this.makeReservationToolStripMenuItem_Click);
            // 
            // rightClickMenu1
            // 
            this.rightClickMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leasesToolStripMenuItem,
            this.reservationsToolStripMenuItem});
            this.rightClickMenu1.Name = "rightClickMenu1";
            this.rightClickMenu1.Size = new System.Drawing.Size(141, 48);
            // 
            // leasesToolStripMenuItem
            // 
            this.leasesToolStripMenuItem.Name = "leasesToolStripMenuItem";
            this.leasesToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.leasesToolStripMenuItem.Text = "&Leases";
            this.leasesToolStripMenuItem.Click += new System.EventHandler(this.leasesToolStripMenuItem_Click);
            // 
            // reservationsToolStripMenuItem
            // 
            this.reservationsToolStripMenuItem.Name = "reservationsToolStripMenuItem";
            this.reservationsToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.reservationsToolStripMenuItem.Text = "&Reservations";
            this.reservationsToolStripMenuItem.Click += new System.EventHandler(this.reservationsToolStripMenuItem_Click);
            // 
            // serverNotConfigured1
            // 
            this.serverNotConfigured1.Location = new System.Drawing.Point(111, 87);
            this.serverNotConfigured1.Name = "serverNotConfigured1";
            this.serverNotConfigured1.Size = new System.Drawing.Size(513, 285);
            this.serverNotConfigured1.TabIndex = 12;
            this.serverNotConfigured1.TabStop = false;
            this.serverNotConfigured1.Visible = false;
            // 
            // DhcpConsoleViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.consoleToolBar1);
            this.Controls.Add(this.fancyListView1);
            this.Controls.Add(this.serverNotConfigured1);
            this.Name = "DhcpConsoleViewer";
            this.Size = new System.Drawing.Size(728, 408);
            this.Load += new System.EventHandler(this.DhcpConsoleViewer_Load);
            this.consoleToolBar1.ResumeLayout(false);
            this.consoleToolBar1.PerformLayout();
            this.leasesContextMenuStrip.ResumeLayout(false);
            this.rightClickMenu1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Microsoft.HomeServer.Controls.ConsoleToolBar consoleToolBar1;
        private Microsoft.HomeServer.Controls.ConsoleToolBarButton leasesConsoleToolBarButton;
        private Microsoft.HomeServer.Controls.ConsoleToolBarButton reservationsConsoleToolBarButton;
        private Microsoft.HomeServer.Controls.ConsoleToolBarButton addConsoleToolBarButton;
        private Microsoft.HomeServer.Controls.ConsoleToolBarButton removeConsoleToolBarButton;
        private Microsoft.HomeServer.Controls.FancyListView fancyListView1;
        private System.Windows.Forms.ColumnHeader nameColumnHeader;
        private System.Windows.Forms.ColumnHeader ipAddressColumnHeader;
        private System.Windows.Forms.ColumnHeader physicalAddressColumnHeader;
        private System.Windows.Forms.ColumnHeader expiresColumnHeader;
        private System.Windows.Forms.ContextMenuStrip leasesContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader descriptionColumnHeader;
        private Microsoft.HomeServer.Controls.ConsoleToolBarButton consoleToolBarButton1;
        private Microsoft.HomeServer.Controls.RightClickMenu rightClickMenu1;
        private System.Windows.Forms.ToolStripMenuItem leasesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reservationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem makeReservationToolStripMenuItem;
        private ServerNotConfigured serverNotConfigured1;
    }
}
