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
}
