/*
 * Shared helpers for the tests: fixed scope bounds, a polling wait, address parsers, and a
 * SaveScope that writes one known scope. They also read stored leases and reservations back, and
 * build client requests and server replies that have passed through their own wire bytes. Request
 * and Answer parse GetBytes output, so tests see only what the byte form carries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Net.NetworkInformation;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;

namespace RalvedorGrant.Tests
{
    /// <summary>
    /// A saved scope and DHCP messages that went through their own wire bytes.
    /// </summary>
    static class TestData
    {
        public static readonly IPAddress Start = IPAddress.Parse("192.168.50.10");
        public static readonly IPAddress End = IPAddress.Parse("192.168.50.20");

        /// <summary>
        /// Waits up to the given seconds for the condition to hold.
        /// </summary>
        public static bool Within(int seconds, Func<bool> condition)
        {
            // The condition is tested before any sleep, so an already true condition returns at
            // once. Otherwise it is retried every 200 ms until more than the given seconds have
            // passed; with 5 that is about 26 tries.
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        public static IPAddress Ip(string text)
        {
            return IPAddress.Parse(text);
        }

        public static PhysicalAddress Mac(string text)
        {
            // PhysicalAddress.Parse accepts twelve hex digits with no separators, the form used in
            // every test.
            return PhysicalAddress.Parse(text);
        }

        /// <summary>
        /// Clears the server's settings and saves a scope of 192.168.50.10-20 with a one-day lease.
        /// </summary>
        public static DhcpScope SaveScope()
        {
            // Deletes all stored settings first, so the caller starts from this scope alone.
            DhcpScope.DeleteScope();
            DhcpScope scope = new DhcpScope(Start, End);
            scope.Options[DhcpMessageOption.SubnetMask] = Ip("255.255.255.0");
            scope.Options[DhcpMessageOption.Router] = new[] { Ip("192.168.50.1") };
            scope.Options[DhcpMessageOption.DomainNameServers] = new[] { Ip("192.168.50.2"), Ip("192.168.50.3") };
            // Stored as uint because tests compare the option with 86400u, and a boxed int would
            // not equal a boxed uint.
            scope.Options[DhcpMessageOption.IPAddressLeaseTime] = (uint)86400;
            scope.Options[DhcpMessageOption.DomainName] = "home.test";
            DhcpScope.SaveScope(scope);
            return scope;
        }

        public static Dictionary<ClientIdentifier, DhcpLease> StoredLeases()
        {
            Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
            DhcpScope.LoadLeases(leases);
            return leases;
        }

        public static Dictionary<ClientIdentifier, DhcpReservation> StoredReservations()
        {
            Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
            DhcpScope.LoadReservations(reservations);
            return reservations;
        }

        /// <summary>
        /// Transaction ID is fixed, the client address defaults to IPAddress.Any, and the requested
        /// address may be null. The message is parsed back from its own bytes.
        /// </summary>
        public static DhcpMessage Request(MessageType type, PhysicalAddress mac, IPAddress requested = null, IPAddress client = null)
        {
            DhcpMessage message = new DhcpMessage();
            message.OpCode = MessageOpCode.Request;
            message.HardwareType = HardwareType.Ethernet10Mb;
            message.TransactionID = 0x12345678;
            message.ClientHardwareAddress = mac;
            message.ClientAddress = client ?? IPAddress.Any;
            message.Options[DhcpMessageOption.MessageType] = type;
            message.Options[DhcpMessageOption.ClientIdentifier] = new ClientIdentifier(mac);
            message.Options[DhcpMessageOption.RequestedIPAddress] = requested;
            message.Options[DhcpMessageOption.ParameterRequestList] = new[] {
                DhcpMessageOption.SubnetMask, DhcpMessageOption.Router, DhcpMessageOption.DomainNameServers, DhcpMessageOption.DomainName };
            return DhcpMessage.Parse(message.GetBytes());
        }

        /// <summary>
        /// The server's answer as a client reads it off the wire, or null when there is none.
        /// </summary>
        public static DhcpMessage Answer(DhcpServer server, DhcpMessage request)
        {
            // A null reply is passed on as null; any other reply is parsed again from its bytes,
            // as a client would receive it.
            DhcpMessage reply = server.AnswerRequest(request);
            return reply == null ? null : DhcpMessage.Parse(reply.GetBytes());
        }
    }
}
