/*
 * Parses and rebuilds a client FQDN option body: one flag byte holding four booleans in its low
 * bits, two single-byte codes, then an ASCII name that fills the rest of the option. The internal
 * constructor reads that layout from a DhcpDataReader given the option length, and GetBytes writes
 * the same layout back. A read followed by GetBytes therefore reproduces the low four flag bits,
 * both codes and the name.
 */
using System;

namespace RalvedorGrant.Net.Dhcp
{
    public class ClientFqdn
    {
        #region Members

        private bool n;
        private bool e;
        private bool o;
        private bool s;
        private byte rcode1;
        private byte rcode2;
        private string name;

        #endregion

        #region Properties

        public bool N
        {
            get { return n; }
            set { n = value; }
        }
        public bool E
        {
            get { return e; }
            set { e = value; }
        }
        public bool O
        {
            get { return o; }
            set { o = value; }
        }
        public bool S
        {
            get { return s; }
            set { s = value; }
        }
        public byte RCode1
        {
            get { return rcode1; }
            set { rcode1 = value; }
        }
        public byte RCode2
        {
            get { return rcode2; }
            set { rcode2 = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// length is the whole option length including the three fixed bytes. For example, length
        /// 10 with flag byte 0x09 gives N and S true, E and O false, and a 7-byte name. A length of
        /// 3 or less reads no name and leaves it empty.
        /// </summary>
        internal ClientFqdn(DhcpDataReader reader, int length)
        {
            byte flags = reader.ReadByte();
            n = ((flags & 0x08) >> 3) == 1 ? true : false;
            e = ((flags & 0x04) >> 2) == 1 ? true : false;
            o = ((flags & 0x02) >> 1) == 1 ? true : false;
            s = ((flags & 0x01) >> 0) == 1 ? true : false;
            rcode1 = reader.ReadByte();
            rcode2 = reader.ReadByte();
            length -= 3;
            name = length > 0 ? reader.ReadString(length) : string.Empty;
        }

        #endregion

        public byte[] GetBytes()
        {
            // The size assumes one byte per character, which holds for ASCIIEncoding. The upper
            // four bits of the flag byte are always written as zero.
            byte[] bytes = new byte[3 + name.Length];

            // Copy flags
            bytes[0] = 0;
            bytes[0] |= (byte)((n ? 1 : 0) << 3);
            bytes[0] |= (byte)((e ? 1 : 0) << 2);
            bytes[0] |= (byte)((o ? 1 : 0) << 1);
            bytes[0] |= (byte)((s ? 1 : 0) << 0);

            // Copy rcodes
            bytes[1] = rcode1;
            bytes[2] = rcode2;

            // Copy name
            byte[] nameBytes = (new System.Text.ASCIIEncoding()).GetBytes(name);
            Array.Copy(nameBytes, 0, bytes, 3, nameBytes.Length);

            return bytes;
        }

        #region Object Overrides

        public override string ToString()
        {
            return "Fqdn: " + Name;
        }

        #endregion
    }
}
