using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Text;
using RalvedorGrant.Net.Dhcp.Common;
using RalvedorGrant.Net.Dhcp.DhcpTypes;
namespace RalvedorGrant.Net.Dhcp
{
    public class DhcpServer
    {
        private static readonly int ListeningThreadCount = 5;
        private static readonly string defaultName = "<unnamed>";
        private TraceSwitch traceSwitch = new TraceSwitch("ServerTraceSwitch", "", "0");

        #region InformEvents
        public event EventHandler ServerShuttingDown;
        protected void OnServerShuttingDown(object sender, EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler serverShuttingDown = ServerShuttingDown;   // get copy of event handlers
            if (serverShuttingDown != null)     // Does it have subscribers?
                serverShuttingDown(sender, e);
        }
        #endregion

        #region DhcpHandlers
        private DhcpMessage OnDiscover(DhcpMessage request)
        {

            DhcpMessage response = DhcpMessage.ReplyFromRequest(request);

            ClientIdentifier clientIdentifier =
                request.Options[DhcpMessageOption.ClientIdentifier] as ClientIdentifier;

            var requestedIP = request.Options[DhcpMessageOption.RequestedIPAddress] as IPAddress;

            //Check to see if it is a DHCP client
            if (clientIdentifier != null)
            {
                response = GetLease(request, clientIdentifier, requestedIP);
                response.Options[DhcpMessageOption.MessageType] = MessageType.Offer;
            }
            return response;
        }
        private DhcpMessage OnRequest(DhcpMessage request)
        {

            var clientIdentifier = request.Options[DhcpMessageOption.ClientIdentifier] as ClientIdentifier;
            var response = DhcpMessage.ReplyFromRequest(request);
            IPAddress requestedIP;
            lock (scope.Leases)
            {
                requestedIP = request.Options[DhcpMessageOption.RequestedIPAddress] as IPAddress;
                // A renewing or rebinding client asks for its address in ciaddr
                if (requestedIP == null && !request.ClientAddress.Equals(IPAddress.Any))
                    requestedIP = request.ClientAddress;
                if (clientIdentifier != null)
                {
                    response = GetLease(request, clientIdentifier, requestedIP);
                    // GetLease has already marked a request for another address as Nack
                    if (response.Options[DhcpMessageOption.MessageType] == null)
                        response.Options[DhcpMessageOption.MessageType] = MessageType.Ack;
                    // Mark lease as Active once it is acknowledged
                    var l = scope.Leases[clientIdentifier];
                    if ((MessageType)response.Options[DhcpMessageOption.MessageType] == MessageType.Ack)
                        l.LeaseState = LeaseState.Active;
                    // Save the Leases to file
                    DhcpScope.SaveLeases(scope.Leases);
                }
                else
                {
                    response.Options[DhcpMessageOption.MessageType] = MessageType.Nack;
                }
            }
            return response;
        }
        private DhcpMessage OnRelease(DhcpMessage request)
        {
            var clientIdentifier = request.Options[DhcpMessageOption.ClientIdentifier] as ClientIdentifier;
            DhcpLease lease;

            lock (scope.Leases)
            {
                if (scope.Leases.ContainsKey(clientIdentifier))
                {
                    // Only allow a client to release its own lease
                    lease = scope.Leases[clientIdentifier];
                    if (request.ClientAddress.Equals(lease.ClientAddress))
                    {
                        scope.Leases.Remove(clientIdentifier);
                        scope.DeleteLease(lease);
                    }
                }
            }
            return null;
        }

        private DhcpMessage OnInform(DhcpMessage request)
        {
            var response = DhcpMessage.ReplyFromRequest(request);
            response.Options[DhcpMessageOption.MessageType] = MessageType.Ack;
            return response;
        }

        private DhcpMessage OnDecline(DhcpMessage request)
        {
            var clientIdentifier = new ClientIdentifier(HardwareType.Ethernet10Mb, request.ClientHardwareAddress);
            var declinedIP = request.Options[DhcpMessageOption.RequestedIPAddress] as IPAddress;
            // If the leases contain the client identifier, remove it and add the ip to the list of declined addresses
            lock (scope.Leases)
            {
                if (declinedIP != null && scope.Leases.ContainsKey(clientIdentifier))
                {
                    var lease = scope.Leases[clientIdentifier];
                    // Only allow a client to decline the address it was leased
                    if (declinedIP.Equals(lease.ClientAddress))
                    {
                        scope.Leases.Remove(clientIdentifier);
                        scope.DeleteLease(lease);
                        lock (declinedAddresses)
                        {
                            if (!declinedAddresses.ContainsKey(lease.ClientAddress))
                            {
                                declinedAddresses.Add(lease.ClientAddress, DateTime.Now.AddMinutes(5));
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        public DhcpScope Scope
        {
            get { return scope; }
        }

        #region ClassVariables
        private Dictionary<IPAddress, DateTime> declinedAddresses = new Dictionary<IPAddress, DateTime>();
        private bool keepListening = true;
        private List<ManualResetEvent> waitEvents = new List<ManualResetEvent>();
        private Queue<RequestClient> requests = new Queue<RequestClient>();
        private DhcpScope scope;
        private Socket listeningSocket;

        #endregion

        #region Constructors
        public DhcpServer()
        {
            scope = DhcpScope.LoadScope();
            if (scope != null)
            {
                DhcpScope.LoadReservations(scope.Reservations);
                DhcpScope.LoadLeases(scope.Leases);
            }

            Trace.Listeners.Add(new ConsoleTraceListener());
            Trace.Listeners.Add(new TextWriterTraceListener("Dhcp4WhsLog.txt"));
        }
        #endregion

        #region Listeners
        /// <summary>
        /// Listen for DHCP a dhcp Requests
        /// delegates requests, and clean ups 
        /// </summary>
        public void Listen()
        {
            // No scope configured: signal shutdown
            if (!DhcpScope.ScopeExists())
            {
                waitEvents.Add(new ManualResetEvent(true));
                OnServerShuttingDown(this, EventArgs.Empty);
                return;
            }
            // Reserve for replies
            for (int i = 0; i < ListeningThreadCount; i++)
            {
                ManualResetEvent finishedEvent = new ManualResetEvent(false);
                ThreadPool.QueueUserWorkItem(new WaitCallback(AnswererStart), finishedEvent);
                this.waitEvents.Add(finishedEvent);
            }

            ManualResetEvent removeExpiredLeasesEvent = new ManualResetEvent(false);
            ManualResetEvent reloadReservationsEvent = new ManualResetEvent(false);
            ManualResetEvent reloadLeasesEvent = new ManualResetEvent(false);
            ManualResetEvent reloadScopeEvent = new ManualResetEvent(false);

            // Cleanup Tasks

            ThreadPool.QueueUserWorkItem(new WaitCallback(RemoveExpiredLeases), removeExpiredLeasesEvent);
            ThreadPool.QueueUserWorkItem(new WaitCallback(scope.ReloadReservations), reloadReservationsEvent);
            ThreadPool.QueueUserWorkItem(new WaitCallback(scope.ReloadLeases), reloadLeasesEvent);
            ThreadPool.QueueUserWorkItem(new WaitCallback(scope.ReloadScope), reloadScopeEvent);

            waitEvents.Add(removeExpiredLeasesEvent);
            waitEvents.Add(reloadReservationsEvent);
            waitEvents.Add(reloadLeasesEvent);
            waitEvents.Add(reloadScopeEvent);

            // Setup a listener on the Dhcp port (67) for dhcp messages
            byte[] buffer = new byte[512]; // 512 is enough because we do not use the BOOTP image part of the message
            // Create an endpoint to receive on
            var localEP = new IPEndPoint(IPAddress.Any, 67);
            // Receive from any
            var senderEP = new IPEndPoint(IPAddress.Any, 0);
            // ReceiveMessageFrom fills in the sender's endpoint and the interface the packet arrived on.
            EndPoint sender = senderEP;

            // Create the socket on which we want to listen.
            listeningSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Setup the socket option to receive broadcast messages on.
            listeningSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            // Bind the listening Socket to the port to listen on.
            listeningSocket.Bind(localEP);
            // Specify default flags
            var flags = SocketFlags.None;
            // Async. Recieve Message
            listeningSocket.BeginReceiveMessageFrom(buffer, 0, 512, flags, ref sender,
                HandleRequestAsync, new object[] { listeningSocket, buffer, sender, flags });
        }
        private void HandleRequestAsync(IAsyncResult ar)
        {
            // The receive that StopListening's Close completes has nothing to hand on
            if (!keepListening)
            {
                return;
            }
            // Exctract stateobject
            object[] receiveArguments = ar.AsyncState as object[];
            var listeningSocket = receiveArguments[0] as Socket;

            // Get the received buffer out of the stateobject
            var buffer = receiveArguments[1] as byte[];
            var sender = receiveArguments[2] as EndPoint;
            var flags = (SocketFlags)receiveArguments[3];

            // Get the received message.
            IPPacketInformation ipInfo;
            int size = listeningSocket.EndReceiveMessageFrom(ar, ref flags, ref sender, out ipInfo);

            // If the size is only 0 then we do not do anything with the received message, hence only trigger processing if size isn't 0.
            if (size != 0)
            {
                // Construct a DhcpMessage object out of the received byte array
                var request = DhcpMessage.Parse(buffer);
                if (traceSwitch.TraceVerbose)
                {
                    Trace.WriteLine(DateTime.Now.ToString("o"));
                    Trace.WriteLine("Request: \r\n" + request.ToString());
                }

                // add this request to the list of requests
                lock (requests)
                {
                    requests.Enqueue(new RequestClient(request, sender, GetInterfaceFromInterfaceIndex(ipInfo)));
                }
            }

            // Start listening for a new message.

            flags = SocketFlags.None;

            this.listeningSocket.BeginReceiveMessageFrom(buffer, 0, 512, flags, ref sender,
                HandleRequestAsync, ar.AsyncState);
        }
        #endregion

        /// <summary>
        /// Start Listening asynchronously 
        /// Used for service mode
        /// </summary>
        public void ListenAsync()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(DummyListen));
        }
        private void DummyListen(object stateInfo)
        {
            Listen();
        }
        /// <summary>
        /// Stop listening, wait for the worker threads to finish and release the port
        /// </summary>
        public void StopListening()
        {
            keepListening = false;
            if (scope != null)
            {
                scope.StopListening();
            }
            WaitHandle.WaitAll(this.waitEvents.ToArray(), 20000, true);
            if (listeningSocket != null)
            {
                listeningSocket.Close();
            }
        }
        /// <summary>
        /// Get an IPAddress object from the index of the interface a dhcp request arrived on
        /// </summary>
        /// <param name="packetInfo">IPPacketInformation</param>
        /// <returns></returns>
        private static IPAddress GetInterfaceFromInterfaceIndex(IPPacketInformation packetInfo)
        {
            var ifaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var i in ifaces)
            {
                var props = i.GetIPProperties();
                var v4Props = props.GetIPv4Properties();
                if (v4Props.Index == packetInfo.Interface)
                {
                    foreach (var addresses in props.UnicastAddresses)
                    {
                        if (addresses.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return addresses.Address;
                        }
                    }
                }
            }
            return IPAddress.None;
        }
        private IPAddress[] GetAddressesFromNetworkInterface(NetworkInterface i)
        {
            var props = i.GetIPProperties();

            var addresses = new IPAddress[props.UnicastAddresses.Count];

            for (int x = 0; x < props.UnicastAddresses.Count; x++)
            {
                addresses[x] = props.UnicastAddresses[x].Address;
            }
            return addresses;
        }
        /// <summary>
        /// Worker that answers queued requests until listening stops.
        /// </summary>
        /// <param name="stateInfo">The event to set when the worker has finished.</param>
        private void AnswererStart(object stateInfo)
        {
            var finishedEvent = stateInfo as ManualResetEvent;
            while (keepListening)
            {
                var request = GetRequest();
                if (request != null)
                {
                    // reject this this request if is it explicitly NOT to THIS server ( request with server identifier that is not this server )
                    if (request.Request.Options[DhcpMessageOption.ServerIdentifier] != null &&
                        !request.ServerAddress.Equals(request.Request.Options[DhcpMessageOption.ServerIdentifier]))
                    {
                        if (traceSwitch.TraceInfo)
                        {
                            Trace.WriteLine(DateTime.Now.ToString("o"));
                            Trace.WriteLine("Message not to this server");
                        }
                        continue;
                    }
                    // Answer DHCP request
                    var response = AnswerRequest(request.Request);
                    // if the former yielded a response
                    if (response != null)
                    {
                        //add server identifier
                        response.Options[DhcpMessageOption.ServerIdentifier] = request.ServerAddress;
                        if (traceSwitch.TraceVerbose)
                        {
                            Trace.WriteLine(DateTime.Now.ToString("o"));
                            Trace.WriteLine("Response: \r\n" + response.ToString());
                        }
                        var responseArray = response.GetBytes();
                        // Broadcast the reply when the client has no address yet, otherwise reply by unicast
                        IPEndPoint endPoint;
                        if (response.ClientAddress.Equals(IPAddress.Any))
                        {
                            endPoint = new IPEndPoint(IPAddress.Broadcast, 68);
                        }
                        else
                        {
                            endPoint = new IPEndPoint(response.ClientAddress, 68);
                        }
                        listeningSocket.SendTo(responseArray, responseArray.Length, SocketFlags.None, endPoint);
                    }
                }
            }
            finishedEvent.Set();
        }
        private RequestClient GetRequest()
        {
            RequestClient request = null;
            while (request == null)
            {
                if (!keepListening)
                {
                    break;
                }
                if (requests.Count == 0)
                {
                    Thread.Sleep(100);
                }
                else
                {
                    lock (requests)
                    {
                        if (requests.Count != 0)
                        {
                            request = requests.Dequeue();
                        }
                    }
                }
            }
            return request;
        }

        public DhcpMessage AnswerRequest(DhcpMessage request)
        {
            if (request.OpCode == MessageOpCode.Reply)
            {
                return null;
            }

            object requestTypeOption = GetOption(request, DhcpMessageOption.MessageType);
            if (requestTypeOption == null)
            {
                return null;
            }
            DhcpMessage response = null;

            if (traceSwitch.TraceInfo)
            {
                Trace.WriteLine(DateTime.Now.ToString("o"));
                Trace.WriteLine(
                    string.Format("Got Request of type {0} from {1}", (MessageType)requestTypeOption,
                                  request.ClientHardwareAddress.ToString()));
            }
            switch ((MessageType)requestTypeOption)
            {
                case MessageType.Discover: response = OnDiscover(request); break;
                case MessageType.Request: response = OnRequest(request); break;
                case MessageType.Release: response = OnRelease(request); break;
                case MessageType.Inform: response = OnInform(request); break;
                case MessageType.Decline: response = OnDecline(request); break;
            }
            if (response != null)
            {
                //Fill Combined Options
                if (request.Options.ContainsKey(DhcpMessageOption.ParameterRequestList))
                {   
                    if(response.Options[DhcpMessageOption.MessageType] != null && (MessageType)response.Options[DhcpMessageOption.MessageType] == MessageType.Nack)
                    {
                        return response;
                    }
                    var parameterRequestList = (DhcpMessageOption[])request.Options[DhcpMessageOption.ParameterRequestList];

                    foreach (var parameter in parameterRequestList)
                    {
                        if (scope.Options[parameter] != null)
                        {
                            response.Options[parameter] = scope.Options[parameter];
                        }
                    }
                }
            }
            return response;
        }
        private object GetOption(DhcpMessage message, DhcpMessageOption option)
        {
            return message.Options[option];
        }

        /// <summary>
        /// Applies the chosen address to the response, or marks a request that cannot get its address as Nack
        /// </summary>
        /// <param name="response">the response message for the request</param>
        /// <param name="requestType">the type of the dhcp request</param>
        /// <param name="requestedIP">the address requested by the client</param>
        /// <param name="alternativeIP">the address used either form an renewal option or a freshly calculated address</param>
        private void ApplyIPAddress(DhcpMessage response, MessageType requestType,
            IPAddress requestedIP, IPAddress alternativeIP)
        {
            // If our offer or ack is equal to the requested address go ahead and assign it
            // This is almost always the case when requestiong renewals
            if (alternativeIP.Equals(requestedIP))
            {
                response.YourClientAddress = requestedIP;
                return;
            }

            // If this is a discover, our we jump straight to here beacause of a reservation or lease
            // ignoring the requested address, assign the lease or reservation address 
            if (requestType == MessageType.Discover)
            {
                response.YourClientAddress = alternativeIP;
                return;
            }

            // If this is a request and we were unable to provide the address specifically requested
            // then per the RFC we must send a NAK and discard the request
            if (requestType == MessageType.Request)
            {
                response.Options[DhcpMessageOption.MessageType] = MessageType.Nack;
            }
        }
        private DhcpMessage GetLease(DhcpMessage request, ClientIdentifier clientIdentifier, IPAddress requestedIP)
        {
            DhcpMessage response = DhcpMessage.ReplyFromRequest(request);
            var requestType = (MessageType)request.Options[DhcpMessageOption.MessageType];

            // Get the host name if it was provided
            string hostName = "";
            if (request.Options.ContainsKey(DhcpMessageOption.HostName))
            {
                hostName = request.Options[DhcpMessageOption.HostName].ToString();
            }
            else
            {
                hostName = defaultName;
            }
            if (traceSwitch.TraceInfo)
            {
                Trace.WriteLine(DateTime.Now.ToString("o"));
                Trace.WriteLine("requestedIP: " + (requestedIP == null ? "null" : requestedIP.ToString()));
            }
            if (scope.Reservations.ContainsKey(clientIdentifier))
            {
                GetIPFromReservation(request, response, requestType, requestedIP, clientIdentifier, hostName);
            }
            else if (scope.Leases.ContainsKey(clientIdentifier))
            {
                GetIPFromExistingLease(request, response, requestType, requestedIP, clientIdentifier, hostName);
            }
            else
            {
                GetIPFromNewLease(request, response, requestType, requestedIP, clientIdentifier, hostName);
            }

            // update the leases
            lock (scope.Leases)
            {
                DhcpScope.SaveLeases(scope.Leases);
            }
            return response;
        }


        public void HandleDeclinedAddress(DhcpMessage request, DhcpMessage response, MessageType requestType, IPAddress requestedIP,
            ClientIdentifier clientIdentifier, string hostName, IPAddress addressFromLeaseOrReservation)
        {
            if (traceSwitch.TraceVerbose)
            {
                Trace.WriteLine("Requested address on declined list: " + addressFromLeaseOrReservation);
            }
            DhcpLease lease = null;

            lock (scope.Leases)
            {
                //First, we have to check whether there is an lease for the given clientIdentifier, and if, we delete it
                if (scope.Leases.ContainsKey(clientIdentifier))
                {
                    lease = scope.Leases[clientIdentifier];
                    if (traceSwitch.TraceVerbose)
                    {
                        Trace.Write("Has existing lease:");
                        Trace.Write(lease.ToString());
                    }
                }
                if (lease != null)
                {
                    lease = scope.Leases[clientIdentifier];
                    scope.Leases.Remove(clientIdentifier);
                    scope.DeleteLease(lease);
                    if (traceSwitch.TraceVerbose)
                    {
                        Trace.WriteLine("Expiring Lease");
                    }
                }
                //Now we just call GetIPFromNewLease() where it doesn't matter whether or not the new address is on nack
                GetIPFromNewLease(request, response, requestType, requestedIP, clientIdentifier, hostName);
            }
        }

        private void GetIPFromReservation(DhcpMessage request, DhcpMessage response, MessageType requestType,
            IPAddress requestedIP, ClientIdentifier clientIdentifier, string hostName)
        {
            if (traceSwitch.TraceVerbose)
            {
                Trace. WriteLine(string.Format("GetIPFromReservation: requestType: {0}, requestedIP: {1}, clientIdentifier: {2}, hostName: {3}",
                    requestType.ToString(),
                    requestedIP == null ? "null" : requestedIP.ToString(),
                    clientIdentifier.ToString(),
                    hostName));
            }
            var reservation = scope.Reservations[clientIdentifier];

            // Ignore the requested IP when it is reserved
            requestedIP = reservation.ClientAddress;

            // First, assert that the reserved address has not been declined
            bool declined;
            lock (declinedAddresses)
            {
                declined = declinedAddresses.ContainsKey(reservation.ClientAddress);
            }
            if (declined)
            {
                HandleDeclinedAddress(request, response, requestType, requestedIP, clientIdentifier, hostName, reservation.ClientAddress);
                return;
            }

            // Apply, Offer or Nack as required
            ApplyIPAddress(response, requestType, requestedIP, reservation.ClientAddress);

            // Either way, apply the lease time the same as a standard lease
            response.Options[DhcpMessageOption.IPAddressLeaseTime] = scope.Options[DhcpMessageOption.IPAddressLeaseTime];

            // Attempt to find an existing lease.
            lock (scope.Leases)
            {
                DhcpLease lease = null;

                // If the lease exists, refresh it or replace it with the new reservation
                if (scope.Leases.ContainsKey(clientIdentifier))
                {
                    lease = scope.Leases[clientIdentifier];
                }

                // If we didn't find a lease, make a new one with the reservation address
                if (lease == null)
                {
                    lease = new DhcpLease(clientIdentifier.PhysicalAddress, requestedIP,
                                          DateTime.Now.AddSeconds((UInt32)scope.Options[DhcpMessageOption.IPAddressLeaseTime]),
                                          reservation.Name != "" ? reservation.Name : hostName, reservation.Description);
                    scope.Leases.Add(clientIdentifier, lease);
                    if (traceSwitch.TraceVerbose)
                    {
                        Trace.Write("Creating new lease0:");
                        Trace.Write(lease.ToString());
                    }
                }
                else if (lease.ClientAddress.Equals(reservation.ClientAddress))
                {
                    lease.Expires = DateTime.Now.AddSeconds((UInt32)scope.Options[DhcpMessageOption.IPAddressLeaseTime]);
                    if (traceSwitch.TraceVerbose)
                    {
                        Trace.WriteLine("Has existing lease and updating time:");
                        Trace.Write(lease.ToString());
                    }
                }
                else
                {
                    //Removing lease
                    lease = scope.Leases[clientIdentifier];
                    scope.Leases.Remove(clientIdentifier);
                    scope.DeleteLease(lease);
                    if (traceSwitch.TraceVerbose)
                    {
                        Trace.Write("Deleting outstanding lease:");
                        Trace.Write(lease.ToString());
                    }

                    lease = new DhcpLease(reservation, DateTime.Now.AddSeconds((UInt32)scope.Options[DhcpMessageOption.IPAddressLeaseTime]));
                    lease.Name = hostName;
                    lease.Description = reservation.Description;
                    scope.Leases.Add(clientIdentifier, lease);
                    if (traceSwitch.TraceVerbose)
                    {
                        Trace.Write("Creating new lease1:");
                        Trace.Write(lease.ToString());
                    }
                }
            }
        }
        private void GetIPFromExistingLease(DhcpMessage request, DhcpMessage response, MessageType requestType,
            IPAddress requestedIP, ClientIdentifier clientIdentifier, string hostName)
        {
            if (traceSwitch.TraceVerbose)
            {
                Trace.WriteLine(string.Format("GetIPFromExistingLease: requestType: {0}, requestedIP: {1}, clientIdentifier: {2}, hostName: {3}",
                    requestType.ToString(),
                    requestedIP == null ? "null" : requestedIP.ToString(),
                    clientIdentifier.ToString(),
                    hostName));
            }
            lock (scope.Leases)
            {
                var lease = scope.Leases[clientIdentifier];

                // First, assert that the previous leased address has not been declined
                bool declined;
                lock (declinedAddresses)
                {
                    declined = declinedAddresses.ContainsKey(lease.ClientAddress);
                }
                if (declined)
                {
                    HandleDeclinedAddress(request, response, requestType, requestedIP, clientIdentifier, hostName, lease.ClientAddress);
                    return;
                }

                ApplyIPAddress(response, requestType, requestedIP, lease.ClientAddress);

                if (requestType == MessageType.Request)
                {
                    lease.Expires = DateTime.Now.AddSeconds((UInt32)scope.Options[DhcpMessageOption.IPAddressLeaseTime]);
                }
                lease.Name = hostName;
                response.Options[DhcpMessageOption.IPAddressLeaseTime] = scope.Options[DhcpMessageOption.IPAddressLeaseTime];
            }
        }
        private void GetIPFromNewLease(DhcpMessage request, DhcpMessage response, MessageType requestType,
            IPAddress requestedIP, ClientIdentifier clientIdentifier, string hostName)
        {
            if (traceSwitch.TraceVerbose)
            {
                Trace.WriteLine(string.Format("GetIPFromNewLease: requestType: {0}, requestedIP: {1}, clientIdentifier: {2}, hostName: {3}",
                    requestType.ToString(),
                    requestedIP == null ? "null" : requestedIP.ToString(),
                    clientIdentifier.ToString(),
                    hostName));
            }
            lock (scope.Leases)
            {
                DhcpLease lease;
                var leaseIP = requestedIP;
                lock (scope)
                {
                    // Create a new lease and add it to the list.
                    if (requestedIP == null || IsAddressInUse(requestedIP)
                        || !Tools.IsAddressInRange(scope.StartAddress, scope.EndAddress, requestedIP))
                    {
                        leaseIP = GetFreeAddress();
                    }
                    lease = new DhcpLease(clientIdentifier.PhysicalAddress, leaseIP, DateTime.Now.AddMinutes(1));
                    if (traceSwitch.TraceVerbose)
                    {
                        Trace.WriteLine("");
                    }
                }

                scope.Leases.Add(clientIdentifier, lease);
                lease.Name = hostName;

                // Set Pending; an offer, or a request that is NAKed, is held for a minute, and a
                // request that gets the address it asked for has the full lease time
                lease.LeaseState = LeaseState.Pending;
                lease.Expires = requestType == MessageType.Request && leaseIP.Equals(requestedIP)
                    ? DateTime.Now.AddSeconds((UInt32)scope.Options[DhcpMessageOption.IPAddressLeaseTime])
                    : DateTime.Now.AddMinutes(1);

                // Per the RFC, the DHCP server should apply the address if:
                // -> the client is in an INIT state (discovery or no address)
                // -> the client is in SELECTING state (MUST contain Server ID and Requested IP Address)
                ApplyIPAddress(response, requestType, requestedIP, leaseIP);
                response.Options[DhcpMessageOption.IPAddressLeaseTime] = scope.Options[DhcpMessageOption.IPAddressLeaseTime];
            }
        }
        private IPAddress GetFreeAddress()
        {
            for (var address = scope.StartAddress; !address.Equals(DhcpScope.Increment(scope.EndAddress)); address = DhcpScope.Increment(address))
            {
                if (!IsAddressInUse(address))
                {
                    return address;
                }
            }
            return IPAddress.None;
        }
        private bool IsAddressInUse(IPAddress address)
        {
            foreach (var lease in scope.Leases.Values)
            {
                if (lease.ClientAddress.Equals(address))
                {
                    return true;
                }
            }
            foreach (var reserv in scope.Reservations.Values)
            {
                if (reserv.ClientAddress.Equals(address))
                {
                    return true;
                }
            }
            lock (declinedAddresses)
            {
                if (declinedAddresses.ContainsKey(address))
                {
                    return true;
                }
            }
            return false;
        }
        private void RemoveExpiredLeases(object stateInfo)
        {
            var finishedEvent = stateInfo as ManualResetEvent;
            var removeList = new List<ClientIdentifier>();
            while (keepListening)
            {
                Thread.Sleep(10000);
                lock (scope.Leases)
                {
                    foreach (var key in scope.Leases.Keys)
                    {
                        var lease = scope.Leases[key];
                        if (lease.Expires < DateTime.Now)
                        {
                            removeList.Add(key);
                        }
                    }
                    if (removeList.Count > 0)
                    {
                        foreach (var key in removeList)
                        {
                            var lease = scope.Leases[key];
                            scope.Leases.Remove(key);
                            scope.DeleteLease(lease);
                        }
                        removeList.Clear();
                        DhcpScope.SaveLeases(scope.Leases);
                    }
                }
                lock (declinedAddresses)
                {
                    if (declinedAddresses.Count > 0)
                    {
                        var removeAddrList = new List<IPAddress>();
                        foreach (var address in declinedAddresses.Keys)
                        {
                            if (declinedAddresses[address] < DateTime.Now)
                            {
                                removeAddrList.Add(address);
                            }
                        }
                        if (removeAddrList.Count > 0)
                        {
                            foreach (var address in removeAddrList)
                            {
                                declinedAddresses.Remove(address);
                            }
                        }
                    }
                }
            }
            finishedEvent.Set();
        }
    }
}
