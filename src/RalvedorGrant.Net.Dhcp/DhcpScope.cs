/*
 * Keeps one DHCP address range with its options, leases and reservations, and persists each part
 * in the local machine registry under Software, companyName and DchpServer. Leases and
 * reservations live as Leases and Reservations subkeys beneath the scope key. Static Save and Load
 * methods move data between that store and instances or dictionaries. The Raise methods set one of
 * three named global events, and ReloadScope, ReloadReservations and ReloadLeases are thread
 * bodies that wait on those events in 2-second steps. When StopListening clears keepListening,
 * each loop ends and sets the ManualResetEvent it was given.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Threading;
using System.Net.NetworkInformation;
using System.Security.AccessControl;

namespace RalvedorGrant.Net.Dhcp
{
    public class DhcpScope
    {
        #region Members

        /// <summary>
        /// This value is part of every registry path used here, so changing it moves where all
        /// settings, leases and reservations are read and written.
        /// </summary>
        const string companyName = "Example Vendor";
        /// <summary>
        /// GetWaitHandle adds a Global prefix to these three event names. A Raise method and its
        /// matching Reload loop must use the same name to reach each other.
        /// </summary>
        const string scopeWaitHandleName = "Example DHCP Server Scope";
        const string reservationsWaitHandleName = "Example DHCP Server Reservations";
        const string leasesWaitHandleName = "Example DHCP Server Leases";
        /// <summary>
        /// The static constructor assigns this to the local machine hive, and every key path below
        /// is relative to it.
        /// </summary>
        static readonly RegistryKey settingsRoot;
        /// <summary>
        /// ScopeExists requires the stored Version to equal this value, while LoadScope only
        /// rejects a missing one.
        /// </summary>
        static readonly int supportedVersion;

        /// <summary>
        /// The three reload loops read this on every pass. After StopListening sets it false, each
        /// loop ends within about two seconds.
        /// </summary>
        bool keepListening = true;
        /// <summary>
        /// The default level 0 is Off, so the Info traces in the reload loops appear only when
        /// configuration raises ServerTraceSwitch.
        /// </summary>
        TraceSwitch traceSwitch = new TraceSwitch("ServerTraceSwitch", "", "0");
        string name;
        string description;
        IPAddress startAddress;
        IPAddress endAddress;
        Dictionary<ClientIdentifier, DhcpLease> leases = new Dictionary<ClientIdentifier, DhcpLease>();
        DhcpOptionCollection options = new DhcpOptionCollection();
        Dictionary<ClientIdentifier, DhcpReservation> reservations = new Dictionary<ClientIdentifier, DhcpReservation>();
        int version = 1;

        #endregion
        
        #region Properties

        public string Name
        {
            get 
            {
                if (name == null || name == string.Empty)
                {
                    return startAddress.ToString() + "-" + endAddress.ToString();
                }
                else
                {
                    return name;
                }
            }
            set { name = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public IPAddress StartAddress
        {
            get { return startAddress; }
            set { startAddress = value; }
        }
        public IPAddress EndAddress
        {
            get { return endAddress; }
            set { endAddress = value; }
        }
        public Dictionary<ClientIdentifier, DhcpLease> Leases
        {
            get { return leases; }
            set { leases = value; }
        }
        /// <summary>
        /// There is no setter, but ReloadScope replaces the field, so a reference taken earlier
        /// keeps the old collection after a reload.
        /// </summary>
        public DhcpOptionCollection Options
        {
            get { return options; }
        }
        public Dictionary<ClientIdentifier, DhcpReservation> Reservations
        {
            get { return reservations; }
        }
        public int Version
        {
            get { return version; }
            protected set { version = value; }
        }

        #endregion

        #region Constructors

        public DhcpScope()
        {
        }
		
        public DhcpScope(IPAddress start, IPAddress end)
        {
            startAddress = start;
            endAddress = end;
        }

        #endregion
        
        /// <summary>
        /// Increments the specified IP address by one
        /// </summary>
        public static IPAddress Increment(IPAddress ip)
        {
            byte[] bytes = ip.GetAddressBytes();
            bytes = Add(bytes, 1);
            return new IPAddress(bytes);
        }

        /// <summary>
        /// Adds the specified amount to the byte array
        /// </summary>
        static byte[] Add(byte[] bytes, int amount)
        {
            // extra is the amount still to add, starting at the last byte; after the first byte it
            // is only 0 or a carry of 1. The array is changed in place and returned. For example,
            // 10,0,0,255 plus 1 gives 256 at the last byte, stored as 0 with carry 1; the third
            // byte then becomes 0 plus 1, leaving 10,0,1,0.
            int extra = amount;
            for (int index = bytes.Length - 1; index >= 0; index--)
            {
                if (extra == 0)
                {
                    break;
                }

                int value = bytes[index] + extra;
                if (value > 255)
                {
                    bytes[index] = (byte)(value - 256);
                    extra = 1;
                }
                else
                {
                    bytes[index] = (byte)value;
                    extra = 0;
                }
            }

            return bytes;
        }

        #region Scope

        public static bool ScopeExists()
        {
            using (RegistryKey rootKey = settingsRoot.OpenSubKey(@"Software\" + companyName + @"\DchpServer\Scope"))
            {
                if (rootKey == null)
                {
                    return false;
                }

                // Check for proper version
                int version = (int)rootKey.GetValue("Version", -1);
                if (version != supportedVersion)
                {
                    return false;
                }

                IPAddress startAddress = IPAddress.Parse(rootKey.GetValue("StartAddress", IPAddress.None.ToString()).ToString());
                IPAddress endAddress = IPAddress.Parse(rootKey.GetValue("EndAddress", IPAddress.None.ToString()).ToString());
                if (startAddress.Equals(IPAddress.None) || endAddress.Equals(IPAddress.None))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes only the scope's own values and its options; leases and reservations are saved by
        /// their own methods. IPAddress has no registry type, so SetValue stores each address as
        /// its ToString text, which LoadScope parses back.
        /// </summary>
        public static void SaveScope(DhcpScope scope)
        {
            using (RegistryKey rootKey = settingsRoot.CreateSubKey(@"Software\" + companyName + @"\DchpServer\Scope"))
            {
                rootKey.SetValue("Version", supportedVersion, RegistryValueKind.DWord);
                rootKey.SetValue("Name", scope.Name == null ? "" : scope.Name);
                rootKey.SetValue("Description", scope.Description == null ? "" : scope.Description);
                rootKey.SetValue("StartAddress", scope.StartAddress);
                rootKey.SetValue("EndAddress", scope.EndAddress);

                // Save options
                RegistryKey oldOptionsKey = rootKey.OpenSubKey("Options");
                if (oldOptionsKey != null)
                {
                    oldOptionsKey.Close();
                    rootKey.DeleteSubKeyTree("Options");
                }
                using (RegistryKey optionsKey = rootKey.CreateSubKey("Options"))
                {
                    foreach (DhcpTypes.DhcpMessageOption option in scope.Options.Keys)
                    {
                        // Each option becomes a subkey named by its enum name, holding the
                        // DhcpOption.GetBytes encoding that LoadScope decodes with new
                        // DhcpOption(value).Value.
                        using (RegistryKey subKey = optionsKey.CreateSubKey(option.ToString()))
                        {
                            subKey.SetValue("Value", DhcpOption.GetBytes(option, scope.options[option]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the scope key, the Version value or either address is missing or None.
        /// Unlike ScopeExists, it accepts any Version other than -1. The Options subkey is expected
        /// to exist, which holds because SaveScope always creates it.
        /// </summary>
        public static DhcpScope LoadScope()
        {
            DhcpScope scope = new DhcpScope();

            using (RegistryKey scopeKey = settingsRoot.OpenSubKey(@"Software\" + companyName + @"\DchpServer\Scope"))
            {
                if (scopeKey == null)
                {
                    return null;
                }

                scope.Version = (int)scopeKey.GetValue("Version", -1);
                if (scope.Version == -1)
                {
                    return null;
                }

                // An empty stored name leaves name empty, so the Name getter reports the address
                // range.
                scope.Name = scopeKey.GetValue("Name", "").ToString();
                scope.Description = scopeKey.GetValue("Description", "").ToString();

                scope.StartAddress = IPAddress.Parse(scopeKey.GetValue("StartAddress", IPAddress.None.ToString()).ToString());
                scope.EndAddress = IPAddress.Parse(scopeKey.GetValue("EndAddress", IPAddress.None.ToString()).ToString());
                if (scope.StartAddress.Equals(IPAddress.None) || scope.EndAddress.Equals(IPAddress.None))
                {
                    return null;
                }

                // Get properties
                using (RegistryKey optionsKey = scopeKey.OpenSubKey("Options"))
                {
                    // Get option names
                    foreach (string optionName in optionsKey.GetSubKeyNames())
                    {
                        using (RegistryKey subKey = optionsKey.OpenSubKey(optionName))
                        {
                            // The parse ignores case, so key names differing from the enum names
                            // only in case still map.
                            DhcpTypes.DhcpMessageOption option = (DhcpTypes.DhcpMessageOption)Enum.Parse(typeof(DhcpTypes.DhcpMessageOption), optionName, true);
                            byte[] value = subKey.GetValue("Value", null) as byte[];
                            DhcpOption dhcpOption = new DhcpOption(value);
                            scope.options.Add(option, dhcpOption.Value);
                        }
                    }
                }
            }

            return scope;
        }

        #endregion

        #region Leases

        /// <summary>
        /// The default scope name is Scope, the same key SaveScope uses. Leases therefore sit under
        /// the scope key, and DeleteScope removes them along with it.
        /// </summary>
        public static void SaveLeases(Dictionary<ClientIdentifier, DhcpLease> leases)
        {
            SaveLeases("Scope", leases);
        }

        public static void SaveLeases(string scopeName, Dictionary<ClientIdentifier, DhcpLease> leases)
        {
            // Fill lock
            lock (leases)
            {
                using (RegistryKey subKey = settingsRoot.CreateSubKey(@"Software\" + companyName + @"\DchpServer\" + scopeName + @"\Leases"))
                {
                    foreach (DhcpLease lease in leases.Values)
                    {
                        // Only leases flagged Changed are written. Nothing is deleted here, so a
                        // stored lease is removed only through DeleteLease.
                        if (lease.Changed)
                        {
                            lease.Save(subKey);
                        }
                    }
                }
            }
        }

        public static void LoadLeases(Dictionary<ClientIdentifier, DhcpLease> leases)
        {
            LoadLeases("Scope", leases);
        }

        /// <summary>
        /// Locks the dictionary it fills and clears it first, so a missing Leases key leaves the
        /// dictionary empty. Each subkey name is a physical address, and the hardware type is
        /// always set to Ethernet10Mb regardless of what the lease was saved with.
        /// </summary>
        public static void LoadLeases(string scopeName, Dictionary<ClientIdentifier, DhcpLease> leases)
        {
            // Fill lock
            lock (leases)
            {
                leases.Clear();
                using (RegistryKey rootKey = settingsRoot.OpenSubKey(@"Software\" + companyName + @"\DchpServer\" + scopeName + @"\Leases"))
                {
                    if (rootKey == null)
                    {
                        return;
                    }

                    string[] macAddresses = rootKey.GetSubKeyNames();
                    foreach (string macAddress in macAddresses)
                    {
                        using (RegistryKey leaseKey = rootKey.OpenSubKey(macAddress))
                        {
                            if (leaseKey == null)
                            {
                                // A subkey that cannot be opened ends the whole load, keeping only
                                // the entries read before it.
                                return;
                            }

                            // Key names are upper-cased before PhysicalAddress.Parse, so lowercase
                            // hex in a name is handled.
                            ClientIdentifier identifier = new ClientIdentifier(DhcpTypes.HardwareType.Ethernet10Mb, PhysicalAddress.Parse(macAddress.ToUpper()));
                            // ClientAddress is required: its empty default makes IPAddress.Parse
                            // throw and aborts the load with the dictionary partly filled. A
                            // missing Expires defaults to today's date, which parses as midnight
                            // at the start of today. A missing LeaseState defaults to Expired.
                            DhcpLease lease = new DhcpLease(
                                    identifier.PhysicalAddress,
                                    IPAddress.Parse(leaseKey.GetValue("ClientAddress", "").ToString()),
                                    DateTime.Parse(leaseKey.GetValue("Expires", DateTime.Now.ToShortDateString()).ToString()),
                                    leaseKey.GetValue("Name", "").ToString(),
                                    leaseKey.GetValue("Description", "").ToString());
                            lease.LeaseState = (DhcpTypes.LeaseState)Enum.Parse(typeof(DhcpTypes.LeaseState), leaseKey.GetValue("LeaseState", DhcpTypes.LeaseState.Expired.ToString()).ToString());
            
                            leases.Add(identifier, lease);
                        }
                    }
                }
            }
        }

        #endregion

        #region Reservations

        public static void SaveReservations(Dictionary<ClientIdentifier, DhcpReservation> reservations)
        {
            SaveReservations("Scope", reservations);
        }

        /// <summary>
        /// Unlike SaveLeases, this deletes every stored reservation first and then writes the whole
        /// dictionary, so the store ends up matching it exactly. Each subkey is named by
        /// PhysicalAddress.ToString, the hex digits LoadReservations parses back into the
        /// identifier. The stored PhysicalAddress value is not read on load.
        /// </summary>
        public static void SaveReservations(string scopeName, Dictionary<ClientIdentifier, DhcpReservation> reservations)
        {
            // Fill lock
            lock (reservations)
            {
                // Save reservations
                using (RegistryKey reservationsKey = settingsRoot.CreateSubKey(@"Software\" + companyName + @"\DchpServer\" + scopeName + @"\Reservations"))
                {
                    // Destory old reservations
                    string[] reservationNames = reservationsKey.GetSubKeyNames();
                    foreach (string reservationName in reservationNames)
                    {
                        reservationsKey.DeleteSubKeyTree(reservationName);
                    }

                    // Write new reservations
                    foreach (ClientIdentifier identifier in reservations.Keys)
                    {
                        using (RegistryKey reservationKey = reservationsKey.CreateSubKey(identifier.PhysicalAddress.ToString()))
                        {
                            DhcpReservation reservation = reservations[identifier];
                            reservationKey.SetValue("ClientAddress", reservation.ClientAddressString);
                            reservationKey.SetValue("PhysicalAddress", reservation.PhysicalAddressString);
                            reservationKey.SetValue("Name", reservation.Name == null ? "" : reservation.Name);
                            reservationKey.SetValue("Description", reservation.Description == null ? "" : reservation.Description);
                            reservationKey.Close();
                        }
                    }
                }
            }
        }

        public static void LoadReservations(Dictionary<ClientIdentifier, DhcpReservation> reservations)
        {
            LoadReservations("Scope", reservations);
        }

        /// <summary>
        /// Clears the dictionary and rebuilds it from the Reservations subkeys, assigning
        /// Ethernet10Mb as the hardware type of each. As with leases, ClientAddress is required,
        /// since an empty one makes IPAddress.Parse throw.
        /// </summary>
        public static void LoadReservations(string scopeName, Dictionary<ClientIdentifier, DhcpReservation> reservations)
        {
            // Fill lock
            lock (reservations)
            {
                reservations.Clear();
                using (RegistryKey reservationsKey = settingsRoot.OpenSubKey(@"Software\" + companyName + @"\DchpServer\" + scopeName + @"\Reservations"))
                {
                    if (reservationsKey == null)
                    {
                        return;
                    }

                    string[] reservationNames = reservationsKey.GetSubKeyNames();
                    foreach (string reservationName in reservationNames)
                    {
                        using (RegistryKey reservationKey = reservationsKey.OpenSubKey(reservationName))
                        {
                            ClientIdentifier identifier = new ClientIdentifier(DhcpTypes.HardwareType.Ethernet10Mb, PhysicalAddress.Parse(reservationName.ToUpper()));
                            DhcpReservation reservation = new DhcpReservation(
                                identifier.PhysicalAddress,
                                IPAddress.Parse(reservationKey.GetValue("ClientAddress", "").ToString()),
                                reservationKey.GetValue("Name", "").ToString(),
                                reservationKey.GetValue("Description", "").ToString());

                            reservations.Add(identifier, reservation);
                        }
                    }
                }
            }
        }
        #endregion

        public static void DeleteScope()
        {
            DeleteScope("Scope");
        }

        /// <summary>
        /// Removes the scope key with everything beneath it, including that scope's Leases and
        /// Reservations subkeys. The existence check comes first because this DeleteSubKeyTree
        /// overload throws when the key is absent.
        /// </summary>
        public static void DeleteScope(string scopeName)
        {
            // Make sure we have stuff to delete before deleting
            using (RegistryKey rootKey = settingsRoot.OpenSubKey(@"Software\" + companyName + @"\DchpServer\" + scopeName))
            {
                if (rootKey != null)
                {
                    settingsRoot.DeleteSubKeyTree(@"Software\" + companyName + @"\DchpServer\" + scopeName);
                }
            }
        }

        public void DeleteLease(DhcpLease lease)
        {
            DeleteLease("Scope", lease);
        }

        /// <summary>
        /// CreateSubKey makes sure the Leases key exists before it is handed to lease.Delete.
        /// </summary>
        public void DeleteLease(string scopeName, DhcpLease lease)
        {
            using (RegistryKey rootKey = settingsRoot.CreateSubKey(@"Software\" + companyName + @"\DchpServer\" + scopeName + @"\Leases"))
            {
                lease.Delete(rootKey);
            }
        }

        #region Reload monitoring

        /// <summary>
        /// Each Raise method sets an auto-reset event, which releases one waiting listener. If no
        /// listener is waiting, the event stays signaled while it exists, until the next WaitOne
        /// consumes it.
        /// </summary>
        public static void RaiseScopeReload()
        {
            EventWaitHandle handle = GetWaitHandle(scopeWaitHandleName);
            handle.Set();
        }

        public static void RaiseReservationReload()
        {
            EventWaitHandle handle = GetWaitHandle(reservationsWaitHandleName);
            handle.Set();
        }

        public static void RaiseLeasesReload()
        {
            EventWaitHandle handle = GetWaitHandle(leasesWaitHandleName);
            handle.Set();
        }

        /// <summary>
        /// Creates or opens the named event in the Global namespace, so processes in different
        /// sessions share it. A newly created event gets an ACL allowing Everyone full control.
        /// When the event already exists, the constructor's handle is closed and replaced by
        /// OpenExisting with FullControl rights.
        /// </summary>
        static EventWaitHandle GetWaitHandle(string name)
        {
            name = "Global\\" + name;
            EventWaitHandleSecurity security = new EventWaitHandleSecurity();

            EventWaitHandleAccessRule rule = new EventWaitHandleAccessRule("Everyone", EventWaitHandleRights.FullControl, AccessControlType.Allow);
            security.AddAccessRule(rule);

            bool createdNew;
            EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, name, out createdNew, security);
            if (!createdNew)
            {
                // Open existing instead
                handle.Close();
                handle = EventWaitHandle.OpenExisting(name, EventWaitHandleRights.FullControl);
            }

            return handle;
        }

        /// <summary>
        /// A thread body that expects a ManualResetEvent as its argument and sets it when the loop
        /// ends, so the stopping code can wait for it. Each signal reloads the scope from the
        /// registry under a lock on this instance. A null result keeps the current values;
        /// otherwise the name, description, range and options are copied field by field, leaving
        /// Version, leases and reservations unchanged.
        /// </summary>
        public void ReloadScope(object o)
        {
            ManualResetEvent quitEvent = (ManualResetEvent) o;
            EventWaitHandle handle = GetWaitHandle(scopeWaitHandleName);
            while (keepListening)
            {
                // The 2-second timeout lets the loop re-check keepListening even when no reload is
                // raised.
                if (handle.WaitOne(2000, false))
                {
                    if (traceSwitch.TraceInfo)
                    {
                        Trace.WriteLine(DateTime.Now.ToString("o"));
                        Trace.WriteLine("Reloading Scope");
                    }

                    // Reload scope
                    lock (this)
                    {
                        DhcpScope scope = LoadScope();
                        // A missing or invalid scope keeps the one in use
                        if (scope == null)
                        {
                            continue;
                        }
                        this.description = scope.description;
                        this.endAddress = scope.endAddress;
                        this.name = scope.name;
                        this.options = scope.options;
                        this.startAddress = scope.startAddress;
                    }
                }
            }

            quitEvent.Set();
        }

        /// <summary>
        /// Runs the same loop as ReloadScope, reloading the shared reservations dictionary in
        /// place. LoadReservations takes the same lock again, which Monitor allows on one thread.
        /// The quit trace lines are written regardless of the trace level.
        /// </summary>
        public void ReloadReservations(object o)
        {
            ManualResetEvent quitEvent = (ManualResetEvent) o;
            EventWaitHandle handle = GetWaitHandle(reservationsWaitHandleName);
            while (keepListening)
            {
                if (handle.WaitOne(2000, false))
                {
                    if (traceSwitch.TraceInfo)
                    {
                        Trace.WriteLine(DateTime.Now.ToString("o"));
                        Trace.WriteLine("Reloading Reservations");
                    }

                    // Load reservations
                    lock (reservations)
                    {
                        LoadReservations(reservations);
                    }
                }
            }

            Trace.WriteLine(DateTime.Now.ToString("o"));
            Trace.WriteLine("Quit Waiting");
            quitEvent.Set();
        }

        /// <summary>
        /// Runs the same loop, refilling the leases dictionary in place. It holds the reservations
        /// lock while LoadLeases takes the leases lock, so the locks are taken in the order
        /// reservations then leases.
        /// </summary>
        public void ReloadLeases(object o)
        {
            ManualResetEvent quitEvent = (ManualResetEvent) o;
            EventWaitHandle handle = GetWaitHandle(leasesWaitHandleName);
            while (keepListening)
            {
                if (handle.WaitOne(2000, false))
                {
                    if (traceSwitch.TraceInfo)
                    {
                        Trace.WriteLine(DateTime.Now.ToString("o"));
                        Trace.WriteLine("Reloading Leases");
                    }

                    // Load leases
                    lock (reservations)
                    {
                        LoadLeases(leases);
                    }
                }
            }

            quitEvent.Set();
        }

        #endregion

        /// <summary>
        /// Each running reload loop ends within about two seconds and then sets its quit event.
        /// </summary>
        public void StopListening()
        {
            keepListening = false;
        }

        /// <summary>
        /// Fixes the registry root and the supported version before any static method runs.
        /// </summary>
        static DhcpScope()
        {
            settingsRoot = Microsoft.Win32.Registry.LocalMachine;
            supportedVersion = 1;
        }
    }
}
