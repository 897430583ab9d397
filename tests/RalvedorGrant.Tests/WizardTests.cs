using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using HomeServerConsole;
using Microsoft.HomeServer.Controls;
using Microsoft.Win32;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using RalvedorGrant.Net.Dhcp.DhcpViewer;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    /// <summary>
    /// The add-reservation wizard, opened from the stand-in console's DHCP tab.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// Registry key whose subkeys the existing-computer page lists; the ARP test clears the
        /// whole tree before and after writing its computers.
        /// </summary>
        const string ClientsKey = @"SOFTWARE\Microsoft\Windows Home Server\Transport\Clients";

        static void SaveReservation(string mac, string ip)
        {
            // Adds to what is already stored rather than replacing it, so Dictionary.Add throws if
            // that MAC is already reserved.
            Dictionary<ClientIdentifier, DhcpReservation> reservations = StoredReservations();
            reservations.Add(new ClientIdentifier(Mac(mac)), new DhcpReservation(Mac(mac), Ip(ip), "reserved", ""));
            DhcpScope.SaveReservations(reservations);
        }

        /// <summary>
        /// Opens the wizard with Add on the reservations view and hands it to work, which closes it.
        /// </summary>
        internal static void InWizard(Action<AddReservationWizard> work, Action<ConsoleForm> afterwards = null)
        {
            // Ui.Run rethrows on the test thread anything work throws on the UI thread, including
            // failed asserts.
            Ui.Run(() =>
            {
                using (ConsoleForm console = Ui.OpenConsole())
                {
                    // Switches to the reservations view first, so that Add on the toolbar opens
                    // this wizard.
                    DhcpTabTests.ToolBarButton(console, "R&eservations").PerformClick();
                    bool shown = false;
                    Ui.WhenShown<AddReservationWizard>(wizard => { shown = true; work(wizard); });
                    DhcpTabTests.ToolBarButton(console, "&Add").PerformClick();
                    // Fails the test if the wizard never appeared before the Add click returned.
                    Assert.True(shown);
                    // Runs after work has closed the wizard but while the console is still open,
                    // so the caller can read the refreshed rows.
                    if (afterwards != null)
                        afterwards(console);
                }
            });
        }

        /// <summary>
        /// The page on top.
        /// </summary>
        internal static string Page(Form wizard)
        {
            // The panel on top is the one with the lowest child index in the z-order; for example,
            // a page brought to the front has index 0 and is picked over the others.
            return wizard.Controls.OfType<Panel>().OrderBy(panel => wizard.Controls.GetChildIndex(panel)).First().Name;
        }

        internal static void Set(Form wizard, string name, string text)
        {
            // Named searches recursively and calls Single, so this throws unless exactly one
            // control under the wizard has this name.
            Ui.Named<Control>(wizard, name).Text = text;
        }

        internal static string Get(Form wizard, string name)
        {
            return Ui.Named<Control>(wizard, name).Text;
        }

        internal static void Press(Form wizard, string button)
        {
            Ui.Named<Button>(wizard, button).PerformClick();
        }

        static T Private<T>(Form wizard, string field)
        {
            // Reads a private field by name through reflection; a renamed field makes GetField
            // return null and this line throw.
            return (T)typeof(AddReservationWizard).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
        }

        /// <summary>
        /// Presses Next on the details page; returns what it said: the error provider's text
        /// or the bubble's title, or null.
        /// </summary>
        static string NextOnDetails(Form wizard)
        {
            MessageBubble bubble = Private<MessageBubble>(wizard, "messageBubble1");
            // Clears the title first, so that a title left over from an earlier press is not
            // reported as this press's result.
            bubble.ToolTipTitle = null;
            Press(wizard, "nextButton");
            ErrorProvider errors = Private<ErrorProvider>(wizard, "errorProvider1");
            // GetError returns an empty string for a control without an error, so an empty sum
            // means neither field was flagged.
            string error = errors.GetError(Ui.Named<Control>(wizard, "physicalAddressTextBox")) + errors.GetError(Ui.Named<Control>(wizard, "ipAddressTextBox"));
            // A field error takes precedence over the bubble; an empty bubble title after the
            // press means nothing was said, which returns null.
            return error != "" ? error : bubble.ToolTipTitle == "" ? null : bubble.ToolTipTitle;
        }

        static void WriteComputer(string key, string name, string description, string ip, string mac)
        {
            using (RegistryKey computer = Registry.LocalMachine.CreateSubKey(ClientsKey + @"\" + key))
            {
                computer.SetValue("MachineName", name);
                computer.SetValue("MachineDescription", description);
                // Leaving IPAddress unset models a computer with no known address; the test
                // expects such a computer to be left off the list.
                if (ip != null)
                    computer.SetValue("IPAddress", ip);
                computer.SetValue("MacAddress", mac);
            }
        }

        /// <summary>
        /// A resolved entry of the kernel's ARP table: its address and physical address.
        /// </summary>
        static string[] ResolvedArpEntry()
        {
            // /proc/net/arp has a header line, then the columns address, hardware type, flags
            // (hex), hardware address, mask and device. Flag bit 2 marks a completed entry, so
            // "0x2" is taken and "0x0" is skipped.
            string[] entry = File.ReadAllLines("/proc/net/arp").Skip(1)
                .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(columns => (Convert.ToInt32(columns[2], 16) & 2) != 0);
            Assert.True(entry != null, "the ARP table has no resolved entry");
            // Turns "aa:bb:cc:dd:ee:ff" into "AABBCCDDEEFF", the form the wizard shows in its
            // physical-address box.
            return new[] { entry[0], entry[3].Replace(":", "").ToUpper() };
        }

        static void SaveLeases(params string[] macNameIp)
        {
            Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
            // Reads the arguments as triples of MAC, name and IP; a count that is not a multiple
            // of three throws IndexOutOfRangeException.
            for (int i = 0; i < macNameIp.Length; i += 3)
            {
                leases.Add(new ClientIdentifier(Mac(macNameIp[i])), new DhcpLease(Mac(macNameIp[i]), Ip(macNameIp[i + 2]), DateTime.Now.AddDays(1), macNameIp[i + 1], "lease"));
                // Each lease is marked Active and expires a day from now.
                leases[new ClientIdentifier(Mac(macNameIp[i]))].LeaseState = LeaseState.Active;
            }
            DhcpScope.SaveLeases(leases);
        }

        static string[] Names(Form wizard, string listBox)
        {
            ListBox list = Ui.Named<ListBox>(wizard, listBox);
            // Sorts the shown texts so that the asserts do not depend on the order the wizard
            // fills the list.
            return list.Items.Cast<object>().Select(item => list.GetItemText(item)).OrderBy(name => name).ToArray();
        }

        static void Choose(Form wizard, string listBox, string name)
        {
            ListBox list = Ui.Named<ListBox>(wizard, listBox);
            // Single throws if no item, or more than one item, shows this name.
            list.SelectedItem = list.Items.Cast<object>().Single(item => list.GetItemText(item) == name);
        }

        [Fact]
        public void DetailsMistakesKeepTheWizardOnTheDetailsPage()
        {
            SaveScope();
            // This one reservation drives both duplicate cases below: the same MAC in lower case,
            // and the same IP under a new MAC.
            SaveReservation("00AABBCC0031", "192.168.50.18");
            InWizard(wizard =>
            {
                Ui.Named<RadioButton>(wizard, "newComputerRadioButton").Checked = true;
                // A new computer goes straight from the first page to the details page.
                Press(wizard, "nextButton");
                Set(wizard, "nameTextBox", "guest");
                Set(wizard, "physicalAddressTextBox", "00AABBCC00ZZ");
                Set(wizard, "ipAddressTextBox", "192.168.50.16");
                // Each press reports a single mistake: a non-hex MAC digit, then an octet over
                // 255, then an address outside the scope SaveScope stored, then the two
                // duplicates.
                Assert.Equal("Invalid Physical Address", NextOnDetails(wizard));
                Set(wizard, "physicalAddressTextBox", "00AABBCC0032");
                Set(wizard, "ipAddressTextBox", "192.168.50.300");
                Assert.Equal("Invalid IP Address", NextOnDetails(wizard));
                Set(wizard, "ipAddressTextBox", "192.168.60.16");
                Assert.Equal("IP Address out of range", NextOnDetails(wizard));
                Set(wizard, "ipAddressTextBox", "192.168.50.16");
                Set(wizard, "physicalAddressTextBox", "00aabbcc0031");
                Assert.Equal("Reservation already exists", NextOnDetails(wizard));
                Set(wizard, "physicalAddressTextBox", "00AABBCC0032");
                Set(wizard, "ipAddressTextBox", "192.168.50.18");
                Assert.Equal("Reservation already exists", NextOnDetails(wizard));
                Assert.Equal("wizardStep3Panel", Page(wizard));
                Press(wizard, "cancelButton");
            });

            // Cancel saved nothing, so only the reservation stored above remains.
            Assert.Single(StoredReservations());
        }

        [Fact]
        public void ExistingComputerListsUnreservedComputersAndFillsTheDetailsThroughArp()
        {
            SaveScope();
            SaveReservation("00AABBCC0041", "192.168.50.19");
            // Passing false makes the delete a no-op when the key does not exist yet.
            Registry.LocalMachine.DeleteSubKeyTree(ClientsKey, false);
            string[] arp = ResolvedArpEntry();
            // den-pc's stored MAC differs from the ARP entry's, and the details are expected to
            // show the ARP MAC, so they are filled by looking up its address in ARP.
            WriteComputer("1", "den-pc", "den", arp[0], "00:aa:bb:cc:00:42");
            WriteComputer("2", "attic-pc", "attic", "192.168.50.33", "00AABBCC0043");
            // reserved-pc's colon-form MAC matches the stored reservation, so it is expected to be
            // left off the list, along with offline-pc, which has no address.
            WriteComputer("3", "reserved-pc", "", "192.168.50.19", "00:aa:bb:cc:00:41");
            WriteComputer("4", "offline-pc", "", null, "00AABBCC0044");
            WriteComputer("5", "", "", "192.168.50.34", "00AABBCC0045");
            InWizard(wizard =>
            {
                Press(wizard, "nextButton");
                Assert.Equal("wizardStep2Panel", Page(wizard));
                // The computer with an empty name is still listed, as an empty text.
                Assert.Equal(new[] { "", "attic-pc", "den-pc" }, Names(wizard, "computersListBox"));

                Choose(wizard, "computersListBox", "den-pc");
                Press(wizard, "nextButton");
                Assert.Equal("wizardStep3Panel", Page(wizard));
                Assert.Equal("den-pc", Get(wizard, "nameTextBox"));
                Assert.Equal("den", Get(wizard, "descriptionTextBox"));
                Assert.Equal(arp[0], Get(wizard, "ipAddressTextBox"));
                Assert.Equal(arp[1], Get(wizard, "physicalAddressTextBox"));

                Press(wizard, "backButton");
                Choose(wizard, "computersListBox", "attic-pc");
                Press(wizard, "nextButton");
                Assert.Equal("192.168.50.33", Get(wizard, "ipAddressTextBox"));
                // attic-pc's address is not expected in the ARP table, so its physical address
                // stays empty.
                Assert.Equal("", Get(wizard, "physicalAddressTextBox"));
                Press(wizard, "cancelButton");
            });
            Registry.LocalMachine.DeleteSubKeyTree(ClientsKey, false);
        }

        [Fact]
        public void ExistingLeaseFillsTheDetailsAndBackAndCancelLeaveNothingSaved()
        {
            SaveScope();
            SaveLeases("00AABBCC0051", "kitchen", "192.168.50.12", "00AABBCC0052", "hall", "192.168.50.13");
            // Reserving hall's MAC means only kitchen is offered among the leases.
            SaveReservation("00AABBCC0052", "192.168.50.13");
            InWizard(wizard =>
            {
                Ui.Named<RadioButton>(wizard, "existingLeaseRadioButton").Checked = true;
                Press(wizard, "nextButton");
                Assert.Equal("wizardStep25Panel", Page(wizard));
                Assert.Equal(new[] { "kitchen" }, Names(wizard, "leasesListBox"));

                Choose(wizard, "leasesListBox", "kitchen");
                Press(wizard, "nextButton");
                Assert.Equal("kitchen", Get(wizard, "nameTextBox"));
                Assert.Equal("lease", Get(wizard, "descriptionTextBox"));
                Assert.Equal("00AABBCC0051", Get(wizard, "physicalAddressTextBox"));
                Assert.Equal("192.168.50.12", Get(wizard, "ipAddressTextBox"));

                Press(wizard, "backButton");
                Assert.Equal("wizardStep25Panel", Page(wizard));
                Press(wizard, "backButton");
                Assert.Equal("wizardStep1Panel", Page(wizard));
                // Back is disabled on the first page.
                Assert.False(Ui.Named<Button>(wizard, "backButton").Enabled);
                Press(wizard, "cancelButton");
                Assert.Equal(DialogResult.Cancel, wizard.DialogResult);
            });

            // Back and Cancel saved nothing beyond hall's reservation.
            Assert.Single(StoredReservations());
        }

        [Fact]
        public void MakeReservationOpensOnTheLeasesDetailsUnlessItIsReserved()
        {
            SaveScope();
            SaveLeases("00AABBCC0051", "kitchen", "192.168.50.12", "00AABBCC0052", "hall", "192.168.50.13");
            // hall is reserved at a different IP from its lease and still counts as reserved.
            SaveReservation("00AABBCC0052", "192.168.50.14");
            Ui.Run(() =>
            {
                using (ConsoleForm console = Ui.OpenConsole())
                {
                    // The menu item is looked up once and clicked twice: once for kitchen and once
                    // for hall.
                    ToolStripItem makeReservation = Ui.Find<FancyListView>(console).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "&Make Reservation");
                    Ui.Find<FancyListView>(console).Items.Cast<ListViewItem>().Single(item => item.Text == "kitchen").Selected = true;
                    Ui.WhenShown<AddReservationWizard>(wizard =>
                    {
                        Assert.Equal("wizardStep3Panel", Page(wizard));
                        Assert.Equal("kitchen", Get(wizard, "nameTextBox"));
                        Assert.Equal("00AABBCC0051", Get(wizard, "physicalAddressTextBox"));
                        Assert.Equal("192.168.50.12", Get(wizard, "ipAddressTextBox"));
                        // Null means no field error and no bubble, so the lease's details pass
                        // validation.
                        Assert.Null(NextOnDetails(wizard));
                        Press(wizard, "finishButton");
                    });
                    makeReservation.PerformClick();
                    // Rows read as name, description, IP and MAC joined by "|".
                    Assert.Contains("kitchen|lease|192.168.50.12|00AABBCC0051", DhcpTabTests.Rows(console));

                    DhcpTabTests.ToolBarButton(console, "&Leases").PerformClick();
                    Ui.Find<FancyListView>(console).Items.Cast<ListViewItem>().Single(item => item.Text == "hall").Selected = true;
                    string caption = null;
                    // For a reserved lease a message box is expected instead of the wizard, so the
                    // box is answered with OK.
                    Ui.WhenShown<WhsMessageBox>(box => { caption = box.Text; Ui.Click(box, "OK"); });
                    makeReservation.PerformClick();
                    Assert.Equal("Reservation Already Exists", caption);
                    Assert.Empty(Application.OpenForms.OfType<AddReservationWizard>());
                }
            });

            // kitchen's new reservation plus hall's.
            Assert.Equal(2, StoredReservations().Count);
        }
    }

    /// <summary>
    /// Shares ListeningServerFixture with the other classes in this collection, whose tests xUnit
    /// does not run in parallel.
    /// </summary>
    [Collection("Listening server")]
    public class WizardCommitTests
    {
        readonly ListeningServerFixture fixture;

        public WizardCommitTests(ListeningServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void NewComputerIsReservedListedAndReloadedByTheServer()
        {
            ClientIdentifier client = new ClientIdentifier(Mac("00AABBCC0021"));
            WizardTests.InWizard(wizard =>
            {
                Assert.Equal("wizardStep1Panel", WizardTests.Page(wizard));
                Ui.Named<RadioButton>(wizard, "newComputerRadioButton").Checked = true;
                WizardTests.Press(wizard, "nextButton");
                Assert.Equal("wizardStep3Panel", WizardTests.Page(wizard));
                WizardTests.Set(wizard, "nameTextBox", "tv");
                WizardTests.Set(wizard, "descriptionTextBox", "lounge");
                // Lower-case, dash-separated input is accepted and shows in the list as
                // 00AABBCC0021.
                WizardTests.Set(wizard, "physicalAddressTextBox", "00-aa-bb-cc-00-21");
                WizardTests.Set(wizard, "ipAddressTextBox", "192.168.50.17");
                WizardTests.Press(wizard, "nextButton");

                // Next on the details page already commits the reservation, before Finish is
                // pressed.
                Assert.Equal("wizardStep4Panel", WizardTests.Page(wizard));
                Assert.Equal(Ip("192.168.50.17"), StoredReservations()[client].ClientAddress);
                // Polls, within the limit of 5 given to Within, until the running server has
                // reloaded the new reservation into its scope.
                Assert.True(Within(5, () => fixture.Server.Scope.Reservations.ContainsKey(client)));
                WizardTests.Press(wizard, "finishButton");
            }, console => Assert.Contains("tv|lounge|192.168.50.17|00AABBCC0021", DhcpTabTests.Rows(console)));
        }
    }
}
