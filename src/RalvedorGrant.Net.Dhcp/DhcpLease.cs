/*
 * Extends a reservation with an expiry time and a lease state, tracks whether either has changed,
 * and stores each lease as its own registry subkey keyed by the client's hardware address. Setters
 * flag a change only when the new value differs. Save and Delete both find the subkey through
 * PhysicalAddress.ToString(), so that address must be set before either is called.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Text;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
using Microsoft.Win32;

namespace RalvedorGrant.Net.Dhcp {
    /// <summary>
    /// Item that is used to store dhcp leases in the DhcpResourceStore
    /// </summary>
    public class DhcpLease : DhcpReservation {
        /// <summary>
        /// Set by the Expires and LeaseState setters and by one constructor; nothing in this class
        /// clears it again.
        /// </summary>
        bool changed;
        LeaseState leaseState;
        DateTime expires;

        [XmlElement("Expires")]
        public DateTime Expires {
            get {
                return expires;
            }
            set {
                // Assigning the current value does nothing, so setting an unchanged expiry does
                // not mark the lease changed.
                if (value != expires) {
                    expires = value;
                    this.changed = true;
                }
            }
        }

        [XmlElement("LeaseState")]
        public LeaseState LeaseState {
            get {
                return leaseState;
            }
            set {
                if (value != leaseState) {
                    leaseState = value;
                    changed = true;
                }
            }
        }

        [XmlElement("changed")]
        public bool Changed {
            get {
                return changed;
            }
        }

        public DhcpLease() {
        }

        /// <summary>
        /// Copies the reservation's four fields through the base setters; this path leaves changed
        /// false and LeaseState at the enum's default value.
        /// </summary>
        public DhcpLease(DhcpReservation reservation, DateTime expires) {
            this.ClientAddress = reservation.ClientAddress;
            this.Description = reservation.Description;
            this.Name = reservation.Name;
            this.PhysicalAddress = reservation.PhysicalAddress;
            this.expires = expires;
        }

        /// <summary>
        /// A lease the server has just handed out: it starts changed, so SaveLeases writes it.
        /// </summary>
        public DhcpLease(PhysicalAddress physicalAddress, IPAddress reservedAddress, DateTime expires) : base(physicalAddress, reservedAddress) {
            this.expires = expires;
            this.changed = true;
        }

        /// <summary>
        /// Unlike the three-argument overload, this one and the next leave changed false.
        /// </summary>
        public DhcpLease(PhysicalAddress physicalAddress, IPAddress reservedAddress, DateTime expires, string name) : base(physicalAddress, reservedAddress, name) {
            this.expires = expires;
        }

        public DhcpLease(PhysicalAddress physicalAddress, IPAddress reservedAddress, DateTime expires, string name, string description) : base(physicalAddress, reservedAddress, name, description) {
            this.expires = expires;
        }

        public void Save(RegistryKey leasesRoot) {
            // CreateSubKey opens the subkey if it already exists, so saving again overwrites that
            // lease's values instead of adding a duplicate.
            using (RegistryKey leaseKey = leasesRoot.CreateSubKey(PhysicalAddress.ToString())) {
                leaseKey.SetValue("ClientAddress", this.ClientAddressString);
                leaseKey.SetValue("PhysicalAddress", PhysicalAddressString);
                // A null name or description is stored as an empty string.
                leaseKey.SetValue("Name", this.Name == null ? "" : this.Name);
                leaseKey.SetValue("Description", this.Description == null ? "" : this.Description);
                leaseKey.SetValue("LeaseState", this.LeaseState);
                leaseKey.SetValue("Expires", this.Expires);
                leaseKey.Close();
            }
        }

        public void Delete(RegistryKey leasesRoot) {
            // Passing false means deleting a lease that has no stored subkey does nothing instead
            // of throwing an exception.
            leasesRoot.DeleteSubKey(PhysicalAddress.ToString(), false);
        }

        public override string ToString() {
            StringBuilder s = new StringBuilder();
            s.AppendLine("Name:            " + Name);
            s.AppendLine("Description:     " + Description);
            s.AppendLine("PhysicalAddress: " + PhysicalAddress.ToString());
            s.AppendLine("ClientAddress:   " + ClientAddress.ToString());
            s.AppendLine("LeaseState:      " + this.LeaseState);
            s.AppendLine("Expires:         " + Expires.ToString());
            return s.ToString();
        }
    }
}
