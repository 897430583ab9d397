/*
 * Carries a DhcpMessage together with an EndPoint and an IPAddress in public fields set by the
 * constructor, so the three travel as one object.
 */
using System.Net;

namespace RalvedorGrant.Net.Dhcp
{
    public class RequestClient
    {
        #region Members

        public DhcpMessage Request;
        public EndPoint RemoteEndPoint;
        public IPAddress ServerAddress;

        #endregion
        
        #region Constructors

        public RequestClient(DhcpMessage request, EndPoint remoteEndPoint, IPAddress serverAddress)
        {
            Request = request;
            RemoteEndPoint = remoteEndPoint;
            ServerAddress = serverAddress;
        }

        #endregion
    }
}
