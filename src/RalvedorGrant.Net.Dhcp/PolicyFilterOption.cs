/*
 * Holds a destination and mask pair as an 8-byte value. The reader constructor reads the
 * destination and then the mask as IP addresses, and GetBytes writes them back in that order, four
 * bytes each.
 */
using System;
using System.Net;

namespace RalvedorGrant.Net.Dhcp
{
    class PolicyFilterOption
    {
        #region Members

        private IPAddress destination;
        private IPAddress mask;

        #endregion

        #region Properties

        public IPAddress Destination
        {
            get { return destination; }
            set { destination = value; }
        }
        public IPAddress Mask
        {
            get { return mask; }
            set { mask = value; }
        }

        #endregion

        #region Constructors

        public PolicyFilterOption()
        {
        }

        public PolicyFilterOption(IPAddress destination, IPAddress mask)
        {
            this.destination = destination;
            this.mask = mask;
        }

        internal PolicyFilterOption(DhcpDataReader reader)
        {
            destination = reader.ReadIPAddress();
            mask = reader.ReadIPAddress();
        }

        #endregion
        
        public byte[] GetBytes()
        {
            // Both addresses must be IPv4. Array.Copy takes exactly four bytes from each, so only
            // the first four bytes of a longer address are written.
            byte[] bytes = new byte[8];
            Array.Copy(destination.GetAddressBytes(), 0, bytes, 0, 4);
            Array.Copy(mask.GetAddressBytes(), 0, bytes, 4, 4);
            return bytes;
        }
    }
}
