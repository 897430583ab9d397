// Stand-in for the Windows Home Server console, which can't be had here. It does the console's part
// for the DHCP plug-in and no more: creates the two extenders with its IConsoleServices, shows the
// DHCP tab, and a Settings window holding the settings tab whose OK commits it.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.HomeServer.Extensibility;
using Microsoft.HomeServer.HomeServerConsoleTab.DHCP;

namespace HomeServerConsole
{
    public class ConsoleForm : Form, IConsoleServices
    {
        private readonly HomeServerTabExtender dhcpTab;
        private readonly HomeServerSettingsExtender settingsTab;
        private readonly SettingsForm settingsForm;

        public ConsoleForm()
        {
            this.Text = "Windows Home Server Console";
            this.ClientSize = new Size(740, 470);

            this.dhcpTab = new HomeServerTabExtender(728, 408, this);
            this.settingsTab = new HomeServerSettingsExtender(398, 419, this);
            this.settingsForm = new SettingsForm(this.settingsTab);

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add(TabPage(this.dhcpTab));
            this.Controls.Add(tabs);

            Button settingsButton = new Button();
            settingsButton.Text = "Settings";
            settingsButton.Dock = DockStyle.Top;
            settingsButton.Click += delegate { this.OpenSettings(this.settingsTab.SettingsGuid); };
            this.Controls.Add(settingsButton);
        }

        internal static TabPage TabPage(ITabExtender tab)
        {
            TabPage page = new TabPage(tab.TabText);
            tab.TabControl.Dock = DockStyle.Fill;
            page.Controls.Add(tab.TabControl);
            return page;
        }

        public void OpenSettings(Guid settingsGuid)
        {
            if (settingsGuid == this.settingsTab.SettingsGuid)
            {
                this.settingsTab.Refresh();
                this.settingsForm.ShowDialog(this);
            }
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new ConsoleForm());
        }
    }

    /// <summary>
    /// The console's Settings window: OK commits the settings tab, Cancel leaves it.
    /// </summary>
    public class SettingsForm : Form
    {
        private readonly ISettingsExtender settingsTab;

        public SettingsForm(ISettingsExtender settingsTab)
        {
            this.settingsTab = settingsTab;
            this.Text = "Windows Home Server Settings";
            this.ClientSize = new Size(420, 500);
            this.StartPosition = FormStartPosition.CenterParent;

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add(ConsoleForm.TabPage(settingsTab));
            this.Controls.Add(tabs);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 34;
            this.Controls.Add(buttons);

            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.CausesValidation = false;
            buttons.Controls.Add(cancelButton);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.Click += delegate
            {
                if (this.settingsTab.Commit())
                {
                    this.DialogResult = DialogResult.OK;
                }
            };
            buttons.Controls.Add(okButton);

            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }
    }
}
