#define TRACE
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Collections.Generic;
using static RalvedorGrant.Net.Dhcp.Common.Tools;
using System.IO;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using System;
using System.Diagnostics;

namespace RalvedorGrant.Net.Dhcp {
    [DebuggerDisplay("OpCode = {OpCode}, Options.Count = {Options.Count}")]
    public class DhcpMessage {
        #region Private Member Declarations
        private DhcpOptionCollection options;
        private MessageOpCode op;
        private HardwareType htype;
        /// <summary>
        /// Defaults to 6, the Ethernet MAC length.
        /// </summary>
        private byte hlen = 6;
        private byte hops;
        private uint xid;
        private ushort secs;
        private ushort flags;
        private IPAddress ciaddr;
        private IPAddress yiaddr;
        private IPAddress siaddr;
        private IPAddress giaddr;
        private PhysicalAddress chaddr;
        private string sname = "";
        private string file = "";
        #endregion

        #region Public Properties
        public MessageOpCode OpCode {
            get { return op; }
            set { op = value; }
        }

        public HardwareType HardwareType {
            get { return htype; }
            set { htype = value; }
        }

        public byte HardwareAddresLength {
            get { return hlen; }
            set { hlen = value; }
        }

        public byte Hops {
            get { return hops; }
            set { hops = value; }
        }

        public uint TransactionID {
            get { return xid; }
            set { xid = value; }
        }

        public ushort ElapsedSeconds {
            get { return secs; }
            set { secs = value; }
        }

        public ushort Flags {
            get { return flags; }
            set { flags = value; }
        }

        public IPAddress ClientAddress {
            get { return ciaddr; }
            set { ciaddr = value; }
        }

        public IPAddress YourClientAddress {
            get { return yiaddr; }
            set { yiaddr = value; }
        }

        public IPAddress NextServerAddress {
            get { return siaddr; }
            set { siaddr = value; }
        }

        public IPAddress RelayAgentAddress {
            get { return giaddr; }
            set { giaddr = value; }
        }

        public PhysicalAddress ClientHardwareAddress {
            get { return chaddr; }
            set { chaddr = value; }
        }

        public string ServerHostName {
            get { return sname; }
            set { sname = value; }
        }

        public string BootFilename {
            get { return file; }
            set { file = value; }
        }

        public DhcpOptionCollection Options {
            get { return options; }
        }
        #endregion

        //offset length	description
        //0      1		op - message op code / message type. 1 = BOOTREQUEST, 2 = BOOTREPLY
        //1      1		htype - hardware address type. 1 = 10mb ethernet
        //2      1		hlen - hardware address length.
        //3      1		hops - set 0
        //4      4		xid - transaction id
        //8      2		secs - filled in by client, sec from boot / negotiation process
        //10     2		flags - Assuming MSN is ignoring broadcast flag. Only bit that has meaning. -0 Broadcast only, else unicast
        //12     4		ciaddr - client IP address. If in BOUND,RENEW or REBINDING, it's bunk. Filled in only if client can respond to
        //                          arp request with correct IP.
        //16     4		yiaddr - 'your' client IP address. Server returns IP address being assigned.
        //20     4		siaddr - next server IP address
        //24     4		giaddr - relay agent ip address
        //28     16		chaddr - client hardware address
        //44     64		sname - optional - server host name, null terminated string. Options used here are 
        //                          identified in the option field
        //108    128		file - Boot file name, null terminated string
        //236    var	options- (min length = 312 bytes), with first four octets =  (99, 130, 83, 99) = (63 hex, 82 hex, 53 hex, 63 hex)

        /// <summary>
        ///		Creates a new DhcpMessage class with default values set.  Creates an empty options collection.
        /// </summary>
        public DhcpMessage() {
            //don't want these to be null
            this.ClientAddress = IPAddress.Any;
            this.NextServerAddress = IPAddress.Any;
            this.RelayAgentAddress = IPAddress.Any;
            this.YourClientAddress = IPAddress.Any;
            // Fixed widths match the 64-byte sname and 128-byte file fields so GetBytes keeps the
            // layout without truncation; NULs leave both fields empty on the wire.
            sname = new String('\0', 64);
            file = new String('\0', 128);
            options = new DhcpOptionCollection();
        }

        /// <summary>
        /// Written and compared in network byte order as 63 82 53 63.
        /// </summary>
        static uint MagicCookie = 0x63825363;
        
        /// <summary>
        /// Everything but the options is copied so the reply keeps the request's transaction ID and
        /// client hardware address; op is switched to Reply and options start empty.
        /// </summary>
        public static DhcpMessage ReplyFromRequest(DhcpMessage request) {
            DhcpMessage m = new DhcpMessage();
            m.op = MessageOpCode.Reply;
            m.htype = request.htype;
            m.hlen = request.hlen;
            m.hops = request.hops;
            m.xid = request.xid;
            m.secs = request.secs;
            m.flags = request.flags;
            m.ciaddr = request.ciaddr;
            m.yiaddr = request.yiaddr;
            m.siaddr = request.siaddr;
            m.giaddr = request.giaddr;
            m.chaddr = request.chaddr;
            m.sname = request.sname;
            m.file = request.file;
            return m;
        }

        public static DhcpMessage Parse(byte[] buffer) {
            DhcpMessage m = new DhcpMessage();
            MemoryStream stream = new MemoryStream(buffer);
            DhcpDataReader data = new DhcpDataReader(new BinaryReader(stream));
            m.op = (MessageOpCode)data.ReadByte();
            m.htype = (HardwareType)data.ReadByte();
            m.hlen = data.ReadByte();
            m.hops = data.ReadByte();
            m.xid = data.ReadUInt();
            m.secs = data.ReadUShort();
            m.flags = data.ReadUShort();
            m.ciaddr = data.ReadIPAddress();
            m.yiaddr = data.ReadIPAddress();
            m.siaddr = data.ReadIPAddress();
            m.giaddr = data.ReadIPAddress();
            // Reads the hardware address at offset 28; the skip of 10 below makes the 16-byte
            // chaddr field, so this read must take 6 bytes or sname starts at the wrong offset.
            m.chaddr = data.ReadPhysicalAddress();
            data.ReadBytes(10);
            m.sname = data.ReadString(64);
            m.file = data.ReadString(128);

            // A bad cookie is only reported; parsing continues.
            uint testcookie = data.ReadUInt();
            if (DhcpMessage.MagicCookie != testcookie) {
                Console.WriteLine("Broken!");
            }
            // Stops at the End option (255) or at the end of the buffer, so packets without an End
            // option still parse.
            while (stream.Position < stream.Length && data.PeekByte() != 255) {
                DhcpOption option = new DhcpOption(data);
                // Indexed assignment means a repeated option code keeps its last value.
                m.options[option.MessageCode] = option.Value;
            }
            return m;
        }

        /// <summary>
        ///		Returns byte array suitable for transmission according to the DHCP specification.
        /// </summary>
        public byte[] GetBytes() {
            List<byte> buffer = new List<byte>();
            //stuff in the first 44 bytes
            buffer.Add((byte)this.op);
            buffer.Add((byte)this.htype);
            buffer.Add(this.hlen);
            buffer.Add(this.hops);
            // xid, secs and flags are written big-endian, most significant byte first, as network
            // byte order requires.
            buffer.Add((byte)((this.xid & 0xff000000) >> 24));
            buffer.Add((byte)((this.xid & 0x00ff0000) >> 16));
            buffer.Add((byte)((this.xid & 0x0000ff00) >> 8));
            buffer.Add((byte)((this.xid & 0x000000ff)));
            buffer.Add((byte)((this.secs & 0xff00) >> 8));
            buffer.Add((byte)(this.secs & 0xff));
            buffer.Add((byte)((this.flags & 0xff00) >> 8));
            buffer.Add((byte)(this.flags & 0xff));
            buffer.AddRange(this.ciaddr.GetAddressBytes());
            buffer.AddRange(this.yiaddr.GetAddressBytes());
            buffer.AddRange(this.siaddr.GetAddressBytes());
            buffer.AddRange(this.giaddr.GetAddressBytes());
            buffer.AddRange(this.chaddr.GetAddressBytes());
            //pad out the last 10 bytes of the chaddr field
            buffer.Add(0); buffer.Add(0); buffer.Add(0); buffer.Add(0); buffer.Add(0);
            buffer.Add(0); buffer.Add(0); buffer.Add(0); buffer.Add(0); buffer.Add(0);
            // Trims or pads sname and file to exactly 64 and 128 characters so the cookie lands at
            // offset 236; this also rewrites the stored fields.
            this.sname = CleanString(sname, 64);
            this.file = CleanString(file, 128);
            // ASCII encoding gives one byte per character, so the field widths in bytes equal the
            // string lengths.
            buffer.AddRange(new ASCIIEncoding().GetBytes(sname)); 
            buffer.AddRange(new ASCIIEncoding().GetBytes(file));
            buffer.AddRange(Bytes.FromUInt32(DhcpMessage.MagicCookie));
            //add options
            foreach (DhcpMessageOption key in this.options.Keys) {
                buffer.AddRange(DhcpOption.GetBytes(key, this.options[key]));
            }
            // add End Option of 255
            buffer.Add(255);
            //pad out end of datagram until multiple of 10
            int mod = buffer.Count % 10;
            if (mod > 0) {
                buffer.AddRange(new byte[10 - mod]);
            }
            // pad datagram to 300 bytes total
            if (buffer.Count < 300) {
                buffer.AddRange(new byte[300 - buffer.Count]);
            }
            return buffer.ToArray();
        }

        public override string ToString() {
            StringBuilder s = new StringBuilder();
            s.Append(String.Format("Op: {0}\r\n", op));
            s.Append(String.Format("HType: {0}\r\n", htype));
            s.Append(String.Format("HLen: {0}\r\n", hlen));
            s.Append(String.Format("Hops: {0}\r\n", hops));
            s.Append(String.Format("Xid: {0}\r\n", xid));
            s.Append(String.Format("Secs: {0}\r\n", secs));
            s.Append(String.Format("Flags: {0}\r\n", flags));
            s.Append(String.Format("Ciaddr: {0}\r\n", ciaddr));
            s.Append(String.Format("Yiaddr: {0}\r\n", yiaddr));
            s.Append(String.Format("Siaddr: {0}\r\n", siaddr));
            s.Append(String.Format("Giaddr: {0}\r\n", giaddr));
            s.Append(String.Format("Chaddr: {0}\r\n", chaddr));
            // NUL padding from parsed packets is stripped for display.
            s.Append(String.Format("Sname: {0}\r\n", sname.Replace("\0", "").Trim() + " "));
            s.Append(String.Format("File: {0}\r\n", file.Replace("\0", "").Trim()));
            foreach (DhcpMessageOption key in options.Keys) {
                object o = options[key];
                // Array-valued options are listed element by element, skipping null entries.
                if (o is Array) {
                    s.Append(string.Format("\tOption: {0} - ", key));
                    try {
                        Array a = (Array)o;
                        foreach (object so in a) {
                            if (so != null) {
                                s.Append(so.ToString() + ", ");
                            }
                        }
                    } catch (Exception ex) {
                        // A failure while listing array elements is traced and the dump continues.
                        if (new TraceSwitch("ServerTraceSwitch", "", "0").TraceError) {
                            Trace.WriteLine(DateTime.Now.ToString("o"));
                            Trace.WriteLine(ex.ToString());
                        }
                    }
                    s.Append("\r\n");
                } else {
                    s.Append(String.Format("\tOption: {0} - {1}\r\n", key, o));
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// Pads with NULs to reach the field width.
        /// </summary>
        private static string CleanString(string s, int desiredLength) {
            if (s.Length < desiredLength) {
                s += new string('\0', desiredLength - s.Length);
            } else if (s.Length > desiredLength) {
                s = s.Substring(0, desiredLength);
            }
            return s;
        }
    }
}
