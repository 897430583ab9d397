/*
 * Identifies a DHCP client by a hardware type and a physical address, and can serve as a
 * dictionary key because Equals and GetHashCode both use just these two values. It can be built
 * directly or read from a DhcpDataReader as a type byte followed by an address. GetBytes writes it
 * back as a 7-byte block, and ToString and Parse convert it to and from text.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace RalvedorGrant.Net.Dhcp
{
    [DebuggerDisplay("HardwareType = {HardwareType}, PhysicalAddress = {PhysicalAddress}")]
    public class ClientIdentifier
    {
        #region Members

        private DhcpTypes.HardwareType hardwareType;
        private PhysicalAddress physicalAddress;

        #endregion

        #region Properties

        public DhcpTypes.HardwareType HardwareType
        {
            get { return hardwareType; }
            set { hardwareType = value; }
        }
        public PhysicalAddress PhysicalAddress
        {
            get { return physicalAddress; }
            set { physicalAddress = value; }
        }

        #endregion

        #region Constructors

        public ClientIdentifier()
        {
        }

        /// <summary>
        /// Without an explicit type the identifier uses Ethernet10Mb, the same type the DhcpScope
        /// loaders assign to every stored entry.
        /// </summary>
        public ClientIdentifier(PhysicalAddress physicalAddress)
        {
            hardwareType = DhcpTypes.HardwareType.Ethernet10Mb;
            this.physicalAddress = physicalAddress;
        }

        public ClientIdentifier(DhcpTypes.HardwareType hardwareType, PhysicalAddress physicalAddress)
        {
            this.hardwareType = hardwareType;
            this.physicalAddress = physicalAddress;
        }

        internal ClientIdentifier(DhcpDataReader reader)
        {
            hardwareType = (DhcpTypes.HardwareType)reader.ReadByte();
            physicalAddress = reader.ReadPhysicalAddress();
        }

        #endregion
        
        public byte[] GetBytes()
        {
            // The layout is the type byte followed by exactly six address bytes. An address
            // shorter than six bytes makes Array.Copy throw, and any bytes past the sixth are
            // dropped.
            byte[] bytes = new byte[7];
            bytes[0] = (byte)hardwareType;
            Array.Copy(physicalAddress.GetAddressBytes(), 0, bytes, 1, 6);
            return bytes;
        }

        #region Object Overrides

        public override string ToString()
        {
            return hardwareType.ToString() + " " + physicalAddress.ToString();
        }

        /// <summary>
        /// This stays consistent with Equals: two identifiers that compare equal have equal types
        /// and equal addresses, so their summed hashes match.
        /// </summary>
        public override int GetHashCode()
        {
            // Add the serveral hashcodes together
            return hardwareType.GetHashCode() + physicalAddress.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ClientIdentifier other = obj as ClientIdentifier;
            if (other == null)
            {
                return false;
            }

            if (hardwareType != other.hardwareType)
            {
                return false;
            }

            if (!physicalAddress.Equals(other.physicalAddress))
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Reads the form ToString produces, such as "Ethernet10Mb 001122334455": the text before
        /// the first space is the enum name and the rest is the address. Input without a space
        /// makes Substring throw.
        /// </summary>
        public static ClientIdentifier Parse(string s)
        {
            ClientIdentifier identifier = new ClientIdentifier();

            int pos = s.IndexOf(' ');
            identifier.hardwareType = (DhcpTypes.HardwareType)Enum.Parse(typeof(DhcpTypes.HardwareType), s.Substring(0, pos));
            identifier.physicalAddress = PhysicalAddress.Parse(s.Substring(pos + 1));

            return identifier;
        }
    }
}
