/*
 * Holds a fixed pairing of a client hardware address to an IP address, with an optional name and
 * description, and exposes it to XML serialization as strings. The serializer ignores the typed
 * address properties, so the string properties carry the addresses both ways: they parse when set
 * and format when read.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;

namespace RalvedorGrant.Net.Dhcp {
    /// <summary>
    /// XmlInclude lets the serializer write and read DhcpLease instances wherever a DhcpReservation
    /// is declared.
    /// </summary>
    [XmlRoot("Bah Wonk Narf")]
    [XmlInclude(typeof(DhcpLease))]
    [DebuggerDisplay("PhysicalAddress = {PhysicalAddress}, ClientAddress = {ClientAddress}")]
    public class DhcpReservation {
        IPAddress clientAddress;
        PhysicalAddress physicalAddress;
        string name;
        string description;

        [XmlIgnore()]
        public IPAddress ClientAddress {
            get {
                return this.clientAddress;
            }
            protected set {
                this.clientAddress = value;
            }
        }

        [XmlIgnore()]
        public PhysicalAddress PhysicalAddress {
            get {
                return this.physicalAddress;
            }
            protected set {
                physicalAddress = value;
            }
        }

        /// <summary>
        /// Setting parses with IPAddress.Parse, which throws FormatException on malformed text;
        /// getting throws if no address has been assigned yet, as after the parameterless
        /// constructor.
        /// </summary>
        public string ClientAddressString {
            get {
                return clientAddress.ToString();
            }
            set {
                clientAddress = IPAddress.Parse(value);
            }
        }

        /// <summary>
        /// ToString yields bare hex digits with no separators, e.g. "001122AABBCC", a form
        /// PhysicalAddress.Parse accepts back.
        /// </summary>
        public string PhysicalAddressString {
            get {
                return physicalAddress.ToString();
            }
            set {
                physicalAddress = PhysicalAddress.Parse(value);
            }
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }

        public string Description {
            get {
                return description;
            }
            set {
                description = value;
            }
        }

        /// <summary>
        /// Leaves every field null; XmlSerializer needs this constructor to create instances before
        /// it fills them through the string properties.
        /// </summary>
        public DhcpReservation() {
        }

        /// <summary>
        /// Both addresses are required; the name and description overloads chain here, so they run
        /// the same null checks first.
        /// </summary>
        public DhcpReservation(PhysicalAddress physicalAddress, IPAddress reservedAddress) {
            if (physicalAddress == null) {
                throw new ArgumentNullException("physicalAddress", "Parameter physicalAddress cannot be null");
            } else if (reservedAddress == null) {
                throw new ArgumentNullException("reservedAddress", "Parameter reservedAddress cannot be null");
            }
            this.physicalAddress = physicalAddress;
            this.clientAddress = reservedAddress;
        }

        public DhcpReservation(PhysicalAddress physicalAddress, IPAddress reservedAddress, string name) : this(physicalAddress, reservedAddress) {
            this.name = name;
        }

        public DhcpReservation(PhysicalAddress physicalAddress, IPAddress reservedAddress, string name, string description) : this(physicalAddress, reservedAddress, name) {
            this.description = description;
        }

        public override string ToString() {
            StringBuilder s = new StringBuilder();
            s.AppendLine("Name:            " + Name);
            s.AppendLine("Description:     " + Description);
            s.AppendLine("PhysicalAddress: " + PhysicalAddress.ToString());
            s.AppendLine("ClientAddress:   " + ClientAddress.ToString());
            return s.ToString();
        }
    }
}
