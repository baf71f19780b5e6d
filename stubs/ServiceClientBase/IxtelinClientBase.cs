// Stands in for the maker's Ixtelin.ServiceClientBase.IxtelinClientBase (not in the repo): base of the service clients.
using System;
using System.ServiceProcess;
using Ixtelin.ServiceCommon;

namespace Ixtelin.ServiceClientBase
{
    /// <summary>
    /// Event data for a reconnection to the service
    /// </summary>
    public class ReconnectEventArgs : EventArgs
    {
        public ReconnectEventArgs(bool serviceRestarted)
        {
            ServiceRestarted = serviceRestarted;
        }

        /// <summary>
        /// True when the pipe had been lost and was opened again (the service came back)
        /// </summary>
        public bool ServiceRestarted { get; private set; }
    }

    /// <summary>
    /// Base of a client that talks to a service over a named pipe
    /// </summary>
    public class IxtelinClientBase
    {
        /// <summary>
        /// The pipe to the service
        /// </summary>
        protected ClientPipeSocket m_socket;

        private bool m_wasConnected;

        /// <summary>
        /// Raised when EnsureConnected opened the pipe again
        /// </summary>
        public event EventHandler<ReconnectEventArgs> RCB_OnServiceReconnected;

        public IxtelinClientBase(RzServiceType serviceType, string pipeName)
        {
            m_socket = new ClientPipeSocket(pipeName);
            m_socket.AddReceiveHandler(serviceType, OnReceive);
        }

        /// <summary>
        /// Opens the pipe to the service
        /// </summary>
        /// <returns>true if connected</returns>
        public bool Connect(int timeoutMs)
        {
            try
            {
                if (!m_socket.IsConnected)
                    m_socket.Connect(timeoutMs);
                m_wasConnected = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the pipe if it is closed; throws TimeoutException or IOException if that fails
        /// </summary>
        public void EnsureConnected(int timeoutMs, string serviceName)
        {
            if (m_socket.IsConnected)
                return;
            bool reconnect = m_wasConnected;
            m_socket.Connect(timeoutMs);
            m_wasConnected = true;
            if (RCB_OnServiceReconnected != null)
                RCB_OnServiceReconnected(this, new ReconnectEventArgs(reconnect));
        }

        /// <summary>
        /// Restarts the Windows service (through the service control manager)
        /// </summary>
        public void RestartService(string serviceName, int timeoutMs)
        {
            try
            {
                ServiceController sc = new ServiceController(serviceName);
                if (sc.Status != ServiceControllerStatus.Stopped)
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(timeoutMs));
                }
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(timeoutMs));
            }
            catch (Exception)
            {
                // not installed, no rights, or not Windows
            }
        }

        /// <summary>
        /// Receives every packet of this client's service type; event packets are for the derived client
        /// </summary>
        protected virtual void OnReceive(ClientPipeSocket socket, long packetId, byte[] data)
        {
        }
    }
}
