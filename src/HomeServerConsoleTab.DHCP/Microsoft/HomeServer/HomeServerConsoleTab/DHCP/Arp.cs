using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Microsoft.HomeServer.HomeServerConsoleTab.DHCP
{
    /// <summary>
    /// Resolves an IPv4 address to the physical address of the computer that has it.
    /// </summary>
    public static class Arp
    {
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(uint destIP, uint srcIP, byte[] macAddr, ref uint physicalAddrLen);

        /// <summary>
        /// Returns PhysicalAddress.None when the address can't be resolved.
        /// </summary>
        public static PhysicalAddress GetPhysicalAddress(IPAddress address)
        {
            byte[] macAddr = new byte[6];
            uint length = (uint)macAddr.Length;
            // SendARP takes the address in network byte order, as its bytes stand.
            uint destination = BitConverter.ToUInt32(address.GetAddressBytes(), 0);

            if (SendARP(destination, 0, macAddr, ref length) != 0)
            {
                return PhysicalAddress.None;
            }

            Array.Resize(ref macAddr, (int)length);
            return new PhysicalAddress(macAddr);
        }
    }
}
