/*
 * Converts single DHCP options between their wire form (a code byte, a length byte, then that many
 * value bytes) and typed .NET values. The reading constructor takes the code and length from a
 * DhcpDataReader, limits decoding to the option's own bytes, and picks a decoder by switching on
 * the code. The static GetBytes groups the codes the same way in reverse and writes the two header
 * bytes last. A static table built in the static constructor maps each code to the CLR type its
 * value takes; OptionToString and StringToObject use it to turn values into comma-separated text
 * and back. Codes not named in the switches are read and written as text.
 */
using RalvedorGrant.Net.Dhcp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using static RalvedorGrant.Net.Dhcp.Common.Tools;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using System.Diagnostics;

namespace RalvedorGrant.Net.Dhcp
{
	[DebuggerDisplay("MessageCode = {MessageCode}, Value = {Value}")]
	public class DhcpOption
	{
		private DhcpMessageOption messageCode;
		/// <summary>
		/// Option code. The reading constructor sets it from the first byte and switches on it to
		/// choose how the value is decoded.
		/// </summary>
		public DhcpMessageOption MessageCode
		{
			get
			{
				return messageCode;
			}
			set
			{
				messageCode = value;
			}
		}

		private object value;
		/// <summary>
		/// Decoded value whose runtime type depends on the code, as listed in messageTypes, such as
		/// IPAddress[] for Router or uint for IPAddressLeaseTime. Setting it does no type check,
		/// and GetBytes later casts it back to that listed type.
		/// </summary>
		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// Stores the pair as given, with no check that value has the type messageTypes lists for
		/// code. A mismatch shows up only later, when GetBytes casts it.
		/// </summary>
		public DhcpOption(DhcpMessageOption code, object value)
		{
			this.messageCode = code;
			this.value = value;
		}


		/// <summary>
		/// Parses one option from the start of data. Bytes after the option's declared length are
		/// never read.
		/// </summary>
		public DhcpOption(Byte[] data)
			: this(new DhcpDataReader(new BinaryReader(new MemoryStream(data)))) { }

		/// <summary>
		/// Reads one option from the current position of reader and advances it past the code byte,
		/// the length byte and the value. A caller can therefore call this repeatedly to walk a run
		/// of options.
		/// </summary>
		internal DhcpOption(DhcpDataReader reader)
		{
			this.messageCode = (DhcpMessageOption)reader.ReadByte();
			// The length byte counts only the value bytes, so it ranges from 0 to 255 and excludes
			// the two header bytes.
			int length = reader.ReadByte();

			byte[] optionData = reader.ReadBytes(length);
			// From here on, sizing follows the number of bytes actually returned rather than the
			// declared length.
			length = optionData.Length;
			// Decoding runs on a fresh reader over just this option's bytes, so no decoder can
			// read into the next option. Reassigning the parameter leaves the caller's reader
			// positioned right after this option.
			reader = new DhcpDataReader(new BinaryReader(new MemoryStream(optionData)));

			switch (this.messageCode)
			{
				case DhcpMessageOption.SubnetMask:
				case DhcpMessageOption.BroadcastAddress:
				case DhcpMessageOption.RouterSolicitationAddress:
				case DhcpMessageOption.RequestedIPAddress:
				case DhcpMessageOption.ServerIdentifier:
					// Only the first address is decoded. Any further bytes in the value stay
					// unread and are discarded with the local reader.
					this.value = reader.ReadIPAddress();
					break;
				case DhcpMessageOption.TimeOffset:
				case DhcpMessageOption.PathMTUAgingTimeout:
				case DhcpMessageOption.ARPCacheTimeout:
				case DhcpMessageOption.TCPKeepaliveInterval:
				case DhcpMessageOption.IPAddressLeaseTime:
				case DhcpMessageOption.RenewalT1Time:
				case DhcpMessageOption.RenewalT2Time:
					// Four-byte values are boxed as uint, the type messageTypes lists and that
					// GetBytes converts back.
					this.value = reader.ReadUInt();
					break;
				case DhcpMessageOption.Router:
				case DhcpMessageOption.TimeServer:
				case DhcpMessageOption.NameServer:
				case DhcpMessageOption.DomainNameServers:
				case DhcpMessageOption.LogServer:
				case DhcpMessageOption.CookieServer:
				case DhcpMessageOption.LPRServer:
				case DhcpMessageOption.ImpressServer:
				case DhcpMessageOption.ResourceLocationServer:
				case DhcpMessageOption.SwapServer:
				case DhcpMessageOption.NetworkInformationServers:
				case DhcpMessageOption.NetworkTimeProtocolServers:
				case DhcpMessageOption.NetBIOSoverTCPIPNameServer:
				case DhcpMessageOption.NetBIOSoverTCPIPDatagramDistributionServer:
				case DhcpMessageOption.XWindowSystemFontServer:
				case DhcpMessageOption.XWindowSystemDisplayManager:
				case DhcpMessageOption.NetworkInformationServicePlusServersOption:
				case DhcpMessageOption.MobileIPHomeAgentOption:
				case DhcpMessageOption.SMTPServerOption:
				case DhcpMessageOption.POPServerOption:
				case DhcpMessageOption.NNTPServerOption:
				case DhcpMessageOption.DefaultWWWServerOption:
				case DhcpMessageOption.DefaultFingerServerOption:
				case DhcpMessageOption.DefaultIRCOption:
				case DhcpMessageOption.StreetTalkServerOption:
				case DhcpMessageOption.StreetTalkDirectoryAssistanceServerOption:
					// The count uses integer division by 4. A 10-byte value yields 2 addresses and
					// drops its last 2 bytes, and a zero length gives an empty array rather than
					// null.
					IPAddress[] addresses = new IPAddress[length / 4];
					for (int i = 0; i < length / 4; i++)
						addresses[i] = reader.ReadIPAddress();

					this.value = addresses;
					break;
				case DhcpMessageOption.HostName:
				case DhcpMessageOption.MeritDumpFile:
				case DhcpMessageOption.DomainName:
				case DhcpMessageOption.RootPath:
				case DhcpMessageOption.ExtensionsPath:
				case DhcpMessageOption.NetworkInformationServicePlusDomainOption:
				case DhcpMessageOption.TFTPServerName:
				case DhcpMessageOption.BootfileName:
					// ReadString is given the exact value length, so the whole value becomes one
					// string.
					this.value = reader.ReadString(length);
					break;
				case DhcpMessageOption.BootFileSize:
				case DhcpMessageOption.MaximumDatagramReassemblySize:
				case DhcpMessageOption.InterfaceMTU:
				case DhcpMessageOption.MaximumDHCPMessageSize:

					this.value = reader.ReadUShort();
					break;
				case DhcpMessageOption.IPForwarding:
				case DhcpMessageOption.NonLocaSourceRouting:
				case DhcpMessageOption.AllSubnetsAreLocal:
				case DhcpMessageOption.PerformMaskDiscovery:
				case DhcpMessageOption.MaskSupplier:
				case DhcpMessageOption.PerformRouterDiscovery:
				case DhcpMessageOption.TrailerEncapsulation:
				case DhcpMessageOption.EthernetEncapsulation:
				case DhcpMessageOption.TCPKeepaliveGarbage:
				case DhcpMessageOption.AutoConfigure:
					// Flag options become bool. GetBytes writes them back as a single byte, 1 for
					// true and 0 for false.
					this.value = reader.ReadBoolean();
					break;
				case DhcpMessageOption.PolicyFilter:
					// Each policy filter takes 8 bytes, so a 16-byte value gives 2 filters and a
					// trailing partial entry is skipped. PolicyFilterOption reads its own fields
					// from the option-local reader.
					PolicyFilterOption[] policyFilters = new PolicyFilterOption[length / 8];
					for (int i = 0; i < length / 8; i++)
						policyFilters[i] = new PolicyFilterOption(reader);

					this.value = policyFilters;
					break;
				case DhcpMessageOption.DefaultIPTimeToLive:
				case DhcpMessageOption.TCPDefaultTTL:
					this.value = reader.ReadByte();
					break;
				case DhcpMessageOption.PathMTUPlateauTable:
					// Each plateau is a 2-byte unsigned value, so 6 bytes give 3 plateaus.
					ushort[] plateaus = new ushort[length / 2];
					for (int i = 0; i < length / 2; i++)
						plateaus[i] = reader.ReadUShort();

					this.value = plateaus;
					break;
				case DhcpMessageOption.StaticRoute:
					// Static routes are also 8-byte entries, each read by StaticRouterOption from
					// the same local reader.
					StaticRouterOption[] staticRoutes = new StaticRouterOption[length / 8];
					for (int i = 0; i < length / 8; i++)
						staticRoutes[i] = new StaticRouterOption(reader);

					this.value = staticRoutes;
					break;
				case DhcpMessageOption.NetBIOSoverTCPIPNodeType:
					// The raw byte is cast straight to the enum. A number with no named member is
					// kept as it is rather than rejected.
					this.value = (DhcpTypes.NodeType)reader.ReadByte();
					break;
				case DhcpMessageOption.OptionOverload:
					this.value = (DhcpTypes.OptionOverload)reader.ReadByte();
					break;
				case DhcpMessageOption.MessageType:
					this.value = (DhcpTypes.MessageType)reader.ReadByte();
					break;
				case DhcpMessageOption.ParameterRequestList:
					// Each byte is one requested option code, kept in request order.
					byte[] tempArray = reader.ReadBytes(length);
					DhcpTypes.DhcpMessageOption[] parameters = new DhcpTypes.DhcpMessageOption[length];
					for (int i = 0; i < tempArray.Length; i++)
						parameters[i] = (DhcpMessageOption)tempArray[i];

					this.value = parameters;
					break;
				case DhcpMessageOption.ClientIdentifier:
					// ClientIdentifier reads itself from the option-local reader. ClientFqdn below
					// is also given the value length.
					this.value = new ClientIdentifier(reader);
					break;
				case DhcpMessageOption.FullyQualifiedDomainName:
					this.value = new ClientFqdn(reader, length);
					break;
				default:
					// Any code not listed above, including the numeric ones mapped to string in
					// messageTypes, is read in full as a string.
					this.value = reader.ReadString(length);
					break;
			}
		}

		public static Byte[] GetBytes(DhcpMessageOption messageCode, Object value)
		{
			Byte[] output = null;

			switch (messageCode)
			{
				case DhcpMessageOption.SubnetMask:
				case DhcpMessageOption.BroadcastAddress:
				case DhcpMessageOption.RouterSolicitationAddress:
				case DhcpMessageOption.RequestedIPAddress:
				case DhcpMessageOption.ServerIdentifier:
					IPAddress a = value as IPAddress;
					output = new byte[4 + 2];
					// GetAddressBytes gives 4 bytes for an IPv4 address, which exactly fills the
					// fixed 4-byte payload.
					Array.Copy(a.GetAddressBytes(), 0, output, 2, 4);
					break;
				case DhcpMessageOption.TimeOffset:
				case DhcpMessageOption.PathMTUAgingTimeout:
				case DhcpMessageOption.ARPCacheTimeout:
				case DhcpMessageOption.TCPKeepaliveInterval:
				case DhcpMessageOption.IPAddressLeaseTime:
				case DhcpMessageOption.RenewalT1Time:
				case DhcpMessageOption.RenewalT2Time:
					output = new byte[4 + 2];
					// Convert.ToInt64 accepts both int and uint values, so a negative int and a
					// uint above int.MaxValue, such as an infinite lease, both keep their 4 bytes.
					Array.Copy(Bytes.FromUInt32((uint)Convert.ToInt64(value)), 0, output, 2, 4);
					break;
				case DhcpMessageOption.Router:
				case DhcpMessageOption.TimeServer:
				case DhcpMessageOption.NameServer:
				case DhcpMessageOption.DomainNameServers:
				case DhcpMessageOption.LogServer:
				case DhcpMessageOption.CookieServer:
				case DhcpMessageOption.LPRServer:
				case DhcpMessageOption.ImpressServer:
				case DhcpMessageOption.ResourceLocationServer:
				case DhcpMessageOption.SwapServer:
				case DhcpMessageOption.NetworkInformationServers:
				case DhcpMessageOption.NetworkTimeProtocolServers:
				case DhcpMessageOption.NetBIOSoverTCPIPNameServer:
				case DhcpMessageOption.NetBIOSoverTCPIPDatagramDistributionServer:
				case DhcpMessageOption.XWindowSystemFontServer:
				case DhcpMessageOption.XWindowSystemDisplayManager:
				case DhcpMessageOption.NetworkInformationServicePlusServersOption:
				case DhcpMessageOption.MobileIPHomeAgentOption:
				case DhcpMessageOption.SMTPServerOption:
				case DhcpMessageOption.POPServerOption:
				case DhcpMessageOption.NNTPServerOption:
				case DhcpMessageOption.DefaultWWWServerOption:
				case DhcpMessageOption.DefaultFingerServerOption:
				case DhcpMessageOption.DefaultIRCOption:
				case DhcpMessageOption.StreetTalkServerOption:
				case DhcpMessageOption.StreetTalkDirectoryAssistanceServerOption:
					// Addresses are concatenated in array order, 4 bytes each for IPv4. Two
					// routers therefore give a 10-byte output whose length byte is 8.
					List<Byte> addresses = new List<byte>();
					IPAddress[] ipaddresses = value as IPAddress[];
					if (ipaddresses != null)
					{
						foreach (IPAddress ip in ipaddresses)
						{
							addresses.AddRange(ip.GetAddressBytes());
						}

						output = new byte[2 + addresses.Count];
						Array.Copy(addresses.ToArray(), 0, output, 2, addresses.Count);
					}
					break;
				case DhcpMessageOption.HostName:
				case DhcpMessageOption.MeritDumpFile:
				case DhcpMessageOption.DomainName:
				case DhcpMessageOption.RootPath:
				case DhcpMessageOption.ExtensionsPath:
				case DhcpMessageOption.NetworkInformationServicePlusDomainOption:
				case DhcpMessageOption.TFTPServerName:
				case DhcpMessageOption.BootfileName:

					// The payload is sized by the character count of value.ToString(). That size
					// matches the copied bytes when Bytes.FromString emits one byte per character.
					output = new byte[2 + value.ToString().Length];
					Array.Copy(Bytes.FromString(value.ToString()), 0, output, 2, value.ToString().Length);
					break;
				case DhcpMessageOption.BootFileSize:
				case DhcpMessageOption.MaximumDatagramReassemblySize:
				case DhcpMessageOption.InterfaceMTU:
				case DhcpMessageOption.MaximumDHCPMessageSize:
					output = new byte[2 + 2];
					// This is an unboxing cast, so value must be a boxed UInt16; a boxed int
					// throws InvalidCastException.
					Array.Copy(Bytes.FromUInt16((UInt16)value), 0, output, 2, 2);
					break;
				case DhcpMessageOption.IPForwarding:
				case DhcpMessageOption.NonLocaSourceRouting:
				case DhcpMessageOption.AllSubnetsAreLocal:
				case DhcpMessageOption.PerformMaskDiscovery:
				case DhcpMessageOption.MaskSupplier:
				case DhcpMessageOption.PerformRouterDiscovery:
				case DhcpMessageOption.TrailerEncapsulation:
				case DhcpMessageOption.EthernetEncapsulation:
				case DhcpMessageOption.TCPKeepaliveGarbage:
				case DhcpMessageOption.AutoConfigure:
					output = new byte[1 + 2];
					// The flag is written as one byte, 1 for true and 0 for false.
					if ((bool)value)
						output[2] = 1;
					else
						output[2] = 0;
					break;
				case DhcpMessageOption.PolicyFilter:
					PolicyFilterOption[] policyFilters = (PolicyFilterOption[])value;
					// Filters are placed back to back after the header, 8 bytes each. Filter i
					// starts at offset 2 + 8i, so the second one begins at 10.
					output = new byte[8 * policyFilters.Length + 2];
					for (int i = 0; i < policyFilters.Length; i++)
						Array.Copy(policyFilters[i].GetBytes(), 0, output, 2 + i * 8, 8);

					break;
				case DhcpMessageOption.DefaultIPTimeToLive:
				case DhcpMessageOption.TCPDefaultTTL:
					output = new byte[1 + 2];
					// Also an unboxing cast: value must be a boxed byte, not an int.
					output[2] = (byte)value;
					break;
				case DhcpMessageOption.PathMTUPlateauTable:
					List<Byte> bytes = new List<byte>();
					ushort[] plateaus = value as ushort[];

					// Each plateau adds its 2 bytes in order, so two plateaus make a 4-byte
					// payload and a length byte of 4.
					foreach (ushort num in plateaus)
						bytes.AddRange(Bytes.FromUInt16(num));

					output = new byte[2 + bytes.Count];
					Array.Copy(bytes.ToArray(), 0, output, 2, bytes.Count);
					break;
				case DhcpMessageOption.StaticRoute:
					StaticRouterOption[] staticRoutes = (StaticRouterOption[])value;
					// Same layout as the policy filters: 8 bytes per route, route i at offset 2 +
					// 8i.
					output = new byte[8 * staticRoutes.Length + 2];
					for (int i = 0; i < staticRoutes.Length; i++)
						Array.Copy(staticRoutes[i].GetBytes(), 0, output, 2 + i * 8, 8);

					break;
				case DhcpMessageOption.NetBIOSoverTCPIPNodeType:
					output = new byte[1 + 2];
					output[2] = (byte)value;
					break;
				case DhcpMessageOption.OptionOverload:
					output = new byte[1 + 2];
					output[2] = (byte)value;
					break;
				case DhcpMessageOption.MessageType:
					output = new byte[1 + 2];
					output[2] = (byte)value;
					break;
				case DhcpMessageOption.ParameterRequestList:
					DhcpMessageOption[] parameters = (DhcpMessageOption[])value;
					// One byte per requested code, in the array's order.
					output = new byte[parameters.Length + 2];
					for (int i = 0; i < parameters.Length; i++)
						output[i + 2] = (byte)parameters[i];

					break;
				case DhcpMessageOption.ClientIdentifier:
					// The payload is a fixed 7 bytes copied from the start of id.GetBytes().
					output = new byte[7 + 2];
					ClientIdentifier id = (ClientIdentifier)value;
					Array.Copy(id.GetBytes(), 0, output, 2, 7);
					break;
				case DhcpMessageOption.FullyQualifiedDomainName:
					var fqdn = (ClientFqdn)value;
					var fqdnBytes = fqdn.GetBytes();
					output = new byte[fqdnBytes.Length + 2];
					// This byte is set here and again, to the same value, by the shared tail
					// below.
					output[1] = (byte)fqdnBytes.Length;
					Array.Copy(fqdnBytes, 0, output, 2, fqdnBytes.Length);
					break;
				default:
					// Unlisted codes are written as text, matching the string fallback in the
					// reading constructor.
					output = new byte[value.ToString().Length + 2];
					Array.Copy(Bytes.FromString(value.ToString()), 0, output, 2, value.ToString().Length);
					break;
			}


			// Header bytes are written last, so each branch only sizes and fills the payload. The
			// length byte is the allocation size minus the 2 header bytes.
			output[0] = (byte)messageCode;
			output[1] = (byte)(output.Length - 2);

			return output;
		}

		/// <summary>
		/// Maps each option code to the CLR type its Value holds, mirroring the groups in the
		/// constructor's switch. It is filled once in the static constructor and only read
		/// afterwards.
		/// </summary>
		static Dictionary<DhcpMessageOption, Type> messageTypes;

		static DhcpOption()
		{
			messageTypes = new Dictionary<DhcpMessageOption, Type>();

			messageTypes.Add(DhcpMessageOption.SubnetMask, typeof(IPAddress));
			messageTypes.Add(DhcpMessageOption.BroadcastAddress, typeof(IPAddress));
			messageTypes.Add(DhcpMessageOption.RouterSolicitationAddress, typeof(IPAddress));
			messageTypes.Add(DhcpMessageOption.RequestedIPAddress, typeof(IPAddress));
			messageTypes.Add(DhcpMessageOption.ServerIdentifier, typeof(IPAddress));

			messageTypes.Add(DhcpMessageOption.TimeOffset, typeof(uint));
			messageTypes.Add(DhcpMessageOption.PathMTUAgingTimeout, typeof(uint));
			messageTypes.Add(DhcpMessageOption.ARPCacheTimeout, typeof(uint));
			messageTypes.Add(DhcpMessageOption.TCPKeepaliveInterval, typeof(uint));
			messageTypes.Add(DhcpMessageOption.IPAddressLeaseTime, typeof(uint));
			messageTypes.Add(DhcpMessageOption.RenewalT1Time, typeof(uint));
			messageTypes.Add(DhcpMessageOption.RenewalT2Time, typeof(uint));

			messageTypes.Add(DhcpMessageOption.Router, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.TimeServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.NameServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.DomainNameServers, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.LogServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.CookieServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.LPRServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.ImpressServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.ResourceLocationServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.SwapServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.NetworkInformationServers, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.NetworkTimeProtocolServers, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.NetBIOSoverTCPIPNameServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.NetBIOSoverTCPIPDatagramDistributionServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.XWindowSystemFontServer, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.XWindowSystemDisplayManager, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.NetworkInformationServicePlusServersOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.MobileIPHomeAgentOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.SMTPServerOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.POPServerOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.NNTPServerOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.DefaultWWWServerOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.DefaultFingerServerOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.DefaultIRCOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.StreetTalkServerOption, typeof(IPAddress[]));
			messageTypes.Add(DhcpMessageOption.StreetTalkDirectoryAssistanceServerOption, typeof(IPAddress[]));

			messageTypes.Add(DhcpMessageOption.HostName, typeof(string));
			messageTypes.Add(DhcpMessageOption.MeritDumpFile, typeof(string));
			messageTypes.Add(DhcpMessageOption.DomainName, typeof(string));
			messageTypes.Add(DhcpMessageOption.RootPath, typeof(string));
			messageTypes.Add(DhcpMessageOption.ExtensionsPath, typeof(string));
			messageTypes.Add(DhcpMessageOption.NetworkInformationServicePlusDomainOption, typeof(string));
			messageTypes.Add(DhcpMessageOption.TFTPServerName, typeof(string));
			messageTypes.Add(DhcpMessageOption.BootfileName, typeof(string));

			messageTypes.Add(DhcpMessageOption.BootFileSize, typeof(UInt16));
			messageTypes.Add(DhcpMessageOption.MaximumDatagramReassemblySize, typeof(UInt16));
			messageTypes.Add(DhcpMessageOption.InterfaceMTU, typeof(UInt16));
			messageTypes.Add(DhcpMessageOption.MaximumDHCPMessageSize, typeof(UInt16));

			messageTypes.Add(DhcpMessageOption.IPForwarding, typeof(bool));
			messageTypes.Add(DhcpMessageOption.NonLocaSourceRouting, typeof(bool));
			messageTypes.Add(DhcpMessageOption.AllSubnetsAreLocal, typeof(bool));
			messageTypes.Add(DhcpMessageOption.PerformMaskDiscovery, typeof(bool));
			messageTypes.Add(DhcpMessageOption.MaskSupplier, typeof(bool));
			messageTypes.Add(DhcpMessageOption.PerformRouterDiscovery, typeof(bool));
			messageTypes.Add(DhcpMessageOption.TrailerEncapsulation, typeof(bool));
			messageTypes.Add(DhcpMessageOption.EthernetEncapsulation, typeof(bool));
			messageTypes.Add(DhcpMessageOption.TCPKeepaliveGarbage, typeof(bool));
			messageTypes.Add(DhcpMessageOption.AutoConfigure, typeof(bool));

			messageTypes.Add(DhcpMessageOption.PolicyFilter, typeof(PolicyFilterOption[]));

			messageTypes.Add(DhcpMessageOption.DefaultIPTimeToLive, typeof(byte));
			messageTypes.Add(DhcpMessageOption.TCPDefaultTTL, typeof(byte));

			messageTypes.Add(DhcpMessageOption.PathMTUPlateauTable, typeof(UInt16[]));

			messageTypes.Add(DhcpMessageOption.StaticRoute, typeof(StaticRouterOption[]));

			messageTypes.Add(DhcpMessageOption.NetBIOSoverTCPIPNodeType, typeof(DhcpTypes.NodeType));
			messageTypes.Add(DhcpMessageOption.OptionOverload, typeof(OptionOverload));
			messageTypes.Add(DhcpMessageOption.MessageType, typeof(MessageType));

			messageTypes.Add(DhcpMessageOption.ParameterRequestList, typeof(DhcpMessageOption[]));

			messageTypes.Add(DhcpMessageOption.ClientIdentifier, typeof(ClientIdentifier));
			messageTypes.Add(DhcpMessageOption.FullyQualifiedDomainName, typeof(ClientFqdn));

			// Five codes given only by number are mapped to string. Dictionary.Add throws on a
			// repeated key, so each must differ from every named code above or the type fails to
			// initialize. Because they match no case in the reading constructor, they are decoded
			// by its default string branch.
			messageTypes.Add((DhcpMessageOption)40, typeof(string));
			messageTypes.Add((DhcpMessageOption)43, typeof(string));
			messageTypes.Add((DhcpMessageOption)47, typeof(string));
			messageTypes.Add((DhcpMessageOption)56, typeof(string));
			messageTypes.Add((DhcpMessageOption)60, typeof(string));
		}


		/// <summary>
		/// Formats a value as text according to the type listed for option; the indexer throws
		/// KeyNotFoundException for a code missing from messageTypes. Scalars, enums and the two
		/// single-object types use their own ToString. Arrays are written with a comma after every
		/// item, including the last.
		/// </summary>
		public static String OptionToString(DhcpMessageOption option, Object o)
		{
			Type t = messageTypes[option];

			if (t == typeof(IPAddress))
				return o.ToString();
			else if (t == typeof(uint))
				return o.ToString();
			else if (t == typeof(byte))
				return o.ToString();
			else if (t == typeof(UInt16))
				return o.ToString();
			else if (t == typeof(string))
				return o.ToString();
			else if (t == typeof(bool))
				return o.ToString();
			else if (t == typeof(DhcpTypes.NodeType))
				return o.ToString();
			else if (t == typeof(OptionOverload))
				return o.ToString();
			else if (t == typeof(MessageType))
				return o.ToString();
			else if (t == typeof(IPAddress[]))
			{
				IPAddress[] ips = o as IPAddress[];

				String output = "";
				foreach (IPAddress ip in ips)
					output += ip.ToString() + ",";

				return output;
			}
			else if (t == typeof(PolicyFilterOption[]))
			{
				PolicyFilterOption[] filteroptions = o as PolicyFilterOption[];

				String output = "";
				foreach (PolicyFilterOption filter in filteroptions)
					output += filter.ToString() + ",";

				return output;
			}
			else if (t == typeof(UInt16[]))
			{
				UInt16[] plateaus = o as UInt16[];

				String output = "";
				foreach (UInt16 plateau in plateaus)
					output += plateau.ToString() + ",";

				return output;
			}
			else if (t == typeof(StaticRouterOption[]))
			{
				StaticRouterOption[] routeroptions = o as StaticRouterOption[];

				String output = "";
				foreach (StaticRouterOption route in routeroptions)
					output += route.ToString() + ",";

				return output;
			}
			else if (t == typeof(DhcpMessageOption[]))
			{
				DhcpMessageOption[] parameters = o as DhcpMessageOption[];

				String output = "";
				// Codes print as enum names, or as plain numbers when the value has no named
				// member.
				foreach (DhcpMessageOption parameter in parameters)
					output += parameter.ToString() + ",";

				return output;
			}
			else if (t == typeof(ClientIdentifier))
				return o.ToString();
			else if (t == typeof(ClientFqdn))
				return o.ToString();
			else
				return "<Unknown>";
		}

		/// <summary>
		/// Parses s into the type listed for option, as the inverse of OptionToString for the types
		/// it has branches for. The Parse methods throw on malformed text, the indexer throws for
		/// an unmapped code, and listed types with no branch here return null.
		/// </summary>
		public static Object StringToObject(DhcpMessageOption option, string s)
		{
			Type t = messageTypes[option];

			if (t == typeof(IPAddress))
				return IPAddress.Parse(s);
			else if (t == typeof(uint))
				return uint.Parse(s);
			else if (t == typeof(byte))
				return byte.Parse(s);
			else if (t == typeof(string))
				return s;
			else if (t == typeof(bool))
				return bool.Parse(s);
			else if (t == typeof(DhcpTypes.NodeType))
				return Enum.Parse(t, s);
			else if (t == typeof(OptionOverload))
				return Enum.Parse(t, s);
			else if (t == typeof(MessageType))
				return Enum.Parse(t, s);
			else if (t == typeof(IPAddress[]))
			{
				string[] ips = s.Split(',');
				List<IPAddress> output = new List<IPAddress>();
				foreach (string ip in ips)
				{
					if (ip != "")
						output.Add(IPAddress.Parse(ip));
				}
				return output.ToArray();
			}
			else if (t == typeof(ushort[]))
			{
				// typeof(ushort[]) is the same type as the UInt16[] in messageTypes, so this
				// branch handles PathMTUPlateauTable.
				string[] strings = s.Split(',');
				List<ushort> output = new List<ushort>();
				foreach (string str in strings)
				{
					if (str != "")
						output.Add(ushort.Parse(str));
				}
				return output.ToArray();
			}
			else if (t == typeof(ClientIdentifier))
				return ClientIdentifier.Parse(s);
			else
				return null;
		}
	}
}
