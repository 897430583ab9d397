/*
 * One listening DhcpServer is shared by every test class in the "Listening server" collection. The
 * fixture saves a scope, two leases and a reservation before calling Listen, so the server starts
 * from known state. The tests compare the server's in-memory Scope with what Load calls read back.
 * They poll with Within because expiry and reload events reach that Scope some time after the call
 * that causes them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    /// <summary>
    /// One server listens for the whole collection, as console mode starts it: port 67 binds once a process.
    /// </summary>
    public class ListeningServerFixture : IDisposable
    {
        public readonly DhcpServer Server;
        /// <summary>
        /// Keys for the two fixture leases; the tests look up both the server's leases and the
        /// stored leases with these same instances.
        /// </summary>
        public readonly ClientIdentifier Active = new ClientIdentifier(Mac("00AABBCC0101"));
        public readonly ClientIdentifier Expired = new ClientIdentifier(Mac("00AABBCC0102"));

        public ListeningServerFixture()
        {
            SaveScope();
            Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
            // The two leases differ in name and in expiry, one day ahead and one day behind, so
            // the second is already past due when the server starts.
            leases.Add(Active, new DhcpLease(Active.PhysicalAddress, Ip("192.168.50.11"), DateTime.Now.AddDays(1), "desktop"));
            leases.Add(Expired, new DhcpLease(Expired.PhysicalAddress, Ip("192.168.50.12"), DateTime.Now.AddDays(-1), "old"));
            // Both are stored as Active, so only the expiry time sets the expired lease apart.
            foreach (DhcpLease lease in leases.Values)
                lease.LeaseState = LeaseState.Active;
            DhcpScope.SaveLeases(leases);
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
            reservations.Add(new ClientIdentifier(Mac("00AABBCC0103")), new DhcpReservation(Mac("00AABBCC0103"), Ip("192.168.50.20"), "printer", ""));
            DhcpScope.SaveReservations(reservations);

            Server = new DhcpServer();
            try
            {
                Server.Listen();
            }
            catch (NotImplementedException)
            {
                // Mono has no Socket.BeginReceiveMessageFrom; all before it has run.
            }
        }

        public void Dispose()
        {
            Server.StopListening();
            DhcpScope.DeleteScope();
        }
    }

    /// <summary>
    /// This name must match the Collection attributes on ListeningServerTests and
    /// SettingsCommitTests. xUnit then hands both classes the one fixture instance and does not run
    /// their tests in parallel.
    /// </summary>
    [CollectionDefinition("Listening server")]
    public class ListeningServerCollection : ICollectionFixture<ListeningServerFixture>
    {
    }

    [Collection("Listening server")]
    public class ListeningServerTests
    {
        readonly ListeningServerFixture fixture;

        public ListeningServerTests(ListeningServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ListenLoadsTheRegistryAndBindsTheDhcpPort()
        {
            DhcpScope scope = fixture.Server.Scope;
            Assert.Equal(Start, scope.StartAddress);
            // 86400 seconds is the one-day lease time that TestData.SaveScope stores.
            Assert.Equal(86400u, scope.Options[DhcpMessageOption.IPAddressLeaseTime]);
            Assert.Equal(Ip("192.168.50.20"), scope.Reservations[new ClientIdentifier(Mac("00AABBCC0103"))].ClientAddress);
            Assert.Equal("desktop", scope.Leases[fixture.Active].Name);

            Assert.Contains(IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners(), listener => listener.Port == 67);
        }

        [Fact]
        public void ExpiredLeasesLeaveMemoryAndRegistry()
        {
            // Allows up to 25 seconds for the expired lease to leave memory. It must then also be
            // gone from storage, while the active lease stays in both places.
            Assert.True(Within(25, () => !fixture.Server.Scope.Leases.ContainsKey(fixture.Expired)));
            Assert.False(StoredLeases().ContainsKey(fixture.Expired));
            Assert.True(fixture.Server.Scope.Leases.ContainsKey(fixture.Active));
            Assert.True(StoredLeases().ContainsKey(fixture.Active));
        }

        [Fact]
        public void ReloadEventsLoadTheRegistryAfresh()
        {
            ClientIdentifier reserved = new ClientIdentifier(Mac("00AABBCC0104"));
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
            // Loads the stored reservations first, so the fixture's printer entry is saved again
            // together with the new one.
            DhcpScope.LoadReservations(reservations);
            reservations.Add(reserved, new DhcpReservation(reserved.PhysicalAddress, Ip("192.168.50.19"), "tv", ""));
            DhcpScope.SaveReservations(reservations);
            DhcpScope.RaiseReservationReload();
            Assert.True(Within(5, () => fixture.Server.Scope.Reservations.ContainsKey(reserved)));

            ClientIdentifier leased = new ClientIdentifier(Mac("00AABBCC0105"));
            Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
            leases.Add(leased, new DhcpLease(leased.PhysicalAddress, Ip("192.168.50.18"), DateTime.Now.AddDays(1), "phone"));
            leases[leased].LeaseState = LeaseState.Active;
            DhcpScope.SaveLeases(leases);
            DhcpScope.RaiseLeasesReload();
            Assert.True(Within(5, () => fixture.Server.Scope.Leases.ContainsKey(leased)));

            // First saves a scope whose start is IPAddress.None, which LoadScope treats as no
            // scope, and signals a reload. After a one-second pause it writes the real scope back
            // with its end moved to .30, and the server must report that end within five seconds.
            DhcpScope saved = DhcpScope.LoadScope();
            DhcpScope.SaveScope(new DhcpScope(IPAddress.None, End));
            DhcpScope.RaiseScopeReload();
            System.Threading.Thread.Sleep(1000);
            saved.EndAddress = Ip("192.168.50.30");
            DhcpScope.SaveScope(saved);
            DhcpScope.RaiseScopeReload();
            Assert.True(Within(5, () => Ip("192.168.50.30").Equals(fixture.Server.Scope.EndAddress)));
        }
    }
}
