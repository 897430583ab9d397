/*
 * Drives the DHCP settings page in the console's Settings window through the Ui helpers. The tests
 * check that fields show the saved scope, that leaving a bad field keeps the focus and sets a
 * bubble title, and that OK with no edits writes nothing. SettingsCommitTests joins the
 * listening-server collection to check that OK saves the edits and that the shared server reloads
 * them.
 */
using System;
using System.Windows.Forms;
using HomeServerConsole;
using Microsoft.HomeServer.Controls;
using Microsoft.HomeServer.HomeServerConsoleTab;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using RalvedorGrant.Net.Dhcp.DhcpViewer;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    /// <summary>
    /// The settings tab in the stand-in console's Settings window.
    /// </summary>
    public class SettingsTabTests
    {
        /// <summary>
        /// Opens the console's Settings window and hands it to work; the window is left open for
        /// work to close.
        /// </summary>
        internal static void InSettings(Action<SettingsForm> work)
        {
            // The WhenShown handler is registered before the Settings click, so the work runs once
            // the window appears. The shown flag fails the test if it never did.
            Ui.Run(() =>
            {
                using (ConsoleForm console = Ui.OpenConsole())
                {
                    bool shown = false;
                    Ui.WhenShown<SettingsForm>(settings => { shown = true; work(settings); });
                    Ui.Click(console, "Settings");
                    Assert.True(shown);
                }
            });
        }

        internal static string Field(Control settings, string name)
        {
            // Returns the Text of the control found by name under settings.
            return Ui.Named<Control>(settings, name).Text;
        }

        /// <summary>
        /// Types text into a field and moves the focus on, as a user does; returns the bubble's
        /// title, or null when the field was accepted.
        /// </summary>
        static string Enter(SettingsForm settings, string name, string text)
        {
            // Focus comes first so that moving it away in Leave runs the field's validation.
            Control field = Ui.Named<Control>(settings, name);
            field.Focus();
            field.Text = text;
            return Leave(settings, field);
        }

        static string Leave(SettingsForm settings, Control field)
        {
            // Reads the page's private messageBubble1 field by reflection and clears its title.
            // Any title found afterwards then comes from this validation.
            MessageBubble bubble = (MessageBubble)typeof(DhcpSettingsPage).GetField("messageBubble1", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(Ui.Find<DhcpSettingsPage>(settings));
            bubble.ToolTipTitle = null;
            // If focus reaches domainNameTextBox, the field let it go and counts as accepted;
            // otherwise the bubble title set by the refusal is returned.
            Ui.Named<Control>(settings, "domainNameTextBox").Focus();
            return Ui.Named<Control>(settings, "domainNameTextBox").Focused ? null : bubble.ToolTipTitle;
        }

        [Fact]
        public void SettingsTabShowsTheSavedScope()
        {
            SaveScope();
            InSettings(settings =>
            {
                Assert.Equal("192.168.50.10", Field(settings, "addressRangeStartTextBox"));
                Assert.Equal("192.168.50.20", Field(settings, "addressRangeEndTextBox"));
                Assert.Equal("255.255.255.0", Field(settings, "subnetAddressTextBox"));
                Assert.Equal("192.168.50.1", Field(settings, "routerAddressTextBox"));
                Assert.Equal("192.168.50.2", Field(settings, "dnsServer1TextBox"));
                Assert.Equal("192.168.50.3", Field(settings, "dnsServer2TextBox"));
                // The stored 86400 seconds shows as one day.
                Assert.Equal(TimeSpan.FromDays(1), Ui.Find<LeaseTimeEditor>(settings).LeaseTime);
                Assert.Equal("home.test", Field(settings, "domainNameTextBox"));
                bool boxShown = false;
                // Changing the page's BackColor must not open any form; disposing the WhenShown
                // result ends the watch.
                using (Ui.WhenShown<Form>(box => { boxShown = true; box.Close(); }))
                    Ui.Find<DhcpSettingsPage>(settings).BackColor = System.Drawing.Color.White;
                Assert.False(boxShown);
                // Cancel closes the window, which InSettings leaves to the work.
                Ui.Click(settings, "Cancel");
            });
        }

        [Fact]
        public void SettingsTabRefusesBadAddressesRangesAndShortLeases()
        {
            SaveScope();
            InSettings(settings =>
            {
                // An octet of 300 is refused, and an ordinary address in the same field is
                // accepted.
                Assert.Equal("Invalid IP Address", Enter(settings, "routerAddressTextBox", "192.168.50.300"));
                Assert.Null(Enter(settings, "routerAddressTextBox", "192.168.50.254"));
                // With start at .10, an end of .5 or .10 is refused and .11 is accepted, so the
                // end must lie strictly above the start.
                Assert.Equal("Bad Address Range", Enter(settings, "addressRangeEndTextBox", "192.168.50.5"));
                Assert.Equal("Bad Address Range", Enter(settings, "addressRangeEndTextBox", "192.168.50.10"));
                Assert.Null(Enter(settings, "addressRangeEndTextBox", "192.168.50.11"));

                LeaseTimeEditor lease = Ui.Find<LeaseTimeEditor>(settings);
                lease.Focus();
                // 7:59 is refused and 8:00 accepted, so eight hours is the shortest lease the
                // editor takes.
                lease.LeaseTime = new TimeSpan(7, 59, 0);
                Assert.Equal("Lease Time Too Short", Leave(settings, lease));
                lease.LeaseTime = new TimeSpan(8, 0, 0);
                Assert.Null(Leave(settings, lease));
                Ui.Click(settings, "Cancel");
            });
        }
        [Fact]
        public void OkWithNothingChangedWritesNothing()
        {
            SaveScope();
            InSettings(settings =>
            {
                // Moves the stored end to .15 while the window still shows .20. OK without edits
                // must leave .15 in place, as the check after the window closes shows.
                DhcpScope changedMeanwhile = DhcpScope.LoadScope();
                changedMeanwhile.EndAddress = Ip("192.168.50.15");
                DhcpScope.SaveScope(changedMeanwhile);
                Ui.Click(settings, "OK");
                Assert.Equal(DialogResult.OK, settings.DialogResult);
            });

            Assert.Equal(Ip("192.168.50.15"), DhcpScope.LoadScope().EndAddress);
        }
    }

    [Collection("Listening server")]
    public class SettingsCommitTests
    {
        /// <summary>
        /// The same fixture instance that ListeningServerTests receives, so this server is the one
        /// already listening.
        /// </summary>
        readonly ListeningServerFixture fixture;

        public SettingsCommitTests(ListeningServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void OkSavesTheChangesAndTheListeningServerReloadsThem()
        {
            SettingsTabTests.InSettings(settings =>
            {
                Ui.Named<Control>(settings, "addressRangeEndTextBox").Text = "192.168.50.40";
                Ui.Named<Control>(settings, "subnetAddressTextBox").Text = "";
                Ui.Named<Control>(settings, "domainNameTextBox").Text = "lan.test";
                Ui.Click(settings, "OK");
                Assert.Equal(DialogResult.OK, settings.DialogResult);
            });

            DhcpScope saved = DhcpScope.LoadScope();
            Assert.Equal(Ip("192.168.50.40"), saved.EndAddress);
            Assert.Equal(Ip("255.0.0.0"), saved.Options[DhcpMessageOption.SubnetMask]);
            Assert.Equal("lan.test", saved.Options[DhcpMessageOption.DomainName]);
            // The lease time was not edited, so it stays at the one-day value.
            Assert.Equal(86400u, saved.Options[DhcpMessageOption.IPAddressLeaseTime]);
            // The shared server must show the new end within five seconds, and then the new domain
            // name.
            Assert.True(Within(5, () => Ip("192.168.50.40").Equals(fixture.Server.Scope.EndAddress)));
            Assert.Equal("lan.test", fixture.Server.Scope.Options[DhcpMessageOption.DomainName]);
        }
    }
}
