using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HomeServerConsole;
using Microsoft.HomeServer.Controls;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using RalvedorGrant.Net.Dhcp.DhcpViewer;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    /// <summary>
    /// The DHCP tab in the stand-in console.
    /// </summary>
    public class DhcpTabTests
    {
        static readonly DateTime Expires = DateTime.Today.AddDays(2).AddHours(3);

        static void SaveLeasesAndReservation()
        {
            SaveScope();
            Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
            leases.Add(new ClientIdentifier(Mac("00AABBCC0001")), new DhcpLease(Mac("00AABBCC0001"), Ip("192.168.50.11"), Expires, "desktop", "den"));
            leases.Add(new ClientIdentifier(Mac("00AABBCC0002")), new DhcpLease(Mac("00AABBCC0002"), Ip("192.168.50.12"), Expires, "laptop", "kitchen"));
            foreach (DhcpLease lease in leases.Values)
                lease.LeaseState = LeaseState.Active;
            DhcpScope.SaveLeases(leases);
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
            reservations.Add(new ClientIdentifier(Mac("00AABBCC0009")), new DhcpReservation(Mac("00AABBCC0009"), Ip("192.168.50.20"), "printer", "office"));
            DhcpScope.SaveReservations(reservations);
        }

        internal static ToolStripItem ToolBarButton(Control console, string text)
        {
            return Ui.Find<ConsoleToolBar>(console).Items.Cast<ToolStripItem>().Single(item => item.Text == text);
        }

        internal static string[] Rows(Control console)
        {
            return Ui.Find<FancyListView>(console).Items.Cast<ListViewItem>()
                .Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        static void Select(Control console, string name)
        {
            Ui.Find<FancyListView>(console).Items.Cast<ListViewItem>().Single(item => item.Text == name).Selected = true;
        }

        static ToolStripItem ViewMenu(Control console, string text)
        {
            DhcpConsoleViewer viewer = Ui.Find<DhcpConsoleViewer>(console);
            RightClickMenu menu = (RightClickMenu)typeof(DhcpConsoleViewer).GetField("rightClickMenu1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(viewer);
            return menu.Items.Cast<ToolStripItem>().Single(item => item.Text == text);
        }

        [Fact]
        public void TabOpensOnTheLeasesAndSwitchesBetweenViews()
        {
            SaveLeasesAndReservation();
            string[] leases = {
                "desktop|den|192.168.50.11|00AABBCC0001|" + Expires,
                "laptop|kitchen|192.168.50.12|00AABBCC0002|" + Expires };
            string[] reservations = { "printer|office|192.168.50.20|00AABBCC0009" };
            Ui.Run(() =>
            {
                using (ConsoleForm console = Ui.OpenConsole())
                {
                    Assert.Equal(leases, Rows(console));
                    Assert.False(ToolBarButton(console, "&Add").Enabled);

                    ToolBarButton(console, "R&eservations").PerformClick();
                    Assert.Equal(reservations, Rows(console));
                    Assert.True(ToolBarButton(console, "&Add").Enabled);

                    ToolBarButton(console, "&Leases").PerformClick();
                    Assert.Equal(leases, Rows(console));
                    ViewMenu(console, "&Reservations").PerformClick();
                    Assert.Equal(reservations, Rows(console));
                    ViewMenu(console, "&Leases").PerformClick();
                    Assert.Equal(leases, Rows(console));

                    ToolBarButton(console, "R&eservations").PerformClick();
                    DhcpScope.DeleteScope();
                    SaveLeasesAndReservation();
                    Dictionary<ClientIdentifier, DhcpReservation> stored = StoredReservations();
                    stored.Add(new ClientIdentifier(Mac("00AABBCC000A")), new DhcpReservation(Mac("00AABBCC000A"), Ip("192.168.50.19"), "nas", ""));
                    DhcpScope.SaveReservations(stored);
                    Ui.Find<DhcpConsoleViewer>(console).RefreshData();
                    Assert.Equal(new[] { "nas||192.168.50.19|00AABBCC000A", reservations[0] }, Rows(console));
                }
            });
        }

        [Fact]
        public void WithoutScopeTheWarningShowsAndAddAndRemoveStayDisabled()
        {
            DhcpScope.DeleteScope();
            int warnings = 0;
            Ui.Run(() =>
            {
                Ui.WhenShown<NoScopeWarningDialog>(dialog => { warnings++; Ui.Click(dialog, "OK"); });
                using (ConsoleForm console = Ui.OpenConsole())
                {
                    Assert.Equal(1, warnings);
                    Ui.WhenShown<NoScopeWarningDialog>(dialog => { warnings++; Ui.Click(dialog, "OK"); });
                    ToolBarButton(console, "R&eservations").PerformClick();

                    Assert.Equal(2, warnings);
                    Assert.Empty(Rows(console));
                    Assert.False(ToolBarButton(console, "&Add").Enabled);
                    Assert.False(ToolBarButton(console, "&Remove").Enabled);
                }
            });
        }

        [Fact]
        public void RemoveAsksFirstAndDeletesOnFinish()
        {
            SaveLeasesAndReservation();
            Ui.Run(() =>
            {
                using (ConsoleForm console = Ui.OpenConsole())
                {
                    Select(console, "laptop");
                    Assert.True(ToolBarButton(console, "&Remove").Enabled);
                    Ui.WhenShown<WhsMessageBox>(box => Ui.Click(box, "Cancel"));
                    ToolBarButton(console, "&Remove").PerformClick();
                    Assert.Equal(2, Rows(console).Length);
                    Assert.Equal(2, StoredLeases().Count);

                    Select(console, "laptop");
                    Ui.WhenShown<WhsMessageBox>(box => Ui.Click(box, "Finish"));
                    ToolBarButton(console, "&Remove").PerformClick();
                    Assert.Equal("desktop", Assert.Single(Rows(console)).Split('|')[0]);
                    Assert.Equal("desktop", Assert.Single(StoredLeases().Values).Name);

                    ToolBarButton(console, "R&eservations").PerformClick();
                    Select(console, "printer");
                    Ui.WhenShown<WhsMessageBox>(box => Ui.Click(box, "Finish"));
                    ToolBarButton(console, "&Remove").PerformClick();
                    Assert.Empty(Rows(console));
                    Assert.Empty(StoredReservations());
                }
            });
        }

        [Fact]
        public void LeasesContextMenuDeleteRemovesTheSelectedLease()
        {
            SaveLeasesAndReservation();
            Ui.Run(() =>
            {
                using (ConsoleForm console = Ui.OpenConsole())
                {
                    Select(console, "desktop");
                    ContextMenuStrip menu = Ui.Find<FancyListView>(console).ContextMenuStrip;
                    Ui.WhenShown<WhsMessageBox>(box => Ui.Click(box, "Finish"));
                    menu.Items.Cast<ToolStripItem>().Single(item => item.Text == "&Delete").PerformClick();

                    Assert.Equal("laptop", Assert.Single(Rows(console)).Split('|')[0]);
                    Assert.Equal("laptop", Assert.Single(StoredLeases().Values).Name);
                }
            });
        }
    }
}
