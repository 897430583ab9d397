using System.Linq;

namespace RalvedorGrant.Net.Dhcp.DhcpTypes
{
  public enum LeaseState
  {
    Pending,
    Active,
    Expired
  }

  /// <summary>
  /// Values match the op byte that starts every message.
  /// </summary>
  public enum MessageOpCode : byte
  {
    Request = 0x01,
    Reply = 0x02
  }

  public enum MessageType : byte
  {
    Discover = 1, //Client broadcast to locate available servers.
    Offer = 2, //Server to client in response to DHCPDISCOVER with offer of configuration parameters.
    Request = 3, //Client message to servers either (a) requesting offered parameters from one server and implicitly declining offers from all others, (b) confirming correctness of previously allocated address after, e.g., system reboot, or (c) extending the lease on a particular network address.
    Decline = 4, //Client to server indicating network address is already in use.
    Ack = 5, //Server to client with configuration parameters, including committed network address.
    Nack = 6, //Server to client indicating client's notion of network address is incorrect (e.g., client has moved to new subnet) or client's lease as expired
    Release = 7, //Client to server relinquishing network address and cancelling remaining lease.
    Inform = 8// From client to server, asking only for local configuration parameters; client already has externally configured network address.
  }

  /// <summary>
  /// Values say which fixed header fields carry extra options; Both is the two flags together.
  /// </summary>
  public enum OptionOverload : byte
  {
    FileField = 1,
    SNameField = 2,
    Both = 3
  }

  /// <summary>
  /// Each node kind is a separate bit, so values can be tested as flags.
  /// </summary>
  public enum NodeType : byte
  {
    B = 0x01,
    P = 0x02,
    M = 0x04,
    H = 0x08
  }

  /// <summary>
  /// ARP hardware type carried in htype and in the client identifier.
  /// </summary>
  public enum HardwareType : byte
  {
    Ethernet10Mb = 1
  }

  /// <summary>
  /// DHCP option codes (RFC 2132).
  /// </summary>
  public enum DhcpMessageOption : byte
  {
    SubnetMask = 1,
    TimeOffset = 2,
    Router = 3,
    TimeServer = 4,
    NameServer = 5,
    DomainNameServers = 6,
    LogServer = 7,
    CookieServer = 8,
    LPRServer = 9,
    ImpressServer = 10,
    ResourceLocationServer = 11,
    HostName = 12,
    BootFileSize = 13,
    MeritDumpFile = 14,
    DomainName = 15,
    SwapServer = 16,
    RootPath = 17,
    ExtensionsPath = 18,
    IPForwarding = 19,
    NonLocaSourceRouting = 20,
    PolicyFilter = 21,
    MaximumDatagramReassemblySize = 22,
    DefaultIPTimeToLive = 23,
    PathMTUAgingTimeout = 24,
    PathMTUPlateauTable = 25,
    InterfaceMTU = 26,
    AllSubnetsAreLocal = 27,
    BroadcastAddress = 28,
    PerformMaskDiscovery = 29,
    MaskSupplier = 30,
    PerformRouterDiscovery = 31,
    RouterSolicitationAddress = 32,
    StaticRoute = 33,
    TrailerEncapsulation = 34,
    ARPCacheTimeout = 35,
    EthernetEncapsulation = 36,
    TCPDefaultTTL = 37,
    TCPKeepaliveInterval = 38,
    TCPKeepaliveGarbage = 39,
    NetworkInformationServers = 41,
    NetworkTimeProtocolServers = 42,
    NetBIOSoverTCPIPNameServer = 44,
    NetBIOSoverTCPIPDatagramDistributionServer = 45,
    NetBIOSoverTCPIPNodeType = 46,
    XWindowSystemFontServer = 48,
    XWindowSystemDisplayManager = 49,
    RequestedIPAddress = 50,
    IPAddressLeaseTime = 51,
    OptionOverload = 52,
    MessageType = 53,
    ServerIdentifier = 54,
    ParameterRequestList = 55,
    MaximumDHCPMessageSize = 57,
    RenewalT1Time = 58,
    RenewalT2Time = 59,
    ClientIdentifier = 61,
    NetworkInformationServicePlusDomainOption = 64,
    NetworkInformationServicePlusServersOption = 65,
    TFTPServerName = 66,
    BootfileName = 67,
    MobileIPHomeAgentOption = 68,
    SMTPServerOption = 69,
    POPServerOption = 70,
    NNTPServerOption = 71,
    DefaultWWWServerOption = 72,
    DefaultFingerServerOption = 73,
    DefaultIRCOption = 74,
    StreetTalkServerOption = 75,
    StreetTalkDirectoryAssistanceServerOption = 76,
    FullyQualifiedDomainName = 81,
    AutoConfigure = 116
  }
}
