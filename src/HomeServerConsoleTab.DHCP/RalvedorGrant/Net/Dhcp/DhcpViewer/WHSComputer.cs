/*
 * Reads the client computers listed under the Windows Home Server Transport Clients key in the
 * local machine registry and turns each entry into a WHSComputer. GetComputers fills the private
 * fields directly. Only entries with a non-empty IPAddress value are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Net;

namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    /// <summary>
    /// This class represents computers that have a client software connector 
    /// installed.
    /// </summary>
    public class WHSComputer
    {
		/// <summary>
		/// Starts as an empty array, so a computer without a MacAddress value reports zero
		/// addresses rather than null.
		/// </summary>
		private PhysicalAddress[] physicalAddresses = new PhysicalAddress[0];
		private string name;
		private string description;
		private IPAddress ipAddress;

		/// <summary>
		/// The name of the computer
		/// </summary>
        public string Name
        { 
            get { return name; }
        }

		/// <summary>
		/// The description of the computer as set in Control Panel.
		/// </summary>
        public string Description
        {
            get { return description; }
        }

		/// <summary>
		/// The IP address of the computer.
		/// </summary>
        public IPAddress IPAddress
        {
            get { return ipAddress; }
            protected set { ipAddress = value;}
        }

		/// <summary>
		/// The physical address of the computer.
		/// </summary>
        public PhysicalAddress [] PhysicalAddresses
        {
            get { return physicalAddresses; }
            set { physicalAddresses = value; }
        }

        /// <summary>
        /// Gets the computers in an array.
        /// </summary>
        /// <returns></returns>
        public static WHSComputer [] GetComputers ()
        {
            List<WHSComputer> cc = new List<WHSComputer>();
            RegistryKey rkClient = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows Home Server\\Transport\\Clients\\", false);
            // If the Clients key is missing, the empty list is returned as a zero-length array.
            if (rkClient != null)
            {
                string[] clientKeyNames = rkClient.GetSubKeyNames();
                foreach (string clientKeyName in clientKeyNames)
                {
                    RegistryKey rkComputer = rkClient.OpenSubKey(clientKeyName);
                    WHSComputer computer = new WHSComputer();
                    // A missing registry value comes back as the empty string through the GetValue
                    // default.
                    computer.name = rkComputer.GetValue("MachineName", "").ToString();
                    computer.description = rkComputer.GetValue("MachineDescription", "").ToString();
                    string ip = rkComputer.GetValue("IPAddress", "").ToString();
                    if (ip != "")
                    {
                        // A value that is not a valid address makes IPAddress.Parse throw, which
                        // ends the whole scan.
                        computer.ipAddress = IPAddress.Parse(ip);
                    }
                    if (computer.ipAddress != null)
                    {
                        // The computer is added before its MAC addresses are parsed. The list
                        // holds the same object, so addresses assigned below still appear in the
                        // result.
                        cc.Add (computer);
                    }

                    string computermacaddresses = rkComputer.GetValue("MacAddress", "").ToString();
                    if (computermacaddresses != "")
                    {
                        // For example, "00:1a:2b:3c:4d:5e,00:1a:2b:3c:4d:5f" yields two entries.
                        // Colons are removed and letters uppercased, giving "001A2B3C4D5E" for
                        // PhysicalAddress.Parse.
                        string[] macaddresses = computermacaddresses.Split(new char[] { ',' });
                        computer.physicalAddresses = new PhysicalAddress[macaddresses.Length];
                        for (int i = 0; i < macaddresses.Length; i++)
                        {
                            string s = macaddresses[i].Replace(":", "").ToUpper();
                            computer.physicalAddresses[i] = PhysicalAddress.Parse(s);
                        }
                    }
                    // Each computer's subkey is closed once its values are read.
                    rkComputer.Close();
                }
                rkClient.Close();
            }


            return cc.ToArray();
        }

    }
}
