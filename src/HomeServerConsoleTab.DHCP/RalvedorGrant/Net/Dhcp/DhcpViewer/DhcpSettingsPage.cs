/*
 * Shows one DHCP scope's settings in text boxes and a lease editor, saves edits back, and starts
 * the DHCP4WHS service if it is stopped. When the control loads, RefreshData reads the stored
 * scope into each control and copies every shown value into that control's Tag. The Tags then
 * serve as the baseline that ValuesChanged compares against. The Validating handlers check IP
 * syntax, range order and the lease minimum; setting e.Cancel keeps focus in the offending box and
 * shows a balloon. The public SaveScope compares Text against Tag, builds a scope from the
 * controls, writes it, raises a reload and starts the service.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Microsoft.HomeServer.Controls;
using System.Threading;
using System.Security.AccessControl;
using RalvedorGrant.Net.Dhcp.Common;
using Microsoft.Win32;
using System.ServiceProcess;
using Microsoft.HomeServer.HomeServerConsoleTab;

namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
	public class DhcpSettingsPage : UserControl
	{
		/// <summary>
		/// Owns errorProvider1, which InitializeComponent creates with this container; Dispose
		/// releases it through this field.
		/// </summary>
		private IContainer components;
		private MessageBubble messageBubble1;
		private LineBox lineBox1;
		private WizardPageTextBox domainNameTextBox;
		private Label label5;
		private Label label3;
		private WizardPageTextBox dnsServer1TextBox;
		private Label label4;
		private WizardPageTextBox subnetAddressTextBox;
		private Label label2;
		private WizardPageTextBox routerAddressTextBox;
		private Label label1;
		private Label label6;
		private WizardPageTextBox addressRangeEndTextBox;
		private Label label7;
		private WizardPageTextBox addressRangeStartTextBox;
		private Label label8;
		private WizardPageTextBox dnsServer2TextBox;
		private ErrorProvider errorProvider1;
		private LeaseTimeEditor leaseTimeEditor1;
		private Label label9;

		/// <summary>
		/// InitializeComponent must run first because it creates every control that the lines below
		/// touch.
		/// </summary>
		public DhcpSettingsPage()
		{
			InitializeComponent();
			this.lineBox1.Header.Text = "Server Configuration";
			this.lineBox1.Header.Visible = true;
			// These boxes also carry the IP-format handler wired in InitializeComponent, which
			// runs first; this range check adds to it.
			addressRangeStartTextBox.Validating += new CancelEventHandler(addressRangeTextBox_Validating);
			addressRangeEndTextBox.Validating += new CancelEventHandler(addressRangeTextBox_Validating);
		}

		/// <summary>
		/// Attached to both range boxes, it reads both boxes whatever the sender is. Editing one
		/// end against a fixed other end therefore flags the box being left.
		/// </summary>
		void addressRangeTextBox_Validating(object sender, CancelEventArgs e)
		{
			IPAddress startAddress, endAddress;
			// The range is checked only when both ends parse. Empty or malformed entries are left
			// to the IP-format handler.
			if (addressRangeStartTextBox.Text != "" && IPAddress.TryParse(addressRangeStartTextBox.Text, out startAddress) && addressRangeEndTextBox.Text != "" && IPAddress.TryParse(addressRangeEndTextBox.Text, out endAddress))
			{
				// Any result other than 1 from CompareAddresses keeps focus on the box and shows
				// the range error.
				if (Tools.CompareAddresses(startAddress, endAddress) != 1)
				{
					// The balloon is anchored to whichever range box is losing focus.
					TextBox tb = sender as TextBox;
					this.messageBubble1.Show(tb, ToolTipIcon.Error, "Bad Address Range", "Start IP Address must fall before End IP Address", 5000, 100);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Fills the controls from the stored scope when the page first loads, so the Tags hold a
		/// baseline before any edit.
		/// </summary>
		void SettingsPage_Load(object sender, EventArgs e)
		{
			RefreshData();
		}


		/// <summary>
		/// A blank box passes and clears any balloon, so optional fields such as DNS #2 may stay
		/// empty. Non-blank text that fails to parse blocks leaving the box.
		/// </summary>
		void ipAddressTextBox_Validating(object sender, CancelEventArgs e)
		{
			TextBox tb = sender as TextBox;
			IPAddress outputIp;
			if (tb.Text != "" && !IPAddress.TryParse(tb.Text, out outputIp))
			{
				this.messageBubble1.Show(tb, ToolTipIcon.Error, "Invalid IP Address", "Please enter a valid IP Address", 5000, 100);
				e.Cancel = true;
			}
			else
			{
				this.messageBubble1.Hide(tb);
			}
		}

		/// <summary>
		/// Returns true at the first control whose current value differs from the Tag set by
		/// RefreshData. Otherwise the page counts as unchanged.
		/// </summary>
		private bool ValuesChanged()
		{
			// Convert.ToString turns a null Tag into "", so an empty box with no loaded value
			// counts as unchanged.
			if (this.routerAddressTextBox.Text != Convert.ToString(this.routerAddressTextBox.Tag))
				return true;
			if (this.subnetAddressTextBox.Text != Convert.ToString(this.subnetAddressTextBox.Tag))
				return true;
			if (this.dnsServer1TextBox.Text != Convert.ToString(this.dnsServer1TextBox.Tag))
				return true;
			if (this.dnsServer2TextBox.Text != Convert.ToString(this.dnsServer2TextBox.Tag))
				return true;
			if (this.addressRangeStartTextBox.Text != Convert.ToString(this.addressRangeStartTextBox.Tag))
				return true;
			if (this.addressRangeEndTextBox.Text != Convert.ToString(this.addressRangeEndTextBox.Tag))
				return true;
			// A null Tag means no lease was loaded, and the lease is then left out of the
			// comparison.
			if (this.leaseTimeEditor1.Tag != null && ((TimeSpan)this.leaseTimeEditor1.Tag) != this.leaseTimeEditor1.LeaseTime)
				return true;
			if (this.domainNameTextBox.Text != Convert.ToString(this.domainNameTextBox.Tag))
				return true;
			return false;
		}

		/// <summary>
		/// The scope is built only from the controls, not from the scope RefreshData loaded.
		/// </summary>
		public void SaveScope()
		{
			// Each field's Tag holds the value last loaded, so an unchanged page writes nothing
			// and sends no signal.
			if (!ValuesChanged())
				return;

			DhcpScope scope = new DhcpScope();
			IPAddress outputIp;
			// The router is stored as a one-element array, the shape RefreshData reads back
			// through ips[0]. An empty or unparsable box leaves the option unset.
			if (IPAddress.TryParse(this.routerAddressTextBox.Text, out outputIp))
			{
				scope.Options[DhcpTypes.DhcpMessageOption.Router] = new IPAddress[] { outputIp };
			}

			if (IPAddress.TryParse(this.subnetAddressTextBox.Text, out outputIp))
			{
				scope.Options[DhcpTypes.DhcpMessageOption.SubnetMask] = outputIp;
			}
			else
			{
				// An unparsable or empty mask is saved as 255.0.0.0.
				scope.Options[DhcpTypes.DhcpMessageOption.SubnetMask] = IPAddress.Parse("255.0.0.0");
			}

			IPAddress output2 = null;
			outputIp = null;
			// The single | is deliberate: both TryParse calls always run, so each DNS field is
			// parsed even when the first one succeeds. A failed TryParse leaves its output null,
			// which the branches below rely on.
			if (IPAddress.TryParse(this.dnsServer1TextBox.Text, out outputIp) |
				IPAddress.TryParse(this.dnsServer2TextBox.Text, out output2))
			{
				if (outputIp != null && output2 != null)
				{
					scope.Options[DhcpTypes.DhcpMessageOption.DomainNameServers] = new IPAddress[] { outputIp, output2 };
				}
				else if (outputIp != null && output2 == null)
				{
					scope.Options[DhcpTypes.DhcpMessageOption.DomainNameServers] = new IPAddress[] { outputIp };
				}
				else if (outputIp == null && output2 != null)
				{
					scope.Options[DhcpTypes.DhcpMessageOption.DomainNameServers] = new IPAddress[] { output2 };
				}
			}
			// The pair is saved only when both ends parse. Because && short-circuits, a failed
			// start skips parsing the end, and the else branch covers that case.
			if (IPAddress.TryParse(this.addressRangeStartTextBox.Text, out outputIp) && IPAddress.TryParse(this.addressRangeEndTextBox.Text, out output2))
			{
				scope.StartAddress = outputIp;
				scope.EndAddress = output2;
			}
			else
			{
				// If either end fails to parse, both ends are saved as IPAddress.None.
				scope.StartAddress = IPAddress.None;
				scope.EndAddress = IPAddress.None;
			}

			// Leases under 8 hours are replaced by 28800 seconds. Otherwise whole seconds are
			// kept, e.g. 1 day gives 86400; fractions of a second are dropped.
			if (this.leaseTimeEditor1.LeaseTime >= new TimeSpan(8, 0, 0))
			{
				scope.Options[DhcpTypes.DhcpMessageOption.IPAddressLeaseTime] = (uint)this.leaseTimeEditor1.LeaseTime.TotalSeconds;
			}
			else
			{
				scope.Options[DhcpTypes.DhcpMessageOption.IPAddressLeaseTime] = (uint)28800; //8 hours
			}

			// The domain option is written only when the box has text.
			if (this.domainNameTextBox.Text != null && this.domainNameTextBox.Text != "")
			{
				scope.Options[DhcpTypes.DhcpMessageOption.DomainName] = this.domainNameTextBox.Text;
			}
			// The write comes before the reload signal and the service start. If SaveScope throws,
			// neither of them happens.
			DhcpScope.SaveScope(scope);
			// Signal the service that the scope data is changed
			DhcpScope.RaiseScopeReload();
			StartServiceIfNotStarted();
		}

		/// <summary>
		/// Acts only when the service status is Stopped; a running or pending service is left as it
		/// is. After starting it, the service's start mode is raised from manual to automatic, and
		/// any other mode is left unchanged.
		/// </summary>
		private static void StartServiceIfNotStarted()
		{
			ServiceController sc = new ServiceController("DHCP4WHS");
			// Any failure reading status, starting the service or writing the registry is
			// swallowed, so saving the scope never fails because of the service.
			if (sc != null)
			{
				try
				{
					if (sc.Status == ServiceControllerStatus.Stopped)
					{
						sc.Start();
						// Opening the key for writing can throw without enough rights, and the
						// empty catch absorbs that. A missing key returns null and ends the method
						// after the service has already been started.
						using (RegistryKey srvKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\DHCP4WHS", true))
						{
							if (srvKey == null)
							{
								return;
							}
							// In the service's registry key, a Start value of 3 means manual start
							// and 2 means automatic. -1 marks a missing value.
							int currentStartMode = (int)srvKey.GetValue("Start", -1);
							if (currentStartMode == -1)
							{
								return;
							}
							// Manual
							if (currentStartMode == 3)
							{
								// Automatic
								srvKey.SetValue("Start", 2);
							}
						}
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					// Runs on every path, including the early returns inside the using block, so
					// the controller is always released.
					sc.Dispose();
				}
			}
		}

		/// <summary>
		/// Example: 7:59:00 gives 7.98 hours and is rejected, while 8:00:00 passes. With no saved
		/// scope the editor starts at zero and fails here until a lease is entered.
		/// </summary>
		private void leaseTimeEditor1_Validating(object sender, CancelEventArgs e)
		{
			// This bound matches the 8-hour floor applied when saving.
			if (leaseTimeEditor1.LeaseTime.TotalHours < 8)
			{
				this.messageBubble1.Show(leaseTimeEditor1, ToolTipIcon.Error, "Lease Time Too Short", "You must enter a lease time that is greater than 8 hours", 5000, 100);
				e.Cancel = true;
			}
			else
			{
				this.messageBubble1.Hide(leaseTimeEditor1);
			}
		}
		/// <summary>
		/// Each control's text and Tag are set together, so ValuesChanged reports no change right
		/// after a load. When a scope exists, any option it lacks leaves that control's previous
		/// text and Tag in place.
		/// </summary>
		public void RefreshData()
		{
			// With no saved scope, every field and its Tag is cleared and the lease is set to
			// zero, so change detection compares against empty values.
			if (!DhcpScope.ScopeExists())
			{
				this.routerAddressTextBox.Tag = this.routerAddressTextBox.Text = "";
				this.subnetAddressTextBox.Tag = this.subnetAddressTextBox.Text = "";
				this.dnsServer1TextBox.Tag = this.dnsServer1TextBox.Text = "";
				this.dnsServer2TextBox.Tag = this.dnsServer2TextBox.Text = "";
				this.addressRangeStartTextBox.Tag = this.addressRangeStartTextBox.Text = "";
				this.addressRangeEndTextBox.Tag = this.addressRangeEndTextBox.Text = "";
				// The TimeSpan is boxed into Tag here, and ValuesChanged unboxes it for its
				// comparison.
				this.leaseTimeEditor1.Tag = this.leaseTimeEditor1.LeaseTime = new TimeSpan(0, 0, 0, 0);
				this.domainNameTextBox.Tag = this.domainNameTextBox.Text = "";
				return;
			}
			DhcpScope scope = DhcpScope.LoadScope();

			if (scope.Options.ContainsKey(DhcpTypes.DhcpMessageOption.Router))
			{
				IPAddress[] ips = scope.Options[DhcpTypes.DhcpMessageOption.Router] as IPAddress[];
				if (ips != null)
				{
					if (ips.Length > 0)
					{
						this.routerAddressTextBox.Tag = this.routerAddressTextBox.Text = ips[0].ToString();
					}
				}
			}

			if (scope.Options.ContainsKey(DhcpTypes.DhcpMessageOption.SubnetMask))
			{
				IPAddress ip = scope.Options[DhcpTypes.DhcpMessageOption.SubnetMask] as IPAddress;
				if (ip != null)
				{
					this.subnetAddressTextBox.Tag = this.subnetAddressTextBox.Text = ip.ToString();
				}
			}

			if (scope.Options.ContainsKey(DhcpTypes.DhcpMessageOption.DomainNameServers))
			{
				IPAddress[] ips = scope.Options[DhcpTypes.DhcpMessageOption.DomainNameServers] as IPAddress[];
				if (ips != null)
				{
					if (ips.Length > 0)
					{
						this.dnsServer1TextBox.Tag = this.dnsServer1TextBox.Text = ips[0].ToString();
					}
					if (ips.Length > 1)
					{
						this.dnsServer2TextBox.Tag = this.dnsServer2TextBox.Text = ips[1].ToString();
					}
				}
			}
			// Start and end are always shown, so a range saved as IPAddress.None comes back as
			// that address's text.
			this.addressRangeStartTextBox.Tag = this.addressRangeStartTextBox.Text = scope.StartAddress.ToString();
			this.addressRangeEndTextBox.Tag = this.addressRangeEndTextBox.Text = scope.EndAddress.ToString();

			if (scope.Options.ContainsKey(DhcpTypes.DhcpMessageOption.IPAddressLeaseTime))
			{
				// The unboxing cast needs the option to hold a uint, which is the type SaveScope
				// writes.
				uint leaseTime = (uint)(scope.Options[DhcpTypes.DhcpMessageOption.IPAddressLeaseTime]);
				// The stored lease is in seconds, e.g. 28800 becomes 8:00:00.
				TimeSpan t = new TimeSpan(0, 0, (int)leaseTime);
				this.leaseTimeEditor1.Tag = this.leaseTimeEditor1.LeaseTime = t;
			}
			if (scope.Options.ContainsKey(DhcpTypes.DhcpMessageOption.DomainName))
			{
				// Whatever object is stored is shown through its ToString.
				string domain = scope.Options[DhcpTypes.DhcpMessageOption.DomainName].ToString();
				this.domainNameTextBox.Tag = this.domainNameTextBox.Text = domain;
			}
		}

		/// <summary>
		/// Passes through to the base property; each assigned color is also written to debug
		/// output, e.g. "BackColor: Color [White]".
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				System.Diagnostics.Debug.WriteLine("BackColor: " + value.ToString());
			}
		}

		/// <summary>
		/// The components container is disposed only on an explicit dispose, not from a finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and wires ipAddressTextBox_Validating to all six IP boxes but not to
		/// the domain box. The lease editor gets its own handler, and Load is wired to
		/// SettingsPage_Load. Tab order runs range start, range end, subnet, router, DNS #1, DNS
		/// #2, lease, domain.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.messageBubble1 = new MessageBubble();
			this.lineBox1 = new LineBox();
			this.label7 = new Label();
			this.addressRangeEndTextBox = new WizardPageTextBox();
			this.subnetAddressTextBox = new WizardPageTextBox();
			this.routerAddressTextBox = new WizardPageTextBox();
			this.label2 = new Label();
			this.dnsServer1TextBox = new WizardPageTextBox();
			this.label1 = new Label();
			this.label4 = new Label();
			this.label3 = new Label();
			this.label6 = new Label();
			this.domainNameTextBox = new WizardPageTextBox();
			this.dnsServer2TextBox = new WizardPageTextBox();
			this.label5 = new Label();
			this.label9 = new Label();
			this.addressRangeStartTextBox = new WizardPageTextBox();
			this.label8 = new Label();
			this.leaseTimeEditor1 = new LeaseTimeEditor();
			this.errorProvider1 = new ErrorProvider(this.components);
			this.lineBox1.SuspendLayout();
			((ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// messageBubble1
			// 
			this.messageBubble1.Active = false;
			this.messageBubble1.AutoPopDelay = int.MaxValue;
			this.messageBubble1.InitialDelay = 500;
			this.messageBubble1.IsBalloon = true;
			this.messageBubble1.ReshowDelay = 100;
			// 
			// lineBox1
			// 
			this.lineBox1.Controls.Add(this.label7);
			this.lineBox1.Controls.Add(this.addressRangeEndTextBox);
			this.lineBox1.Controls.Add(this.subnetAddressTextBox);
			this.lineBox1.Controls.Add(this.routerAddressTextBox);
			this.lineBox1.Controls.Add(this.label2);
			this.lineBox1.Controls.Add(this.dnsServer1TextBox);
			this.lineBox1.Controls.Add(this.label1);
			this.lineBox1.Controls.Add(this.label4);
			this.lineBox1.Controls.Add(this.label3);
			this.lineBox1.Controls.Add(this.label6);
			this.lineBox1.Controls.Add(this.domainNameTextBox);
			this.lineBox1.Controls.Add(this.dnsServer2TextBox);
			this.lineBox1.Controls.Add(this.label5);
			this.lineBox1.Controls.Add(this.addressRangeStartTextBox);
			this.lineBox1.Controls.Add(this.label8);
			this.lineBox1.Controls.Add(this.label9);
			this.lineBox1.Controls.Add(this.leaseTimeEditor1);
			this.lineBox1.Location = new Point(3, 3);
			this.lineBox1.Name = "lineBox1";
			this.lineBox1.Size = new Size(392, 362);
			this.lineBox1.TabIndex = 0;
			// 
			// label7
			// 
			this.label7.ImageAlign = ContentAlignment.MiddleRight;
			this.label7.Location = new Point(7, 47);
			this.label7.Name = "label7";
			this.label7.Size = new Size(125, 20);
			this.label7.TabIndex = 26;
			this.label7.Text = "Address Range End:";
			this.label7.TextAlign = ContentAlignment.MiddleRight;
			// 
			// addressRangeEndTextBox
			// 
			this.addressRangeEndTextBox.BorderStyle = BorderStyle.FixedSingle;
			this.addressRangeEndTextBox.Font = new Font("Tahoma", 8F);
			this.addressRangeEndTextBox.ForeColor = Color.FromArgb(64, 64, 64);
			this.addressRangeEndTextBox.Location = new Point(138, 45);
			this.addressRangeEndTextBox.Name = "addressRangeEndTextBox";
			this.addressRangeEndTextBox.Size = new Size(113, 20);
			this.addressRangeEndTextBox.TabIndex = 1;
			this.addressRangeEndTextBox.Validating += new CancelEventHandler(this.ipAddressTextBox_Validating);
			// 
			// subnetAddressTextBox
			// 
			this.subnetAddressTextBox.BorderStyle = BorderStyle.FixedSingle;
			this.subnetAddressTextBox.Font = new Font("Tahoma", 8F);
			this.subnetAddressTextBox.ForeColor = Color.FromArgb(64, 64, 64);
			this.subnetAddressTextBox.Location = new Point(138, 71);
			this.subnetAddressTextBox.Name = "subnetAddressTextBox";
			this.subnetAddressTextBox.Size = new Size(113, 20);
			this.subnetAddressTextBox.TabIndex = 2;
			this.subnetAddressTextBox.Validating += new CancelEventHandler(this.ipAddressTextBox_Validating);
			// 
			// routerAddressTextBox
			// 
			this.routerAddressTextBox.BorderStyle = BorderStyle.FixedSingle;
			this.routerAddressTextBox.Font = new Font("Tahoma", 8F);
			this.routerAddressTextBox.ForeColor = Color.FromArgb(64, 64, 64);
			this.routerAddressTextBox.Location = new Point(138, 97);
			this.routerAddressTextBox.Name = "routerAddressTextBox";
			this.routerAddressTextBox.Size = new Size(113, 20);
			this.routerAddressTextBox.TabIndex = 3;
			this.routerAddressTextBox.Validating += new CancelEventHandler(this.ipAddressTextBox_Validating);
			// 
			// label2
			// 
			this.label2.ImageAlign = ContentAlignment.MiddleRight;
			this.label2.Location = new Point(7, 73);
			this.label2.Name = "label2";
			this.label2.Size = new Size(125, 20);
			this.label2.TabIndex = 18;
			this.label2.Text = "Subnet Mask:";
			this.label2.TextAlign = ContentAlignment.MiddleRight;
			// 
			// dnsServer1TextBox
			// 
			this.dnsServer1TextBox.BorderStyle = BorderStyle.FixedSingle;
			this.dnsServer1TextBox.Font = new Font("Tahoma", 8F);
			this.dnsServer1TextBox.ForeColor = Color.FromArgb(64, 64, 64);
			this.dnsServer1TextBox.Location = new Point(138, 123);
			this.dnsServer1TextBox.Name = "dnsServer1TextBox";
			this.dnsServer1TextBox.Size = new Size(113, 20);
			this.dnsServer1TextBox.TabIndex = 4;
			this.dnsServer1TextBox.Validating += new CancelEventHandler(this.ipAddressTextBox_Validating);
			// 
			// label1
			// 
			this.label1.ImageAlign = ContentAlignment.MiddleRight;
			this.label1.Location = new Point(7, 99);
			this.label1.Name = "label1";
			this.label1.Size = new Size(125, 20);
			this.label1.TabIndex = 16;
			this.label1.Text = "Default Gateway:";
			this.label1.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			this.label4.ImageAlign = ContentAlignment.MiddleRight;
			this.label4.Location = new Point(7, 125);
			this.label4.Name = "label4";
			this.label4.Size = new Size(125, 20);
			this.label4.TabIndex = 20;
			this.label4.Text = "DNS Server #1:";
			this.label4.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.ImageAlign = ContentAlignment.MiddleRight;
			this.label3.Location = new Point(7, 151);
			this.label3.Name = "label3";
			this.label3.Size = new Size(125, 20);
			this.label3.TabIndex = 22;
			this.label3.Text = "DNS Server #2:";
			this.label3.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			this.label6.ImageAlign = ContentAlignment.MiddleRight;
			this.label6.Location = new Point(7, 175);
			this.label6.Name = "label6";
			this.label6.Size = new Size(125, 20);
			this.label6.TabIndex = 28;
			this.label6.Text = "Lease Time:";
			this.label6.TextAlign = ContentAlignment.MiddleRight;
			// 
			// domainNameTextBox
			// 
			this.domainNameTextBox.BorderStyle = BorderStyle.FixedSingle;
			this.domainNameTextBox.Font = new Font("Tahoma", 8F);
			this.domainNameTextBox.ForeColor = Color.FromArgb(64, 64, 64);
			this.domainNameTextBox.Location = new Point(138, 201);
			this.domainNameTextBox.Name = "domainNameTextBox";
			this.domainNameTextBox.Size = new Size(246, 20);
			this.domainNameTextBox.TabIndex = 7;
			// 
			// dnsServer2TextBox
			// 
			this.dnsServer2TextBox.BorderStyle = BorderStyle.FixedSingle;
			this.dnsServer2TextBox.Font = new Font("Tahoma", 8F);
			this.dnsServer2TextBox.ForeColor = Color.FromArgb(64, 64, 64);
			this.dnsServer2TextBox.Location = new Point(138, 149);
			this.dnsServer2TextBox.Name = "dnsServer2TextBox";
			this.dnsServer2TextBox.Size = new Size(113, 20);
			this.dnsServer2TextBox.TabIndex = 5;
			this.dnsServer2TextBox.Validating += new CancelEventHandler(this.ipAddressTextBox_Validating);
			// 
			// label5
			// 
			this.label5.ImageAlign = ContentAlignment.MiddleRight;
			this.label5.Location = new Point(7, 201);
			this.label5.Name = "label5";
			this.label5.Size = new Size(125, 20);
			this.label5.TabIndex = 30;
			this.label5.Text = "Domain Name:";
			this.label5.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label9
			// 
			this.label9.Location = new Point(38, 279);
			this.label9.Name = "label9";
			this.label9.Size = new Size(346, 44);
			this.label9.TabIndex = 31;
			this.label9.Text = "Note: Changing the above settings after first configured and leases and reservations already exist can lead to IP addresses outside of the scope of responsibility of this server being issued.";
			// 
			// addressRangeStartTextBox
			// 
			this.addressRangeStartTextBox.BorderStyle = BorderStyle.FixedSingle;
			this.addressRangeStartTextBox.Font = new Font("Tahoma", 8F);
			this.addressRangeStartTextBox.ForeColor = Color.FromArgb(64, 64, 64);
			this.addressRangeStartTextBox.Location = new Point(138, 19);
			this.addressRangeStartTextBox.Name = "addressRangeStartTextBox";
			this.addressRangeStartTextBox.Size = new Size(113, 20);
			this.addressRangeStartTextBox.TabIndex = 0;
			this.addressRangeStartTextBox.Validating += new CancelEventHandler(this.ipAddressTextBox_Validating);
			// 
			// label8
			// 
			this.label8.ImageAlign = ContentAlignment.MiddleRight;
			this.label8.Location = new Point(4, 19);
			this.label8.Name = "label8";
			this.label8.Size = new Size(128, 20);
			this.label8.TabIndex = 24;
			this.label8.Text = "Address Range Start:";
			this.label8.TextAlign = ContentAlignment.MiddleRight;
			// 
			// leaseTimeEditor1
			// 
			this.leaseTimeEditor1.LeaseTime = TimeSpan.Parse("00:00:00");
			this.leaseTimeEditor1.Location = new Point(138, 175);
			this.leaseTimeEditor1.Name = "leaseTimeEditor1";
			this.leaseTimeEditor1.Size = new Size(246, 20);
			this.leaseTimeEditor1.TabIndex = 6;
			this.leaseTimeEditor1.Validating += new CancelEventHandler(this.leaseTimeEditor1_Validating);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// DhcpSettingsPage
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.lineBox1);
			this.Name = "DhcpSettingsPage";
			this.Size = new Size(398, 419);
			this.Load += new EventHandler(this.SettingsPage_Load);
			this.lineBox1.ResumeLayout(false);
			this.lineBox1.PerformLayout();
			((ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
