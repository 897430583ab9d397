/*
 * Holds small address and byte helpers: an ordering of IP addresses, an inclusive range check
 * built on it, and conversions of strings, integers and booleans to byte arrays, with integers
 * written most significant byte first.
 */
using System;
using System.Net;
using System.Text;
using RalvedorGrant.Net.Dhcp;

namespace RalvedorGrant.Net.Dhcp.Common
{
    public static class Tools
    {
        public static int CompareAddresses(IPAddress ip1, IPAddress ip2)
        {
            Byte[] bytesAddressStart = ip1.GetAddressBytes();
            Byte[] bytesAddressSearch = ip2.GetAddressBytes();
            for (int i = 0; i < bytesAddressStart.Length; i++)
            {
                if (bytesAddressStart[i] > bytesAddressSearch[i])
                {
                    return -1;
                }
                else if (bytesAddressStart[i] < bytesAddressSearch[i])
                {
                    return 1;
                }
            }

            return 0;
        }

        public static bool IsAddressInRange(IPAddress start, IPAddress end, IPAddress address)
        {
            // Validate minimum
            if (CompareAddresses(start, address) == -1)
            {
                return false;
            }

            // Validate maximum
            if (CompareAddresses(end, address) == 1)
            {
                return false;
            }

            // All done - it's valid
            return true;
        }

        #region Nested type: Bytes

        public static class Bytes
        {
            public static byte[] FromString(string value)
            {
                ASCIIEncoding encoding = new ASCIIEncoding();
                return encoding.GetBytes(value);
            }

            public static byte[] FromInt32(int value)
            {
                // The unsigned cast keeps the bit pattern, so -1 becomes FF FF FF FF.
                return FromUInt32((uint) value);
            }

            public static byte[] FromUInt32(uint value)
            {
                // For example, 0x0A000001 gives 10, 0, 0, 1.
                byte[] buffer = new byte[4];
                buffer[0] = (byte) ((value >> 24) & 0xFF);
                buffer[1] = (byte) ((value >> 16) & 0xFF);
                buffer[2] = (byte) ((value >> 8) & 0xFF);
                buffer[3] = (byte) ((value >> 0) & 0xFF);
                return buffer;
            }

            public static byte[] FromInt16(short value)
            {
                return FromUInt16((ushort) value);
            }

            public static byte[] FromUInt16(ushort value)
            {
                byte b1 = (byte) ((value >> 8) & 0xFF);
                byte b2 = (byte) ((value >> 0) & 0xFF);
                return new byte[] {b1, b2};
            }

            public static byte FromBoolean(bool value)
            {
                return (byte) (value == true ? 1 : 0);
            }
        }

        #endregion
    }
}
