/*
 * Holds a destination and router address pair as an 8-byte value. The reader constructor reads the
 * destination and then the router, and GetBytes writes them in the same order, four bytes each.
 */
using System;
using System.Net;

namespace RalvedorGrant.Net.Dhcp
{
    class StaticRouterOption
    {
        #region Members

        private IPAddress destination;
        private IPAddress router;

        #endregion

        #region Properites

        public IPAddress Destination
        {
            get { return destination; }
            set { destination = value; }
        }
        public IPAddress Router
        {
            get { return router; }
            set { router = value; }
        }

        #endregion

        #region Constructors

        public StaticRouterOption()
        {
        }

        public StaticRouterOption(IPAddress destination, IPAddress router)
        {
            this.destination = destination;
            this.router = router;
        }

        internal StaticRouterOption(DhcpDataReader reader)
        {
            destination = reader.ReadIPAddress();
            router = reader.ReadIPAddress();
        }

        #endregion
        
        public byte[] GetBytes()
        {
            // Both addresses must be IPv4: four bytes are copied from each, so only the first four
            // bytes of a longer address are written. The destination always occupies bytes 0 to 3.
            byte[] bytes = new byte[8];
            Array.Copy(destination.GetAddressBytes(), 0, bytes, 0, 4);
            Array.Copy(router.GetAddressBytes(), 0, bytes, 4, 4);
            return bytes;
        }
    }
}
