// Stands in for the maker's Ixtelin.ServiceCommon library (service types and pipe delegates); not in the repo.
using Ixtelin.ServiceClientBase;

namespace Ixtelin.ServiceCommon
{
    /// <summary>
    /// The service a packet belongs to. The game scanner's handlers name it in several ways;
    /// all names carry one value so replies and events reach every handler of the client.
    /// </summary>
    public enum RzServiceType : int
    {
        RZ_USER_SERVICE = 1,
        RzService_GameScanner = RZ_USER_SERVICE,
        RzSysService = RZ_USER_SERVICE,
        GameScanner = RZ_USER_SERVICE,
        RZ_GAMESCANNER = RZ_USER_SERVICE,
    }

    /// <summary>
    /// Called when the pipe to the service is lost
    /// </summary>
    public delegate void DisconnectDelegate(ClientPipeSocket socket);

    /// <summary>
    /// Called for every packet received from the service (packetId 0: an event)
    /// </summary>
    public delegate void ReceiveDelegate(ClientPipeSocket socket, long packetId, byte[] data);
}
