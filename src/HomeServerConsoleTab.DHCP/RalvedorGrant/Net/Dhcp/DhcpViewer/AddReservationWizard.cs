/*
 * Runs a modal wizard that creates one DHCP reservation and saves it through DhcpScope. Five
 * panels occupy the same spot on the form, and the list panelHistory acts as a stack: Next pushes
 * a page, Back pops one, and the top entry is brought to the front. The start page leads to a
 * computer list, to a lease list or straight to the details page, and each path fills the same
 * four text boxes. Next on the details page validates those boxes and rejects a physical or IP
 * address that a stored reservation already uses. It then saves the full reservation set, calls
 * DhcpScope.RaiseReservationReload and shows the closing page. A caller may call MakeFromLease
 * before showing the form so that the wizard starts on the details page, and reads Reservation
 * afterwards.
 */
namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Windows.Forms;

    using RalvedorGrant.Net.Dhcp;
    using RalvedorGrant.Net.Dhcp.DhcpTypes;
    using Microsoft.HomeServer.Controls;

    /// <summary>
    /// Each page is a Panel with the same location and size, so only the panel most recently
    /// brought to the front is visible. The Back, Next, Finish and Cancel buttons below the pages
    /// are shared by all of them.
    /// </summary>
    public class AddReservationWizard : Form
    {
        private IContainer components;
        private QRadioButton newComputerRadioButton;
        private QRadioButton existingComputerRadioButton;
        private QButton cancelButton;
        private QButton nextButton;
        private QButton backButton;
        private WizardTitleBar wizardTitleBar1;
        private Panel wizardStep1Panel;
        private Panel wizardStep2Panel;
        private WizardPageListBox computersListBox;
        private WizardDescriptionLabel wizardDescriptionLabel1;
        private Panel wizardStep3Panel;
        private WizardPageTextBox ipAddressTextBox;
        private WizardPageTextBox physicalAddressTextBox;
        private WizardPageTextBox descriptionTextBox;
        private WizardPageTextBox nameTextBox;
        private ErrorProvider errorProvider1;
        private PropertyPageTitleLabel reservationNameLabel;
        private PropertyPageTitleLabel propertyPageTitleLabel3;
        private PropertyPageTitleLabel propertyPageTitleLabel2;
        private PropertyPageTitleLabel propertyPageTitleLabel1;
        private WizardDescriptionLabel wizardDescriptionLabel3;
        private WizardDescriptionLabel wizardDescriptionLabel2;
        private QButton finishButton;
        private PropertyPageTitleLabel propertyPageTitleLabel5;
        private WizardTitleLabel wizardTitleLabel1;
        private WizardTitleLabel wizardTitleLabel3;
        private WizardTitleLabel wizardTitleLabel2;
        private Panel wizardStep4Panel;
        private PropertyPageTitleLabel propertyPageTitleLabel4;
        private PropertyPageTitleLabel propertyPageTitleLabel7;
        private PropertyPageTitleLabel propertyPageTitleLabel6;
        private QRadioButton existingLeaseRadioButton;
        private Panel wizardStep25Panel;
        private WizardTitleLabel wizardTitleLabel4;
        private PropertyPageTitleLabel propertyPageTitleLabel8;
        private WizardPageListBox leasesListBox;
        private WizardDescriptionLabel wizardDescriptionLabel4;
        /// <summary>
        /// Balloon used for the IP range warning and the duplicate-reservation warnings. It is
        /// separate from errorProvider1, so the errorProvider1.Clear call in Next does not hide it.
        /// </summary>
        private MessageBubble messageBubble1;

        /// <summary>
        /// Set only by MakeFromLease. It is read once in Load.
        /// </summary>
        private DhcpLease templateLease;

        /// <summary>
        /// Rebuilt from the text boxes on every Next from the details page, and set back to null
        /// when that attempt clashes with a stored reservation.
        /// </summary>
        private DhcpReservation newReservation;

        /// <summary>
        /// The pages visited so far, in order. The last entry is the page shown.
        /// </summary>
        private List<Panel> panelHistory = new List<Panel>();

        public AddReservationWizard()
        {
            this.InitializeComponent();
            // CenterParent takes effect when the form is shown modally with an owner.
            this.StartPosition = FormStartPosition.CenterParent;
            // Overrides the designer colour on every page at runtime.
            this.wizardStep1Panel.BackColor = Color.FromArgb(215, 235, 243);
            this.wizardStep25Panel.BackColor = Color.FromArgb(215, 235, 243);
            this.wizardStep2Panel.BackColor = Color.FromArgb(215, 235, 243);
            this.wizardStep3Panel.BackColor = Color.FromArgb(215, 235, 243);
            this.wizardStep4Panel.BackColor = Color.FromArgb(215, 235, 243);
            this.Icon = Microsoft.HomeServer.HomeServerConsoleTab.Properties.Resources.Main_Icon;
        }

        /// <summary>
        /// Null until a reservation has been saved on the details page.
        /// </summary>
        public DhcpReservation Reservation
        {
            get
            {
                return this.newReservation;
            }
        }

        /// <summary>
        /// components owns errorProvider1, which is created with it in InitializeComponent, so
        /// disposing components also disposes the provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Every step panel has Location (-1, 53) and Size 444x176, and Next
        /// and Finish both sit at (279, 254), which is why the code switches pages and buttons with
        /// BringToFront. Existing Computer starts checked, and Finish starts disabled with
        /// DialogResult OK. Cancel has DialogResult Cancel and CausesValidation false, so it can
        /// close the form while a text box holds invalid input. The Validating handlers on the IP
        /// and physical address boxes can also fire as focus leaves those boxes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddReservationWizard));
            this.newComputerRadioButton = new QRadioButton();
            this.existingComputerRadioButton = new QRadioButton();
            this.cancelButton = new QButton();
            this.nextButton = new QButton();
            this.backButton = new QButton();
            this.wizardTitleBar1 = new WizardTitleBar();
            this.wizardStep1Panel = new Panel();
            this.existingLeaseRadioButton = new QRadioButton();
            this.wizardTitleLabel3 = new WizardTitleLabel();
            this.wizardStep2Panel = new Panel();
            this.wizardTitleLabel1 = new WizardTitleLabel();
            this.propertyPageTitleLabel5 = new PropertyPageTitleLabel();
            this.wizardDescriptionLabel1 = new WizardDescriptionLabel();
            this.computersListBox = new WizardPageListBox();
            this.wizardStep3Panel = new Panel();
            this.wizardTitleLabel2 = new WizardTitleLabel();
            this.wizardDescriptionLabel3 = new WizardDescriptionLabel();
            this.wizardDescriptionLabel2 = new WizardDescriptionLabel();
            this.propertyPageTitleLabel3 = new PropertyPageTitleLabel();
            this.propertyPageTitleLabel2 = new PropertyPageTitleLabel();
            this.propertyPageTitleLabel1 = new PropertyPageTitleLabel();
            this.reservationNameLabel = new PropertyPageTitleLabel();
            this.ipAddressTextBox = new WizardPageTextBox();
            this.physicalAddressTextBox = new WizardPageTextBox();
            this.descriptionTextBox = new WizardPageTextBox();
            this.nameTextBox = new WizardPageTextBox();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.finishButton = new QButton();
            this.wizardStep4Panel = new Panel();
            this.propertyPageTitleLabel6 = new PropertyPageTitleLabel();
            this.propertyPageTitleLabel7 = new PropertyPageTitleLabel();
            this.propertyPageTitleLabel4 = new PropertyPageTitleLabel();
            this.wizardStep25Panel = new Panel();
            this.wizardDescriptionLabel4 = new WizardDescriptionLabel();
            this.wizardTitleLabel4 = new WizardTitleLabel();
            this.propertyPageTitleLabel8 = new PropertyPageTitleLabel();
            this.leasesListBox = new WizardPageListBox();
            this.messageBubble1 = new MessageBubble();
            this.wizardStep1Panel.SuspendLayout();
            this.wizardStep2Panel.SuspendLayout();
            this.wizardStep3Panel.SuspendLayout();
            ((ISupportInitialize)this.errorProvider1).BeginInit();
            this.wizardStep4Panel.SuspendLayout();
            this.wizardStep25Panel.SuspendLayout();
            this.SuspendLayout();

            // newComputerRadioButton
            this.newComputerRadioButton.AutoSize = true;
            this.newComputerRadioButton.BackColor = Color.Transparent;
            this.newComputerRadioButton.Font = new Font("Tahoma", 8F);
            this.newComputerRadioButton.ForeColor = Color.FromArgb(17, 42, 74);
            this.newComputerRadioButton.Location = new Point(166, 92);
            this.newComputerRadioButton.Name = "newComputerRadioButton";
            this.newComputerRadioButton.Size = new Size(96, 17);
            this.newComputerRadioButton.TabIndex = 1;
            this.newComputerRadioButton.Text = "New Computer";
            this.newComputerRadioButton.UseVisualStyleBackColor = true;
            this.newComputerRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);

            // existingComputerRadioButton
            this.existingComputerRadioButton.AutoSize = true;
            this.existingComputerRadioButton.BackColor = Color.Transparent;
            this.existingComputerRadioButton.Checked = true;
            this.existingComputerRadioButton.Font = new Font("Tahoma", 8F);
            this.existingComputerRadioButton.ForeColor = Color.FromArgb(17, 42, 74);
            this.existingComputerRadioButton.Location = new Point(166, 68);
            this.existingComputerRadioButton.Name = "existingComputerRadioButton";
            this.existingComputerRadioButton.Size = new Size(112, 17);
            this.existingComputerRadioButton.TabIndex = 0;
            this.existingComputerRadioButton.TabStop = true;
            this.existingComputerRadioButton.Text = "Existing Computer";
            this.existingComputerRadioButton.UseVisualStyleBackColor = true;
            this.existingComputerRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);

            // cancelButton
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.AutoSize = true;
            this.cancelButton.BackColor = Color.Transparent;
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.DisabledForeColor = Color.FromArgb(153, 153, 153);
            this.cancelButton.FlatAppearance.BorderSize = 0;
            this.cancelButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.cancelButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.cancelButton.FlatStyle = FlatStyle.Flat;
            this.cancelButton.Font = new Font("Tahoma", 8F);
            this.cancelButton.ForeColor = Color.FromArgb(0, 0, 0);
            this.cancelButton.IsHovered = false;
            this.cancelButton.IsPressed = false;
            this.cancelButton.Location = new Point(357, 254);
            this.cancelButton.Margins = 0;
            this.cancelButton.MaximumSize = new Size(360, 21);
            this.cancelButton.MinimumSize = new Size(72, 21);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(72, 21);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;

            // nextButton
            this.nextButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.nextButton.AutoSize = true;
            this.nextButton.BackColor = Color.Transparent;
            this.nextButton.DisabledForeColor = Color.FromArgb(153, 153, 153);
            this.nextButton.FlatAppearance.BorderSize = 0;
            this.nextButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.nextButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.nextButton.FlatStyle = FlatStyle.Flat;
            this.nextButton.Font = new Font("Tahoma", 8F);
            this.nextButton.ForeColor = Color.FromArgb(0, 0, 0);
            this.nextButton.IsHovered = false;
            this.nextButton.IsPressed = false;
            this.nextButton.Location = new Point(279, 254);
            this.nextButton.Margins = 0;
            this.nextButton.MaximumSize = new Size(360, 21);
            this.nextButton.MinimumSize = new Size(72, 21);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new Size(72, 21);
            this.nextButton.TabIndex = 0;
            this.nextButton.Text = "&Next >";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new EventHandler(this.nextButton_Click);

            // backButton
            this.backButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.backButton.AutoSize = true;
            this.backButton.BackColor = Color.Transparent;
            this.backButton.DisabledForeColor = Color.FromArgb(153, 153, 153);
            this.backButton.FlatAppearance.BorderSize = 0;
            this.backButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.backButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.backButton.FlatStyle = FlatStyle.Flat;
            this.backButton.Font = new Font("Tahoma", 8F);
            this.backButton.ForeColor = Color.FromArgb(0, 0, 0);
            this.backButton.IsHovered = false;
            this.backButton.IsPressed = false;
            this.backButton.Location = new Point(201, 254);
            this.backButton.Margins = 0;
            this.backButton.MaximumSize = new Size(360, 21);
            this.backButton.MinimumSize = new Size(72, 21);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(72, 21);
            this.backButton.TabIndex = 1;
            this.backButton.Text = "< &Back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new EventHandler(this.backButton_Click);

            // wizardTitleBar1
            this.wizardTitleBar1.BackgroundImage = (Image)resources.GetObject("wizardTitleBar1.BackgroundImage");
            this.wizardTitleBar1.Dock = DockStyle.Top;
            this.wizardTitleBar1.Font = new Font("Arial", 11.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.wizardTitleBar1.Location = new Point(0, 0);
            this.wizardTitleBar1.Name = "wizardTitleBar1";
            this.wizardTitleBar1.Size = new Size(441, 55);
            this.wizardTitleBar1.TabIndex = 7;
            this.wizardTitleBar1.Text = "Add a new DHCP reservation to your Home Server";

            // wizardStep1Panel
            this.wizardStep1Panel.BackColor = SystemColors.GradientInactiveCaption;
            this.wizardStep1Panel.Controls.Add(this.existingLeaseRadioButton);
            this.wizardStep1Panel.Controls.Add(this.wizardTitleLabel3);
            this.wizardStep1Panel.Controls.Add(this.newComputerRadioButton);
            this.wizardStep1Panel.Controls.Add(this.existingComputerRadioButton);
            this.wizardStep1Panel.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.wizardStep1Panel.Location = new Point(-1, 53);
            this.wizardStep1Panel.Name = "wizardStep1Panel";
            this.wizardStep1Panel.Size = new Size(444, 176);
            this.wizardStep1Panel.TabIndex = 10;

            // existingLeaseRadioButton
            this.existingLeaseRadioButton.AutoSize = true;
            this.existingLeaseRadioButton.BackColor = Color.Transparent;
            this.existingLeaseRadioButton.Font = new Font("Tahoma", 8F);
            this.existingLeaseRadioButton.ForeColor = Color.FromArgb(17, 42, 74);
            this.existingLeaseRadioButton.Location = new Point(166, 116);
            this.existingLeaseRadioButton.Name = "existingLeaseRadioButton";
            this.existingLeaseRadioButton.Size = new Size(93, 17);
            this.existingLeaseRadioButton.TabIndex = 2;
            this.existingLeaseRadioButton.Text = "Existing Lease";
            this.existingLeaseRadioButton.UseVisualStyleBackColor = true;
            this.existingLeaseRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);

            // wizardTitleLabel3
            this.wizardTitleLabel3.AutoSize = true;
            this.wizardTitleLabel3.BackColor = Color.Transparent;
            this.wizardTitleLabel3.Font = new Font("Tahoma", 10F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.wizardTitleLabel3.ForeColor = Color.FromArgb(19, 112, 171);
            this.wizardTitleLabel3.Location = new Point(13, 13);
            this.wizardTitleLabel3.Name = "wizardTitleLabel3";
            this.wizardTitleLabel3.Size = new Size(217, 17);
            this.wizardTitleLabel3.TabIndex = 16;
            this.wizardTitleLabel3.Text = "Create a reservation for a(n)...";

            // wizardStep2Panel
            this.wizardStep2Panel.BackColor = SystemColors.GradientInactiveCaption;
            this.wizardStep2Panel.Controls.Add(this.wizardTitleLabel1);
            this.wizardStep2Panel.Controls.Add(this.propertyPageTitleLabel5);
            this.wizardStep2Panel.Controls.Add(this.wizardDescriptionLabel1);
            this.wizardStep2Panel.Controls.Add(this.computersListBox);
            this.wizardStep2Panel.Location = new Point(-1, 53);
            this.wizardStep2Panel.Name = "wizardStep2Panel";
            this.wizardStep2Panel.Size = new Size(444, 176);
            this.wizardStep2Panel.TabIndex = 11;

            // wizardTitleLabel1
            this.wizardTitleLabel1.AutoSize = true;
            this.wizardTitleLabel1.BackColor = Color.Transparent;
            this.wizardTitleLabel1.Font = new Font("Tahoma", 10F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.wizardTitleLabel1.ForeColor = Color.FromArgb(19, 112, 171);
            this.wizardTitleLabel1.Location = new Point(13, 5);
            this.wizardTitleLabel1.Name = "wizardTitleLabel1";
            this.wizardTitleLabel1.Size = new Size(392, 17);
            this.wizardTitleLabel1.TabIndex = 13;
            this.wizardTitleLabel1.Text = "Computers associated with your Windows Home Server";

            // propertyPageTitleLabel5
            this.propertyPageTitleLabel5.BackColor = Color.Transparent;
            this.propertyPageTitleLabel5.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel5.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel5.Location = new Point(70, 30);
            this.propertyPageTitleLabel5.Name = "propertyPageTitleLabel5";
            this.propertyPageTitleLabel5.Size = new Size(282, 18);
            this.propertyPageTitleLabel5.TabIndex = 12;
            this.propertyPageTitleLabel5.Text = "Select One:";
            this.propertyPageTitleLabel5.TextAlign = ContentAlignment.MiddleLeft;

            // wizardDescriptionLabel1
            this.wizardDescriptionLabel1.AutoSize = true;
            this.wizardDescriptionLabel1.BackColor = Color.Transparent;
            this.wizardDescriptionLabel1.Enabled = false;
            this.wizardDescriptionLabel1.Font = new Font("Tahoma", 8F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.wizardDescriptionLabel1.ForeColor = Color.FromArgb(102, 103, 104);
            this.wizardDescriptionLabel1.Location = new Point(70, 148);
            this.wizardDescriptionLabel1.Name = "wizardDescriptionLabel1";
            this.wizardDescriptionLabel1.Size = new Size(305, 13);
            this.wizardDescriptionLabel1.TabIndex = 1;
            this.wizardDescriptionLabel1.Text = "Computers with existing reservations will not appear in this list";

            // computersListBox
            this.computersListBox.Font = new Font("Tahoma", 8F);
            this.computersListBox.ForeColor = Color.FromArgb(64, 64, 64);
            this.computersListBox.FormattingEnabled = true;
            this.computersListBox.Location = new Point(73, 53);
            this.computersListBox.Name = "computersListBox";
            this.computersListBox.Size = new Size(302, 82);
            this.computersListBox.Sorted = true;
            this.computersListBox.TabIndex = 0;
            this.computersListBox.SelectedIndexChanged += new EventHandler(this.ListBox_SelectedIndexChanged);

            // wizardStep3Panel
            this.wizardStep3Panel.BackColor = SystemColors.GradientInactiveCaption;
            this.wizardStep3Panel.Controls.Add(this.wizardTitleLabel2);
            this.wizardStep3Panel.Controls.Add(this.wizardDescriptionLabel3);
            this.wizardStep3Panel.Controls.Add(this.wizardDescriptionLabel2);
            this.wizardStep3Panel.Controls.Add(this.propertyPageTitleLabel3);
            this.wizardStep3Panel.Controls.Add(this.propertyPageTitleLabel2);
            this.wizardStep3Panel.Controls.Add(this.propertyPageTitleLabel1);
            this.wizardStep3Panel.Controls.Add(this.reservationNameLabel);
            this.wizardStep3Panel.Controls.Add(this.ipAddressTextBox);
            this.wizardStep3Panel.Controls.Add(this.physicalAddressTextBox);
            this.wizardStep3Panel.Controls.Add(this.descriptionTextBox);
            this.wizardStep3Panel.Controls.Add(this.nameTextBox);
            this.wizardStep3Panel.Location = new Point(-1, 53);
            this.wizardStep3Panel.Name = "wizardStep3Panel";
            this.wizardStep3Panel.Size = new Size(444, 176);
            this.wizardStep3Panel.TabIndex = 12;
            this.wizardStep3Panel.Validating += new CancelEventHandler(this.wizardStep3Panel_Validating);

            // wizardTitleLabel2
            this.wizardTitleLabel2.AutoSize = true;
            this.wizardTitleLabel2.BackColor = Color.Transparent;
            this.wizardTitleLabel2.Font = new Font("Tahoma", 10F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.wizardTitleLabel2.ForeColor = Color.FromArgb(19, 112, 171);
            this.wizardTitleLabel2.Location = new Point(13, 10);
            this.wizardTitleLabel2.Name = "wizardTitleLabel2";
            this.wizardTitleLabel2.Size = new Size(139, 17);
            this.wizardTitleLabel2.TabIndex = 14;
            this.wizardTitleLabel2.Text = "Reservation Details";

            // wizardDescriptionLabel3
            this.wizardDescriptionLabel3.AutoSize = true;
            this.wizardDescriptionLabel3.BackColor = Color.Transparent;
            this.wizardDescriptionLabel3.Font = new Font("Tahoma", 8F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.wizardDescriptionLabel3.ForeColor = Color.FromArgb(102, 103, 104);
            this.wizardDescriptionLabel3.Location = new Point(358, 67);
            this.wizardDescriptionLabel3.Name = "wizardDescriptionLabel3";
            this.wizardDescriptionLabel3.Size = new Size(53, 13);
            this.wizardDescriptionLabel3.TabIndex = 13;
            this.wizardDescriptionLabel3.Text = "(optional)";

            // wizardDescriptionLabel2
            this.wizardDescriptionLabel2.AutoSize = true;
            this.wizardDescriptionLabel2.BackColor = Color.Transparent;
            this.wizardDescriptionLabel2.Font = new Font("Tahoma", 8F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.wizardDescriptionLabel2.ForeColor = Color.FromArgb(102, 103, 104);
            this.wizardDescriptionLabel2.Location = new Point(358, 41);
            this.wizardDescriptionLabel2.Name = "wizardDescriptionLabel2";
            this.wizardDescriptionLabel2.Size = new Size(53, 13);
            this.wizardDescriptionLabel2.TabIndex = 12;
            this.wizardDescriptionLabel2.Text = "(optional)";

            // propertyPageTitleLabel3
            this.propertyPageTitleLabel3.BackColor = Color.Transparent;
            this.propertyPageTitleLabel3.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel3.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel3.Location = new Point(37, 119);
            this.propertyPageTitleLabel3.Name = "propertyPageTitleLabel3";
            this.propertyPageTitleLabel3.Size = new Size(100, 13);
            this.propertyPageTitleLabel3.TabIndex = 11;
            this.propertyPageTitleLabel3.Text = "IP Address:";
            this.propertyPageTitleLabel3.TextAlign = ContentAlignment.MiddleRight;

            // propertyPageTitleLabel2
            this.propertyPageTitleLabel2.BackColor = Color.Transparent;
            this.propertyPageTitleLabel2.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel2.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel2.Location = new Point(37, 93);
            this.propertyPageTitleLabel2.Name = "propertyPageTitleLabel2";
            this.propertyPageTitleLabel2.Size = new Size(100, 13);
            this.propertyPageTitleLabel2.TabIndex = 10;
            this.propertyPageTitleLabel2.Text = "Physical Address";
            this.propertyPageTitleLabel2.TextAlign = ContentAlignment.MiddleRight;

            // propertyPageTitleLabel1
            this.propertyPageTitleLabel1.BackColor = Color.Transparent;
            this.propertyPageTitleLabel1.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel1.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel1.Location = new Point(37, 67);
            this.propertyPageTitleLabel1.Name = "propertyPageTitleLabel1";
            this.propertyPageTitleLabel1.Size = new Size(100, 13);
            this.propertyPageTitleLabel1.TabIndex = 9;
            this.propertyPageTitleLabel1.Text = "Description:";
            this.propertyPageTitleLabel1.TextAlign = ContentAlignment.MiddleRight;

            // reservationNameLabel
            this.reservationNameLabel.BackColor = Color.Transparent;
            this.reservationNameLabel.Font = new Font("Tahoma", 8F);
            this.reservationNameLabel.ForeColor = Color.FromArgb(55, 68, 87);
            this.reservationNameLabel.Location = new Point(37, 41);
            this.reservationNameLabel.Name = "reservationNameLabel";
            this.reservationNameLabel.Size = new Size(100, 13);
            this.reservationNameLabel.TabIndex = 6;
            this.reservationNameLabel.Text = "Name:";
            this.reservationNameLabel.TextAlign = ContentAlignment.MiddleRight;

            // ipAddressTextBox
            this.ipAddressTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.ipAddressTextBox.Font = new Font("Tahoma", 8F);
            this.ipAddressTextBox.ForeColor = Color.FromArgb(64, 64, 64);
            this.ipAddressTextBox.Location = new Point(143, 117);
            this.ipAddressTextBox.Name = "ipAddressTextBox";
            this.ipAddressTextBox.Size = new Size(209, 20);
            this.ipAddressTextBox.TabIndex = 4;
            this.ipAddressTextBox.Validating += new CancelEventHandler(this.ipAddressTextBox_Validating);

            // physicalAddressTextBox
            this.physicalAddressTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.physicalAddressTextBox.Font = new Font("Tahoma", 8F);
            this.physicalAddressTextBox.ForeColor = Color.FromArgb(64, 64, 64);
            this.physicalAddressTextBox.Location = new Point(143, 91);
            this.physicalAddressTextBox.Name = "physicalAddressTextBox";
            this.physicalAddressTextBox.Size = new Size(209, 20);
            this.physicalAddressTextBox.TabIndex = 3;
            this.physicalAddressTextBox.Validating += new CancelEventHandler(this.physicalAddressTextBox_Validating);

            // descriptionTextBox
            this.descriptionTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.descriptionTextBox.Font = new Font("Tahoma", 8F);
            this.descriptionTextBox.ForeColor = Color.FromArgb(64, 64, 64);
            this.descriptionTextBox.Location = new Point(143, 65);
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.Size = new Size(209, 20);
            this.descriptionTextBox.TabIndex = 2;

            // nameTextBox
            this.nameTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.nameTextBox.Font = new Font("Tahoma", 8F);
            this.nameTextBox.ForeColor = Color.FromArgb(64, 64, 64);
            this.nameTextBox.Location = new Point(143, 39);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(209, 20);
            this.nameTextBox.TabIndex = 1;

            // errorProvider1
            this.errorProvider1.ContainerControl = this;

            // finishButton
            this.finishButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.finishButton.AutoSize = true;
            this.finishButton.BackColor = Color.Transparent;
            this.finishButton.DialogResult = DialogResult.OK;
            this.finishButton.DisabledForeColor = Color.FromArgb(153, 153, 153);
            this.finishButton.Enabled = false;
            this.finishButton.FlatAppearance.BorderSize = 0;
            this.finishButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.finishButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.finishButton.FlatStyle = FlatStyle.Flat;
            this.finishButton.Font = new Font("Tahoma", 8F);
            this.finishButton.ForeColor = Color.FromArgb(0, 0, 0);
            this.finishButton.IsHovered = false;
            this.finishButton.IsPressed = false;
            this.finishButton.Location = new Point(279, 254);
            this.finishButton.Margins = 0;
            this.finishButton.MaximumSize = new Size(360, 21);
            this.finishButton.MinimumSize = new Size(72, 21);
            this.finishButton.Name = "finishButton";
            this.finishButton.Size = new Size(72, 21);
            this.finishButton.TabIndex = 2;
            this.finishButton.Text = "&Finish";
            this.finishButton.UseVisualStyleBackColor = true;

            // wizardStep4Panel
            this.wizardStep4Panel.BackColor = SystemColors.GradientInactiveCaption;
            this.wizardStep4Panel.Controls.Add(this.propertyPageTitleLabel6);
            this.wizardStep4Panel.Controls.Add(this.propertyPageTitleLabel7);
            this.wizardStep4Panel.Controls.Add(this.propertyPageTitleLabel4);
            this.wizardStep4Panel.Location = new Point(-1, 53);
            this.wizardStep4Panel.Name = "wizardStep4Panel";
            this.wizardStep4Panel.Size = new Size(444, 176);
            this.wizardStep4Panel.TabIndex = 17;

            // propertyPageTitleLabel6
            this.propertyPageTitleLabel6.AutoSize = true;
            this.propertyPageTitleLabel6.BackColor = Color.Transparent;
            this.propertyPageTitleLabel6.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel6.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel6.Location = new Point(13, 161);
            this.propertyPageTitleLabel6.Name = "propertyPageTitleLabel6";
            this.propertyPageTitleLabel6.Size = new Size(160, 13);
            this.propertyPageTitleLabel6.TabIndex = 18;
            this.propertyPageTitleLabel6.Text = "To close this wizard, click Finish.";
            this.propertyPageTitleLabel6.TextAlign = ContentAlignment.MiddleLeft;

            // propertyPageTitleLabel7
            this.propertyPageTitleLabel7.AutoSize = true;
            this.propertyPageTitleLabel7.BackColor = Color.Transparent;
            this.propertyPageTitleLabel7.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel7.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel7.Location = new Point(81, 114);
            this.propertyPageTitleLabel7.Name = "propertyPageTitleLabel7";
            this.propertyPageTitleLabel7.Size = new Size(194, 13);
            this.propertyPageTitleLabel7.TabIndex = 17;
            this.propertyPageTitleLabel7.Text = "Rebooting the server is not necessary.";
            this.propertyPageTitleLabel7.TextAlign = ContentAlignment.MiddleLeft;

            // propertyPageTitleLabel4
            this.propertyPageTitleLabel4.BackColor = Color.Transparent;
            this.propertyPageTitleLabel4.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel4.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel4.Location = new Point(81, 50);
            this.propertyPageTitleLabel4.Name = "propertyPageTitleLabel4";
            this.propertyPageTitleLabel4.Size = new Size(282, 43);
            this.propertyPageTitleLabel4.TabIndex = 14;
            this.propertyPageTitleLabel4.Text = "You will need to reboot the client computer or release/renew its IP Address for it to begin using the new reservation.";
            this.propertyPageTitleLabel4.TextAlign = ContentAlignment.MiddleLeft;

            // wizardStep25Panel
            this.wizardStep25Panel.BackColor = SystemColors.GradientInactiveCaption;
            this.wizardStep25Panel.Controls.Add(this.wizardDescriptionLabel4);
            this.wizardStep25Panel.Controls.Add(this.wizardTitleLabel4);
            this.wizardStep25Panel.Controls.Add(this.propertyPageTitleLabel8);
            this.wizardStep25Panel.Controls.Add(this.leasesListBox);
            this.wizardStep25Panel.Location = new Point(-1, 53);
            this.wizardStep25Panel.Name = "wizardStep25Panel";
            this.wizardStep25Panel.Size = new Size(444, 176);
            this.wizardStep25Panel.TabIndex = 14;

            // wizardDescriptionLabel4
            this.wizardDescriptionLabel4.AutoSize = true;
            this.wizardDescriptionLabel4.BackColor = Color.Transparent;
            this.wizardDescriptionLabel4.Enabled = false;
            this.wizardDescriptionLabel4.Font = new Font("Tahoma", 8F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.wizardDescriptionLabel4.ForeColor = Color.FromArgb(102, 103, 104);
            this.wizardDescriptionLabel4.Location = new Point(70, 148);
            this.wizardDescriptionLabel4.Name = "wizardDescriptionLabel4";
            this.wizardDescriptionLabel4.Size = new Size(305, 13);
            this.wizardDescriptionLabel4.TabIndex = 14;
            this.wizardDescriptionLabel4.Text = "Computers with existing reservations will not appear in this list";

            // wizardTitleLabel4
            this.wizardTitleLabel4.AutoSize = true;
            this.wizardTitleLabel4.BackColor = Color.Transparent;
            this.wizardTitleLabel4.Font = new Font("Tahoma", 10F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.wizardTitleLabel4.ForeColor = Color.FromArgb(19, 112, 171);
            this.wizardTitleLabel4.Location = new Point(13, 5);
            this.wizardTitleLabel4.Name = "wizardTitleLabel4";
            this.wizardTitleLabel4.Size = new Size(112, 17);
            this.wizardTitleLabel4.TabIndex = 13;
            this.wizardTitleLabel4.Text = "Existing Leases";

            // propertyPageTitleLabel8
            this.propertyPageTitleLabel8.BackColor = Color.Transparent;
            this.propertyPageTitleLabel8.Font = new Font("Tahoma", 8F);
            this.propertyPageTitleLabel8.ForeColor = Color.FromArgb(55, 68, 87);
            this.propertyPageTitleLabel8.Location = new Point(70, 30);
            this.propertyPageTitleLabel8.Name = "propertyPageTitleLabel8";
            this.propertyPageTitleLabel8.Size = new Size(282, 18);
            this.propertyPageTitleLabel8.TabIndex = 12;
            this.propertyPageTitleLabel8.Text = "Select One:";
            this.propertyPageTitleLabel8.TextAlign = ContentAlignment.MiddleLeft;

            // leasesListBox
            this.leasesListBox.Font = new Font("Tahoma", 8F);
            this.leasesListBox.ForeColor = Color.FromArgb(64, 64, 64);
            this.leasesListBox.FormattingEnabled = true;
            this.leasesListBox.Location = new Point(73, 53);
            this.leasesListBox.Name = "leasesListBox";
            this.leasesListBox.Size = new Size(302, 82);
            this.leasesListBox.Sorted = true;
            this.leasesListBox.TabIndex = 0;
            this.leasesListBox.SelectedIndexChanged += new EventHandler(this.ListBox_SelectedIndexChanged);

            // messageBubble1
            this.messageBubble1.Active = false;
            this.messageBubble1.AutoPopDelay = int.MaxValue;
            this.messageBubble1.InitialDelay = 500;
            this.messageBubble1.IsBalloon = true;
            this.messageBubble1.ReshowDelay = 100;

            // AddReservationWizard
            this.AcceptButton = this.nextButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(441, 287);
            this.Controls.Add(this.wizardTitleBar1);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.finishButton);
            this.Controls.Add(this.wizardStep1Panel);
            this.Controls.Add(this.wizardStep25Panel);
            this.Controls.Add(this.wizardStep2Panel);
            this.Controls.Add(this.wizardStep3Panel);
            this.Controls.Add(this.wizardStep4Panel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddReservationWizard";
            this.Text = "Add DHCP Reservation";
            this.Load += new EventHandler(this.AddReservationWizard_Load);
            this.wizardStep1Panel.ResumeLayout(false);
            this.wizardStep1Panel.PerformLayout();
            this.wizardStep2Panel.ResumeLayout(false);
            this.wizardStep2Panel.PerformLayout();
            this.wizardStep3Panel.ResumeLayout(false);
            this.wizardStep3Panel.PerformLayout();
            ((ISupportInitialize)this.errorProvider1).EndInit();
            this.wizardStep4Panel.ResumeLayout(false);
            this.wizardStep4Panel.PerformLayout();
            this.wizardStep25Panel.ResumeLayout(false);
            this.wizardStep25Panel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void AddReservationWizard_Load(object sender, EventArgs e)
        {
            // When MakeFromLease has set a template before the form is shown, the wizard opens on
            // the details page. That page is the first history entry, so Back cannot reach the
            // source choice.
            if (this.templateLease == null)
            {
                this.panelHistory.Add(this.wizardStep1Panel);
            }
            else
            {
                this.panelHistory.Add(this.wizardStep3Panel);
                this.nameTextBox.Text = this.templateLease.Name;
                this.descriptionTextBox.Text = this.templateLease.Description;
                this.ipAddressTextBox.Text = this.templateLease.ClientAddress.ToString();

                // Load and the existing-computer path both treat PhysicalAddress.None as no
                // address and leave the box empty instead of writing its text.
                if (this.templateLease.PhysicalAddress.Equals(System.Net.NetworkInformation.PhysicalAddress.None))
                {
                    this.physicalAddressTextBox.Text = "";
                }
                else
                {
                    this.physicalAddressTextBox.Text = this.templateLease.PhysicalAddress.ToString();
                }
            }

            // Raises the starting page above the other stacked panels; without this call,
            // whichever panel the designer left on top would show.
            this.CurrentPanel().BringToFront();
            // History holds one entry here, so there is no earlier page to return to.
            this.backButton.Enabled = false;
        }

        /// <summary>
        /// The last history entry is the visible page. History always has at least one entry after
        /// Load, because Back never removes the last one.
        /// </summary>
        private Panel CurrentPanel()
        {
            return this.panelHistory[this.panelHistory.Count - 1];
        }

        /// <summary>
        /// Returns a new array without every computer whose physical addresses include any address
        /// found among the current leases; the input array is not modified. The loop walks the
        /// input array while removing from a separate copy, so the removals do not disturb the
        /// iteration.
        /// </summary>
        private WHSComputer[] RemoveExistingLeases(WHSComputer[] computers)
        {
            List<WHSComputer> computerList = new System.Collections.Generic.List<WHSComputer>();
            computerList.AddRange(computers);

            // Leases are keyed by a ClientIdentifier built from a physical address, so each of a
            // computer's addresses is looked up separately.
            System.Collections.Generic.Dictionary<ClientIdentifier, DhcpLease> leases = new System.Collections.Generic.Dictionary<ClientIdentifier, DhcpLease>();
            DhcpScope.LoadLeases(leases);

            foreach (WHSComputer computer in computers)
            {
                foreach (PhysicalAddress pa in computer.PhysicalAddresses)
                {
                    if (leases.ContainsKey(new ClientIdentifier(pa)))
                    {
                        computerList.Remove(computer);
                    }
                }
            }

            return computerList.ToArray();
        }

        /// <summary>
        /// Same filter as RemoveExistingLeases, but against stored reservations; Next uses it to
        /// build the existing-computer list. Example: a computer with two physical addresses, only
        /// the second of them reserved, is still dropped.
        /// </summary>
        private WHSComputer[] RemoveExistingReservations(WHSComputer[] computers)
        {
            List<WHSComputer> computerList = new System.Collections.Generic.List<WHSComputer>();
            computerList.AddRange(computers);

            System.Collections.Generic.Dictionary<ClientIdentifier, DhcpReservation> reservations = new System.Collections.Generic.Dictionary<ClientIdentifier, DhcpReservation>();
            DhcpScope.LoadReservations(reservations);

            foreach (WHSComputer computer in computers)
            {
                foreach (PhysicalAddress pa in computer.PhysicalAddresses)
                {
                    if (reservations.ContainsKey(new ClientIdentifier(pa)))
                    {
                        computerList.Remove(computer);
                    }
                }
            }

            return computerList.ToArray();
        }

        /// <summary>
        /// Acts on whichever page is current. Each branch fills the next page's controls and pushes
        /// that page onto panelHistory. The details branch is the exception: it stays on the same
        /// page when a check fails.
        /// </summary>
        private void nextButton_Click(object sender, EventArgs e)
        {
            // Removes error icons left by an earlier failed attempt; validation on the details
            // page sets them again if the input is still wrong.
            errorProvider1.Clear();

            if (this.CurrentPanel() == this.wizardStep1Panel)
            {
                if (this.existingComputerRadioButton.Checked)
                {
                    this.panelHistory.Add(this.wizardStep2Panel);
                    this.CurrentPanel().BringToFront();
                    // Next stays disabled until a computer is selected in the list.
                    this.nextButton.Enabled = false;

                    WHSComputer[] computers = WHSComputer.GetComputers();
                    // A computer is dropped if any one of its physical addresses already has a
                    // reservation. Removing it a second time does nothing.
                    computers = this.RemoveExistingReservations(computers);

                    // The list shows each computer's Name property. The filtered array replaces
                    // any earlier data, so going Back and then Next again reloads the list.
                    this.computersListBox.DataSource = computers;
                    this.computersListBox.DisplayMember = "Name";
                }
                else if (this.newComputerRadioButton.Checked)
                {
                    // Clear values left over from an earlier pass through the other paths.
                    this.nameTextBox.Text = "";
                    this.descriptionTextBox.Text = "";
                    this.physicalAddressTextBox.Text = "";
                    this.ipAddressTextBox.Text = "";
                    this.panelHistory.Add(this.wizardStep3Panel);
                    this.CurrentPanel().BringToFront();
                }
                else if (this.existingLeaseRadioButton.Checked)
                {
                    this.panelHistory.Add(this.wizardStep25Panel);
                    this.CurrentPanel().BringToFront();
                    // As on the computer list, Next waits for a lease to be selected.
                    this.nextButton.Enabled = false;

                    var leases = new Dictionary<ClientIdentifier, DhcpLease>();
                    var reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
                    // Both sets are loaded again on each visit to this page.
                    DhcpScope.LoadLeases(leases);
                    DhcpScope.LoadReservations(reservations);
                    var leasesList = new List<DhcpLease>();

                    // Leases whose physical address already has a reservation are not offered.
                    foreach (var lease in leases.Values)
                    {
                        // The lookup uses a ClientIdentifier built from the lease's physical
                        // address alone.
                        if(!reservations.ContainsKey(new ClientIdentifier(lease.PhysicalAddress)))
                        {
                            leasesList.Add(lease);
                        }
                    }

                    this.leasesListBox.DataSource = leasesList.ToArray();
                    this.leasesListBox.DisplayMember = "Name";
                }
            }
            else if (this.CurrentPanel() == this.wizardStep2Panel)
            {
                // Only the name and description come from the selected computer; the physical
                // address comes from an ARP lookup on its IP address further down.
                var computer = this.computersListBox.SelectedItem as WHSComputer;

                this.nameTextBox.Text = computer.Name;
                this.descriptionTextBox.Text = computer.Description;

                // Disable the buttons and pump messages so the disabled state and wait cursor are
                // painted before the ARP lookup blocks the UI thread. SetButtonState(true)
                // re-enables Back, Next and Cancel together.
                this.SetButtonState(false);
                Application.DoEvents();

                PhysicalAddress address = Microsoft.HomeServer.HomeServerConsoleTab.DHCP.Arp.GetPhysicalAddress(computer.IPAddress);
                // Re-enables Back, Next and Cancel together; Back's state is set again at the end
                // of this method.
                this.SetButtonState(true);
                this.ipAddressTextBox.Text = computer.IPAddress.ToString();

                // When the lookup yields PhysicalAddress.None, the box is left empty for the user
                // to fill in. Validation rejects it if it stays empty.
                if (address.Equals(PhysicalAddress.None))
                {
                    this.physicalAddressTextBox.Text = "";
                }
                else
                {
                    this.physicalAddressTextBox.Text = address.ToString();
                }

                this.panelHistory.Add(this.wizardStep3Panel);
                this.CurrentPanel().BringToFront();
            }
            else if (this.CurrentPanel() == this.wizardStep25Panel)
            {
                // The lease path copies all four fields from the selected lease. Unlike Load, it
                // writes the physical address text even for PhysicalAddress.None, so validation on
                // the details page must still accept whatever ends up in the box.
                var lease = this.leasesListBox.SelectedItem as DhcpLease;

                this.nameTextBox.Text = lease.Name;
                this.descriptionTextBox.Text = lease.Description;
                this.physicalAddressTextBox.Text = lease.PhysicalAddress.ToString();
                this.ipAddressTextBox.Text = lease.ClientAddress.ToString();

                this.panelHistory.Add(this.wizardStep3Panel);
                this.CurrentPanel().BringToFront();
            }
            else if (this.CurrentPanel() == this.wizardStep3Panel)
            {
                // Cancel starts false and either check can set it, so this one object collects
                // both results.
                CancelEventArgs cancelArgs = new CancelEventArgs();
                // The panel's Validating event does not fire when Next is clicked, so the checks
                // run here by hand. A cancel leaves the user on the details page with the errors
                // shown.
                this.wizardStep3Panel_Validating(this, cancelArgs);
                if (cancelArgs.Cancel)
                {
                    return;
                }

                // PhysicalAddress.Parse in .NET Framework accepts only uppercase hex digits, run
                // together or in hyphen-separated pairs. Normalising here lets "00-1a-2b-3c-4d-5e"
                // become "001A2B3C4D5E" before parsing. The Validating handler applies the same
                // steps, so this parse succeeds once validation has passed.
                string pAddress = this.physicalAddressTextBox.Text;
                pAddress = pAddress.ToUpper();
                pAddress = pAddress.Replace("-", "");

                // IPAddress.Parse does not throw here, because validation has already run
                // IPAddress.TryParse on the same text.
                this.newReservation = new DhcpReservation(
                    PhysicalAddress.Parse(pAddress),
                    IPAddress.Parse(this.ipAddressTextBox.Text),
                    this.nameTextBox.Text,
                    this.descriptionTextBox.Text);

                Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
                // Reloaded on every attempt, so a reservation saved after the wizard opened also
                // counts as a clash.
                DhcpScope.LoadReservations(reservations);

                // A new reservation must not share its physical address or its IP address with any
                // stored reservation. On a match the field is cleared to null, so Reservation
                // never returns one that was not saved, and the wizard stays on the details page.
                foreach (DhcpReservation reservation in reservations.Values)
                {
                    // For each stored reservation the physical address is tested before the IP
                    // address. When one reservation clashes on both, the physical address bubble
                    // is the one shown.
                    if (this.newReservation.PhysicalAddress.Equals(reservation.PhysicalAddress))
                    {
                        this.messageBubble1.Show(this.physicalAddressTextBox, ToolTipIcon.Warning, "Reservation already exists", "A reservation already exists for this physical address. You will need to remove the existing reservation before you can add this one.", 5000, 100);
                        this.newReservation = null;
                        return;
                    }

                    if (this.newReservation.ClientAddress.Equals(reservation.ClientAddress))
                    {
                        this.messageBubble1.Show(this.ipAddressTextBox, ToolTipIcon.Warning, "Reservation already exists", "A reservation already exists for this IP address. You will need to remove the existing reservation before you can add this one.", 5000, 100);
                        this.newReservation = null;
                        return;
                    }
                }

                // The dictionary already holds every stored reservation, so SaveReservations
                // writes back the full set plus the new entry. Dictionary.Add throws if the key is
                // already present.
                reservations.Add(new ClientIdentifier(HardwareType.Ethernet10Mb, this.newReservation.PhysicalAddress), this.newReservation);
                // Writes the whole dictionary, which holds every stored reservation plus the new
                // one.
                DhcpScope.SaveReservations(reservations);
                // Reload only after the save, so the service picks up the set that includes the
                // new reservation.
                DhcpScope.RaiseReservationReload();

                // The new title stays because Back is disabled on the final page.
                this.wizardTitleBar1.Text = "Reservation Added";
                this.panelHistory.Add(this.wizardStep4Panel);
                this.CurrentPanel().BringToFront();
                // The reservation is already saved at this point, so Cancel is disabled and only
                // Finish remains. Finish sits at the same spot as Next, so BringToFront puts it on
                // top, and it becomes the AcceptButton so Enter closes the dialog with OK.
                this.backButton.Enabled = false;
                this.nextButton.Enabled = false;
                this.finishButton.Enabled = true;
                this.cancelButton.Enabled = false;
                this.AcceptButton = this.finishButton;
                this.finishButton.BringToFront();
                this.finishButton.Focus();
            }

            // Back is enabled on every page after the first except the final page.
            if (this.panelHistory.Count > 0 && this.CurrentPanel() != this.wizardStep4Panel)
            {
                this.backButton.Enabled = true;
            }
        }

        /// <summary>
        /// Pops the current page and shows the one beneath it. Popping does not reset any page's
        /// controls; the Next branches rewrite the detail boxes whenever they push that page again.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            // Next was disabled when a list page opened. Leaving that page returns to the source
            // choice, where a radio button is always checked.
            if (this.CurrentPanel() == this.wizardStep2Panel || this.CurrentPanel() == this.wizardStep25Panel)
            {
                this.nextButton.Enabled = true;
            }

            // The first entry is kept so CurrentPanel always has a page to return.
            if (this.panelHistory.Count > 1)
            {
                this.panelHistory.RemoveAt(this.panelHistory.Count - 1);
            }

            this.CurrentPanel().BringToFront();

            // With a single history entry, the click leaves the page unchanged and only disables
            // Back. This happens when the wizard opened on the details page through MakeFromLease
            // and a failed Next then enabled Back.
            if (this.panelHistory.Count == 1)
            {
                this.backButton.Enabled = false;
            }
        }

        /// <summary>
        /// First checks that the text parses as an IP address, then that the address lies in the
        /// scope's range, and records any failure in the shared CancelEventArgs.
        /// </summary>
        private void ipAddressTextBox_Validating(object sender, CancelEventArgs e)
        {
            IPAddress address;
            if (!IPAddress.TryParse(this.ipAddressTextBox.Text, out address))
            {
                this.errorProvider1.SetError(this.ipAddressTextBox, "Invalid IP Address");
                e.Cancel = true;
            }
            else
            {
                // An empty string clears this box's error icon.
                this.errorProvider1.SetError(this.ipAddressTextBox, "");
            }

            DhcpScope scope = DhcpScope.LoadScope();
            // A failure already recorded in e skips the range check. This includes a physical
            // address failure when called from wizardStep3Panel_Validating. The scope is still
            // loaded in that case.
            if (!e.Cancel)
            {
                // The range test calls Common.Tools.IsAddressInRange, not this class's private
                // IsAddressInRange. address holds a parsed value here, because a TryParse failure
                // sets e.Cancel and skips this block.
                if (!Common.Tools.IsAddressInRange(scope.StartAddress, scope.EndAddress, address))
                {
                    this.messageBubble1.Show(this.ipAddressTextBox, ToolTipIcon.Error, "IP Address out of range", String.Format("The reserved IP address must fall within in the range of {0}-{1} that is being managed by this server.", scope.StartAddress.ToString(), scope.EndAddress.ToString()), 5000, 100);
                    e.Cancel = true;
                    // Returning skips the Hide below, so the out-of-range bubble stays visible.
                    return;
                }
            }

            // The range bubble is hidden only when every check above has passed.
            this.messageBubble1.Hide(this.ipAddressTextBox);
        }

        /// <summary>
        /// Unlike the IP handler, this one never reads e.Cancel before checking, so it runs its
        /// check whatever came before it, and it returns early on failure.
        /// </summary>
        private void physicalAddressTextBox_Validating(object sender, CancelEventArgs e)
        {
            PhysicalAddress physicalAddress;
            string pAddressString = this.physicalAddressTextBox.Text.ToUpper();
            pAddressString = pAddressString.Replace("-", "");

            // An empty box parses to PhysicalAddress.None, which is no address either
            if (!this.TryParse(pAddressString, out physicalAddress) || physicalAddress.Equals(PhysicalAddress.None))
            {
                this.errorProvider1.SetError(this.physicalAddressTextBox, "Invalid Physical Address");
                e.Cancel = true;
                return;
            }

            // Clears the error icon once the text parses to a non-empty address.
            this.errorProvider1.SetError(this.physicalAddressTextBox, "");
        }

        /// <summary>
        /// Parse throws on bad input. This wraps it and reports failure with PhysicalAddress.None
        /// instead.
        /// </summary>
        private bool TryParse(string physicalString, out PhysicalAddress physicalAddress)
        {
            // Any exception from Parse, not only a format error, becomes a false return.
            try
            {
                physicalAddress = PhysicalAddress.Parse(physicalString);
                return true;
            }
            catch
            {
                physicalAddress = PhysicalAddress.None;
            }

            return false;
        }

        private void wizardStep3Panel_Validating(object sender, CancelEventArgs e)
        {
            // Both handlers share one CancelEventArgs. The physical address check runs first, and
            // its result decides whether the IP range check runs.
            this.physicalAddressTextBox_Validating(sender, e);
            // The IP parse check runs even after a physical address failure, so both error icons
            // can appear at once; only the range check is skipped in that case.
            this.ipAddressTextBox_Validating(sender, e);
        }

        /// <summary>
        /// This handler is shared by both list boxes. Focusing Next lets Enter advance once an item
        /// is selected.
        /// </summary>
        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A sender that is not a ListBox leaves Next unchanged.
            ListBox lBox = sender as ListBox;
            if (lBox == null)
            {
                return;
            }

            // SelectedIndex is -1 when nothing is selected, and that disables Next.
            if (lBox.SelectedIndex >= 0)
            {
                this.nextButton.Enabled = true;
                this.nextButton.Focus();
                return;
            }

            this.nextButton.Enabled = false;
        }

        /// <summary>
        /// This handler is shared by all three radio buttons. Any checked choice allows Next.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // No branch here disables Next; the handler only re-enables it, for example after a
            // list page disabled it and the user went Back.
            if (this.newComputerRadioButton.Checked || this.existingComputerRadioButton.Checked || this.existingLeaseRadioButton.Checked)
            {
                this.nextButton.Enabled = true;
            }
        }

        /// <summary>
        /// Call this before showing the form. It returns false and shows a message when the lease's
        /// physical address is already reserved; otherwise the lease seeds the details page in
        /// Load.
        /// </summary>
        public bool MakeFromLease(DhcpLease lease)
        {
            // The check uses the reservations stored at the time of this call.
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new System.Collections.Generic.Dictionary<ClientIdentifier, DhcpReservation>();
            DhcpScope.LoadReservations(reservations);

            if (reservations.ContainsKey(new ClientIdentifier(lease.PhysicalAddress)))
            {
                WhsMessageBox.Show(this, "You will need to remove the existing reservation before you can add this one.", "Reservation Already Exists", "A reservation already exists for this physical address", WhsMessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
                return false;
            }

            // Read once in Load. Next on the details page then runs the same validation and
            // duplicate checks as on the other paths.
            this.templateLease = lease;
            return true;
        }

        /// <summary>
        /// Compares two IP addresses and returns their relative numerical
        /// values.
        /// </summary>
        /// <returns>
        /// -1 if ip1 &gt;   ip2
        /// 0 if ip1 equals ip2
        /// 1 if ip1 &lt;   ip2
        /// </returns>
        private int CompareAddresses(IPAddress ip1, IPAddress ip2)
        {
            byte[] address1 = ip1.GetAddressBytes();
            byte[] address2 = ip2.GetAddressBytes();

            for (int count = 0; count < address1.Length; count++)
            {
                if (address1[count] > address2[count])
                {
                    return -1;
                }

                if (address1[count] < address2[count])
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Checks if an address falls within a particular range.
        /// </summary>
        private bool IsAddressInRange(IPAddress start, IPAddress end, IPAddress address)
        {
            if (this.CompareAddresses(start, address) == -1)
            {
                return false;
            }

            if (this.CompareAddresses(end, address) == 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Toggles Back, Next and Cancel together with the wait cursor around a blocking call.
        /// </summary>
        private void SetButtonState(bool enabled)
        {
            this.backButton.Enabled = enabled;
            this.nextButton.Enabled = enabled;
            this.cancelButton.Enabled = enabled;

            // The cursor is set on the form, so the wait cursor shows while the pointer is over
            // this wizard.
            if (enabled)
            {
                this.Cursor = Cursors.Default;
            }
            else
            {
                this.Cursor = Cursors.WaitCursor;
            }
        }
    }
}
