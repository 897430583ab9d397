/*
 * Checks DhcpOption conversions between typed values and wire bytes, each laid out as a code byte,
 * a length byte and the value bytes. It also checks the options' string forms,
 * DhcpOptionCollection binary serialization, and a full DhcpMessage parse and rebuild. Expected
 * bytes are written as BitConverter.ToString text: upper-case hex pairs joined by dashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    public class OptionTests
    {
        /// <summary>
        /// Each row holds a code, a value in the type the reader returns, and its wire form. For
        /// example, 86400u is 0x00015180, so the lease-time row reads 33-04-00-01-51-80. The two
        /// routers take eight value bytes. The client identifier takes seven bytes: 01, then the
        /// six MAC bytes.
        /// </summary>
        public static IEnumerable<object[]> WireValues()
        {
            yield return new object[] { DhcpMessageOption.SubnetMask, Ip("255.255.255.0"), "01-04-FF-FF-FF-00" };
            yield return new object[] { DhcpMessageOption.Router, new[] { Ip("10.0.0.1"), Ip("10.0.0.2") }, "03-08-0A-00-00-01-0A-00-00-02" };
            yield return new object[] { DhcpMessageOption.IPAddressLeaseTime, 86400u, "33-04-00-01-51-80" };
            yield return new object[] { DhcpMessageOption.DomainName, "home.test", "0F-09-68-6F-6D-65-2E-74-65-73-74" };
            yield return new object[] { DhcpMessageOption.IPForwarding, true, "13-01-01" };
            yield return new object[] { DhcpMessageOption.DefaultIPTimeToLive, (byte)64, "17-01-40" };
            yield return new object[] { DhcpMessageOption.MessageType, MessageType.Ack, "35-01-05" };
            yield return new object[] { DhcpMessageOption.ParameterRequestList, new[] { DhcpMessageOption.SubnetMask, DhcpMessageOption.DomainNameServers }, "37-02-01-06" };
            yield return new object[] { DhcpMessageOption.ClientIdentifier, new ClientIdentifier(Mac("00AABBCCDDEE")), "3D-07-01-00-AA-BB-CC-DD-EE" };
        }

        [Theory]
        [MemberData(nameof(WireValues))]
        public void OptionBytesRoundTrip(DhcpMessageOption code, object value, string wire)
        {
            // Writes the value, then parses those bytes back, so both directions must agree on
            // code, length and type.
            byte[] bytes = DhcpOption.GetBytes(code, value);
            DhcpOption read = new DhcpOption(bytes);

            Assert.Equal(wire, BitConverter.ToString(bytes));
            Assert.Equal(code, read.MessageCode);
            // Assert.Equal compares array values element by element, so the address and code lists
            // match by content.
            Assert.Equal(value, read.Value);
        }

        /// <summary>
        /// These rows exist only as bytes. Reading one and writing it back must give the same
        /// bytes, so each code's reader has to pick the type its writer expects. FF-FF-FF-FF for
        /// 0x33 checks that the largest four-byte value survives unchanged.
        /// </summary>
        [Theory]
        [InlineData("15-08-0A-00-00-00-FF-00-00-00")]
        [InlineData("19-04-05-DC-02-40")]
        [InlineData("21-08-0A-01-00-00-C0-A8-32-01")]
        [InlineData("1A-02-05-DC")]
        [InlineData("39-02-FF-00")]
        [InlineData("33-04-FF-FF-FF-FF")]
        public void OptionsReadOffTheWireWriteBackTheSameBytes(string wire)
        {
            // Splits on dashes and parses each pair as a hex byte.
            DhcpOption read = new DhcpOption(wire.Split('-').Select(b => Convert.ToByte(b, 16)).ToArray());

            Assert.Equal(wire, BitConverter.ToString(DhcpOption.GetBytes(read.MessageCode, read.Value)));
        }

        [Fact]
        public void OptionCollectionSurvivesBinarySerialization()
        {
            DhcpOptionCollection options = new DhcpOptionCollection();
            options[DhcpMessageOption.DomainName] = "home.test";
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, options);
            // Rewinds the stream so Deserialize starts at the first serialized byte.
            stream.Position = 0;

            Assert.Equal("home.test", ((DhcpOptionCollection)formatter.Deserialize(stream))[DhcpMessageOption.DomainName]);
        }

        [Fact]
        public void FullyQualifiedDomainNameRoundTripsFlagsCodesAndName()
        {
            // Code 81, length 8, a flags byte 0x05, two zero bytes, then the five characters of
            // "pc.la". The two set bits in 0x05 must come back as S and E.
            byte[] wire = { 81, 8, 0x05, 0, 0, (byte)'p', (byte)'c', (byte)'.', (byte)'l', (byte)'a' };

            ClientFqdn fqdn = (ClientFqdn)new DhcpOption(wire).Value;

            Assert.True(fqdn.S && fqdn.E && !fqdn.O && !fqdn.N);
            Assert.Equal("pc.la", fqdn.Name);
            Assert.Equal(wire, DhcpOption.GetBytes(DhcpMessageOption.FullyQualifiedDomainName, fqdn));
        }

        [Fact]
        public void AddressListReadIgnoresATrailingPartialAddress()
        {
            // The length byte of 6 covers one full address plus two bytes of a second; only the
            // full address is returned.
            DhcpOption read = new DhcpOption(new byte[] { 6, 6, 10, 0, 0, 1, 10, 0 });

            Assert.Equal(new[] { Ip("10.0.0.1") }, read.Value);
        }

        [Fact]
        public void StringFormsConvertBackToTheirValues()
        {
            IPAddress[] servers = { Ip("10.0.0.1"), Ip("10.0.0.2") };
            ClientIdentifier client = new ClientIdentifier(Mac("00AABBCCDDEE"));

            // Every address is followed by a comma, the last one included, and StringToObject
            // accepts that trailing comma.
            Assert.Equal("10.0.0.1,10.0.0.2,", DhcpOption.OptionToString(DhcpMessageOption.DomainNameServers, servers));
            Assert.Equal(servers, DhcpOption.StringToObject(DhcpMessageOption.DomainNameServers, "10.0.0.1,10.0.0.2,"));
            // An empty router string gives an empty array, not null.
            Assert.Empty((IPAddress[])DhcpOption.StringToObject(DhcpMessageOption.Router, ""));
            Assert.Equal(client, DhcpOption.StringToObject(DhcpMessageOption.ClientIdentifier, DhcpOption.OptionToString(DhcpMessageOption.ClientIdentifier, client)));
            Assert.Equal(MessageType.Inform, DhcpOption.StringToObject(DhcpMessageOption.MessageType, DhcpOption.OptionToString(DhcpMessageOption.MessageType, MessageType.Inform)));
            Assert.Equal(3600u, DhcpOption.StringToObject(DhcpMessageOption.IPAddressLeaseTime, "3600"));
            // Parameter request codes are written by their enum names.
            Assert.Equal("SubnetMask,Router,", DhcpOption.OptionToString(DhcpMessageOption.ParameterRequestList, new[] { DhcpMessageOption.SubnetMask, DhcpMessageOption.Router }));
            // For PolicyFilter, StringToObject returns null rather than a value.
            Assert.Null(DhcpOption.StringToObject(DhcpMessageOption.PolicyFilter, "x"));
        }

        [Fact]
        public void MessageParseReadsTheFixedFieldsAndOptionsUpToEnd()
        {
            // Fixed fields go at their wire offsets: op and hardware type 1, address length 6,
            // transaction ID at 4-7, and 0x80 at offset 10. That high flags byte makes Flags read
            // 0x8000. The client address goes at 12 and the MAC at 28.
            byte[] wire = new byte[300];
            wire[0] = 1; wire[1] = 1; wire[2] = 6;
            wire[4] = 0xDE; wire[5] = 0xAD; wire[6] = 0xBE; wire[7] = 0xEF;
            wire[10] = 0x80;
            new byte[] { 192, 168, 1, 9 }.CopyTo(wire, 12);
            new byte[] { 0x00, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE }.CopyTo(wire, 28);
            // At 236 come the four-byte cookie, message type 3 and a requested address, then the
            // end byte 255. The bytes after 255 must be ignored, which the option count of 2
            // proves.
            new byte[] { 0x63, 0x82, 0x53, 0x63, 53, 1, 3, 50, 4, 192, 168, 1, 9, 255, 12, 3, 1, 2, 3 }.CopyTo(wire, 236);

            DhcpMessage message = DhcpMessage.Parse(wire);

            Assert.Equal(MessageOpCode.Request, message.OpCode);
            Assert.Equal(HardwareType.Ethernet10Mb, message.HardwareType);
            Assert.Equal(0xDEADBEEFu, message.TransactionID);
            Assert.Equal(0x8000, message.Flags);
            Assert.Equal(Ip("192.168.1.9"), message.ClientAddress);
            Assert.Equal(Mac("00AABBCCDDEE"), message.ClientHardwareAddress);
            Assert.Equal(MessageType.Request, message.Options[DhcpMessageOption.MessageType]);
            Assert.Equal(Ip("192.168.1.9"), message.Options[DhcpMessageOption.RequestedIPAddress]);
            Assert.Equal(2, message.Options.Count);
            // 236 plus the 14 bytes from cookie through end byte is 250, so the compare covers
            // everything up to the end option.
            Assert.Equal(wire.Take(250), message.GetBytes().Take(250));
            DhcpMessage built = Request(MessageType.Discover, Mac("00AABBCCDDEE"));
            // A message built in code and sent through its bytes keeps the server name and boot
            // file fields as 64 and 128 NUL characters.
            Assert.Equal(new string('\0', 64 + 128), built.ServerHostName + built.BootFilename);
        }
    }
}
