using System;
using System.Collections.Generic;
using System.Net;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    public class AnswerRequestTests
    {
        [Fact]
        public void DiscoverOffersTheRequestedAddressWhenFreeAndInRangeElseTheFirstFree()
        {
            SaveScope();
            DhcpServer server = new DhcpServer();

            DhcpMessage offer = Answer(server, Request(MessageType.Discover, Mac("00AABBCC0001"), Ip("192.168.50.15")));
            DhcpMessage second = Answer(server, Request(MessageType.Discover, Mac("00AABBCC0002"), Ip("192.168.50.15")));
            DhcpMessage outside = Answer(server, Request(MessageType.Discover, Mac("00AABBCC0003"), Ip("10.0.0.5")));

            Assert.Equal(MessageOpCode.Reply, offer.OpCode);
            Assert.Equal(0x12345678u, offer.TransactionID);
            Assert.Equal(MessageType.Offer, offer.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(Ip("192.168.50.15"), offer.YourClientAddress);
            Assert.Equal(86400u, offer.Options[DhcpMessageOption.IPAddressLeaseTime]);
            Assert.Equal(Ip("255.255.255.0"), offer.Options[DhcpMessageOption.SubnetMask]);
            Assert.Equal(new[] { Ip("192.168.50.1") }, offer.Options[DhcpMessageOption.Router]);
            Assert.Equal(new[] { Ip("192.168.50.2"), Ip("192.168.50.3") }, offer.Options[DhcpMessageOption.DomainNameServers]);
            Assert.Equal("home.test", offer.Options[DhcpMessageOption.DomainName]);
            Assert.Equal(Ip("192.168.50.10"), second.YourClientAddress);
            Assert.Equal(Ip("192.168.50.11"), outside.YourClientAddress);
            Assert.Equal(3, StoredLeases().Count);

            for (int i = 0; i < 7; i++)
                Answer(server, Request(MessageType.Discover, Mac("00AABBCC01" + i.ToString("X2"))));
            Assert.Equal(End, Answer(server, Request(MessageType.Discover, Mac("00AABBCC0200"))).YourClientAddress);
        }

        [Fact]
        public void DiscoverFromAReservedOrLeasedClientOffersItsOwnAddress()
        {
            SaveScope();
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
            reservations.Add(new ClientIdentifier(Mac("00AABBCC0004")), new DhcpReservation(Mac("00AABBCC0004"), Ip("192.168.50.18"), "nas", ""));
            DhcpScope.SaveReservations(reservations);
            Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
            leases.Add(new ClientIdentifier(Mac("00AABBCC0005")), new DhcpLease(Mac("00AABBCC0005"), Ip("192.168.50.19"), DateTime.Now.AddHours(1), "laptop"));
            leases[new ClientIdentifier(Mac("00AABBCC0005"))].LeaseState = LeaseState.Active;
            DhcpScope.SaveLeases(leases);
            DhcpServer server = new DhcpServer();

            DhcpMessage reserved = Answer(server, Request(MessageType.Discover, Mac("00AABBCC0004"), Ip("192.168.50.12")));
            DhcpMessage leased = Answer(server, Request(MessageType.Discover, Mac("00AABBCC0005")));

            Assert.Equal(MessageType.Offer, reserved.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(Ip("192.168.50.18"), reserved.YourClientAddress);
            Assert.Equal(MessageType.Offer, leased.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(Ip("192.168.50.19"), leased.YourClientAddress);
        }

        [Fact]
        public void RequestForTheOfferedAddressIsAckedAndSavedActiveAndForAnotherIsNaked()
        {
            SaveScope();
            DhcpServer server = new DhcpServer();
            Answer(server, Request(MessageType.Discover, Mac("00AABBCC0006"), Ip("192.168.50.14")));

            DhcpMessage ack = Answer(server, Request(MessageType.Request, Mac("00AABBCC0006"), Ip("192.168.50.14")));
            DhcpMessage nak = Answer(server, Request(MessageType.Request, Mac("00AABBCC0006"), Ip("192.168.50.16")));

            Assert.Equal(MessageType.Ack, ack.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(Ip("192.168.50.14"), ack.YourClientAddress);
            Assert.Equal(86400u, ack.Options[DhcpMessageOption.IPAddressLeaseTime]);
            DhcpLease stored = StoredLeases()[new ClientIdentifier(Mac("00AABBCC0006"))];
            Assert.Equal(LeaseState.Active, stored.LeaseState);
            Assert.Equal(Ip("192.168.50.14"), stored.ClientAddress);
            Assert.Equal(MessageType.Nack, nak.Options[DhcpMessageOption.MessageType]);
            Assert.Null(nak.Options[DhcpMessageOption.SubnetMask]);
        }

        [Fact]
        public void RenewalWithTheLeasedAddressInCiaddrIsAcked()
        {
            SaveScope();
            DhcpServer server = new DhcpServer();
            Answer(server, Request(MessageType.Discover, Mac("00AABBCC000B"), Ip("192.168.50.14")));
            Answer(server, Request(MessageType.Request, Mac("00AABBCC000B"), Ip("192.168.50.14")));

            DhcpMessage renewal = Answer(server, Request(MessageType.Request, Mac("00AABBCC000B"), null, Ip("192.168.50.14")));

            Assert.Equal(MessageType.Ack, renewal.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(Ip("192.168.50.14"), renewal.YourClientAddress);
            Assert.Equal(86400u, renewal.Options[DhcpMessageOption.IPAddressLeaseTime]);
        }

        [Fact]
        public void RequestWithoutALeaseIsAckedForAFreeAddressAndNakedForATakenOrOutOfScopeOne()
        {
            SaveScope();
            DhcpServer server = new DhcpServer();
            Answer(server, Request(MessageType.Discover, Mac("00AABBCC000C"), Ip("192.168.50.14")));
            Answer(server, Request(MessageType.Request, Mac("00AABBCC000C"), Ip("192.168.50.14")));

            DhcpMessage free = Answer(server, Request(MessageType.Request, Mac("00AABBCC000F"), Ip("192.168.50.16")));
            DhcpMessage taken = Answer(server, Request(MessageType.Request, Mac("00AABBCC000D"), Ip("192.168.50.14")));
            DhcpMessage outside = Answer(server, Request(MessageType.Request, Mac("00AABBCC000E"), Ip("192.168.7.20")));

            Assert.Equal(MessageType.Ack, free.Options[DhcpMessageOption.MessageType]);
            Assert.True(StoredLeases()[new ClientIdentifier(Mac("00AABBCC000F"))].Expires > DateTime.Now.AddHours(23));
            Assert.Equal(MessageType.Nack, taken.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(MessageType.Nack, outside.Options[DhcpMessageOption.MessageType]);
            Assert.NotEqual(LeaseState.Active, StoredLeases()[new ClientIdentifier(Mac("00AABBCC000D"))].LeaseState);
        }

        [Fact]
        public void ReleaseRemovesOnlyTheClientsOwnLease()
        {
            SaveScope();
            DhcpServer server = new DhcpServer();
            ClientIdentifier client = new ClientIdentifier(Mac("00AABBCC0007"));
            Answer(server, Request(MessageType.Discover, Mac("00AABBCC0007"), Ip("192.168.50.13")));
            Answer(server, Request(MessageType.Request, Mac("00AABBCC0007"), Ip("192.168.50.13")));

            Assert.Null(Answer(server, Request(MessageType.Release, Mac("00AABBCC0007"), null, Ip("192.168.50.12"))));
            Assert.True(server.Scope.Leases.ContainsKey(client));
            Assert.True(StoredLeases().ContainsKey(client));

            Assert.Null(Answer(server, Request(MessageType.Release, Mac("00AABBCC0007"), null, Ip("192.168.50.13"))));
            Assert.False(server.Scope.Leases.ContainsKey(client));
            Assert.False(StoredLeases().ContainsKey(client));
        }

        [Fact]
        public void DeclineRemovesTheLeaseAndKeepsTheAddressFromBeingOffered()
        {
            SaveScope();
            DhcpServer server = new DhcpServer();
            ClientIdentifier client = new ClientIdentifier(Mac("00AABBCC0008"));
            Answer(server, Request(MessageType.Discover, Mac("00AABBCC0008"), Ip("192.168.50.10")));

            Assert.Null(Answer(server, Request(MessageType.Decline, Mac("00AABBCC0008"), Ip("192.168.50.10"))));
            DhcpMessage next = Answer(server, Request(MessageType.Discover, Mac("00AABBCC0009"), Ip("192.168.50.10")));

            Assert.False(server.Scope.Leases.ContainsKey(client));
            Assert.False(StoredLeases().ContainsKey(client));
            Assert.Equal(Ip("192.168.50.11"), next.YourClientAddress);
        }

        [Fact]
        public void InformGetsAReplyWithTheRequestedOptions()
        {
            SaveScope();
            DhcpServer server = new DhcpServer();

            DhcpMessage reply = Answer(server, Request(MessageType.Inform, Mac("00AABBCC000A"), null, Ip("192.168.50.40")));

            Assert.Equal(MessageOpCode.Reply, reply.OpCode);
            Assert.Equal(MessageType.Ack, reply.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(Ip("192.168.50.40"), reply.ClientAddress);
            Assert.Equal("home.test", reply.Options[DhcpMessageOption.DomainName]);
        }
    }
}
