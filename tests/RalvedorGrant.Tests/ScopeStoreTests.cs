/*
 * Checks stored-settings round trips for scope, leases and reservations; when a scope counts as
 * existing; address increment; and inclusive range checks. Each storage test first calls
 * TestData.SaveScope, so it starts from freshly deleted settings plus the same five-option scope.
 */
using System;
using System.Collections.Generic;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    public class ScopeStoreTests
    {
        [Fact]
        public void ScopeOptionsLeasesAndReservationsLoadAsSaved()
        {
            SaveScope();
            ClientIdentifier client = new ClientIdentifier(Mac("00AABBCCDDEE"));
            // A fixed expiry is set after construction, replacing the Now given to the
            // constructor, so the loaded time can be compared exactly.
            DateTime expires = new DateTime(2031, 5, 6, 7, 8, 9);
            Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
            leases.Add(client, new DhcpLease(client.PhysicalAddress, Ip("192.168.50.12"), DateTime.Now, "pc", "den"));
            leases[client].Expires = expires;
            leases[client].LeaseState = LeaseState.Active;
            DhcpScope.SaveLeases(leases);
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
            reservations.Add(client, new DhcpReservation(client.PhysicalAddress, Ip("192.168.50.13"), "pc", "den"));
            DhcpScope.SaveReservations(reservations);

            DhcpScope scope = DhcpScope.LoadScope();
            // Loads into the same dictionaries that were saved, so the assertions read whatever
            // the load left under the client key.
            DhcpScope.LoadLeases(leases);
            DhcpScope.LoadReservations(reservations);

            Assert.True(DhcpScope.ScopeExists());
            Assert.Equal(Start, scope.StartAddress);
            Assert.Equal(End, scope.EndAddress);
            // Five options are the five that TestData.SaveScope sets.
            Assert.Equal(5, scope.Options.Count);
            Assert.Equal(new[] { Ip("192.168.50.2"), Ip("192.168.50.3") }, scope.Options[DhcpMessageOption.DomainNameServers]);
            Assert.Equal("home.test", scope.Options[DhcpMessageOption.DomainName]);
            DhcpLease lease = leases[client];
            Assert.Equal(Ip("192.168.50.12"), lease.ClientAddress);
            Assert.Equal(expires, lease.Expires);
            Assert.Equal(LeaseState.Active, lease.LeaseState);
            Assert.Equal("den", lease.Description);
            Assert.Equal(Ip("192.168.50.13"), reservations[client].ClientAddress);
            Assert.Equal("pc", reservations[client].Name);
        }

        [Fact]
        public void SavingReservationsReplacesTheStoredSet()
        {
            SaveScope();
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
            reservations.Add(new ClientIdentifier(Mac("00AABBCC0001")), new DhcpReservation(Mac("00AABBCC0001"), Ip("192.168.50.11")));
            DhcpScope.SaveReservations(reservations);
            reservations.Clear();
            reservations.Add(new ClientIdentifier(Mac("00AABBCC0002")), new DhcpReservation(Mac("00AABBCC0002"), Ip("192.168.50.12")));
            // The second save holds only the 0002 entry.
            DhcpScope.SaveReservations(reservations);

            DhcpScope.LoadReservations(reservations);

            // Loading must return only 0002, which shows that saving replaced the earlier 0001
            // entry instead of adding to it.
            Assert.Equal(new ClientIdentifier(Mac("00AABBCC0002")), Assert.Single(reservations.Keys));
        }

        [Fact]
        public void ScopeWithoutAddressesDoesNotExist()
        {
            SaveScope();
            // A start of IPAddress.None makes ScopeExists false and LoadScope return null, even
            // though an end address is stored.
            DhcpScope.SaveScope(new DhcpScope(System.Net.IPAddress.None, End));

            Assert.False(DhcpScope.ScopeExists());
            Assert.Null(DhcpScope.LoadScope());
        }

        [Theory]
        [InlineData("10.0.0.1", "10.0.0.2")]
        [InlineData("10.0.0.255", "10.0.1.0")]
        [InlineData("10.0.255.255", "10.1.0.0")]
        public void IncrementCarriesIntoTheNextOctet(string address, string next)
        {
            Assert.Equal(Ip(next), DhcpScope.Increment(Ip(address)));
        }

        [Fact]
        public void AddressRangeIncludesBothEnds()
        {
            // Both range ends are inside; .9 and .21 are the addresses just past each end.
            Assert.True(Net.Dhcp.Common.Tools.IsAddressInRange(Start, End, Start));
            Assert.True(Net.Dhcp.Common.Tools.IsAddressInRange(Start, End, End));
            Assert.False(Net.Dhcp.Common.Tools.IsAddressInRange(Start, End, Ip("192.168.50.9")));
            Assert.False(Net.Dhcp.Common.Tools.IsAddressInRange(Start, End, Ip("192.168.50.21")));
        }
    }
}
