/*
 * Reads DHCP wire fields from a BinaryReader in network (big-endian) order. Multi-byte integers
 * are built one byte at a time, most significant first, instead of using BinaryReader's
 * little-endian readers. Addresses are taken from fixed 4- and 6-byte runs, and strings are
 * decoded as ASCII.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace RalvedorGrant.Net.Dhcp
{
  class DhcpDataReader
  {
    BinaryReader reader;

    public DhcpDataReader(BinaryReader reader)
    {
      this.reader = reader;
    }

    public byte ReadByte()
    { return reader.ReadByte(); }

    public byte[] ReadBytes(int length)
    { return reader.ReadBytes(length); }

    /// <summary>
    /// Any nonzero byte converts to true.
    /// </summary>
    public bool ReadBoolean()
    { return Convert.ToBoolean(ReadByte()); }

    public byte PeekByte()
    {
      var b = reader.ReadByte();
      // Stepping Position back one makes the next read return the same byte, so the base stream
      // must be seekable.
      reader.BaseStream.Position -= 1;
      return b;
    }

    // Higher-order data types

    public short ReadShort()
    { return (short)((reader.ReadByte()) << 8 | (reader.ReadByte())); }

    public ushort ReadUShort()
    { return (ushort)((reader.ReadByte() << 8 | reader.ReadByte())); }

    /// <summary>
    /// Bytes 00 00 0E 10 shift into 0x00000E10, which is 3600.
    /// </summary>
    public UInt32 ReadUInt()
    { return (UInt32)(reader.ReadByte() << 24 | reader.ReadByte() << 16 | reader.ReadByte() << 8 | reader.ReadByte()); }

    public int ReadInt()
    { return (reader.ReadByte() << 24 | (reader.ReadByte() << 16 | reader.ReadByte() << 8 | reader.ReadByte())); }

    public IPAddress ReadIPAddress()
    { return new IPAddress(reader.ReadBytes(4)); }

    public PhysicalAddress ReadPhysicalAddress()
    {
      return new PhysicalAddress(reader.ReadBytes(6));
    }

    public string ReadString(int length)
    { return Encoding.ASCII.GetString(reader.ReadBytes(length)); }

    public Stream BaseStream
    { get { return reader.BaseStream; } }
  }
}
