using System;
using System.Linq;
using System.IO;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;
using System.Threading;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// This is the base class for all the request handlers.
    /// </summary>
    public abstract class GS_HandlerBase<ReturnType>
    {
        /// <summary>
        /// The return value to be received from the server
        /// </summary>
        protected ReturnType m_return;

        #region private members
        /// <summary>
        /// The type of service
        /// </summary>
        private RzServiceType m_serviceType;       
        /// <summary>
        /// Packet type
        /// </summary>
        private RzGSPacketType m_packetType;
        /// <summary>
        /// Packet command ID
        /// </summary>
        private RzGSPacketCmdID m_packetCmdID;
        /// <summary>
        /// Packet ID
        /// </summary>
        private long m_packetId;
        /// <summary>
        /// The client socket
        /// </summary>
        private ClientPipeSocket m_socket;
        /// <summary>
        /// Auto reset event
        /// </summary>
        private AutoResetEvent m_event;
        /// <summary>
        /// Whether it's disconnected
        /// </summary>
        private bool m_disconnected;
        #endregion

        #region sub-classes must implement
        /// <summary>
        /// Deserialize the data received from server response.
        /// Must be implemented by sub-classes
        /// </summary>
        /// <param name="data">raw data</param>
        /// <returns></returns>
        protected abstract ReturnType Deserialize(byte[] data);
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        private GS_HandlerBase()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="socket">client sock</param>
        /// <param name="serviceType">service type</param>
        /// <param name="packetType">packet type</param>
        /// <param name="packetCmdID">packet commmand ID</param>
        public GS_HandlerBase(ClientPipeSocket socket, RzServiceType serviceType, RzGSPacketType packetType, RzGSPacketCmdID packetCmdID)
        {
            // Both handlers are attached here, and Send removes them when it finishes, whatever
            // the outcome. Use a fresh instance for each request.
            m_socket = socket;
            m_serviceType = serviceType;
            m_packetType = packetType;
            m_packetCmdID = packetCmdID;

            m_disconnected = false;
 
            // initialize event
            m_event = new AutoResetEvent(false);

            // receive handler
            m_socket.AddReceiveHandler(m_serviceType, OnReceive);
            // disconnect handler
            m_socket.OnDisconnect += new DisconnectDelegate(OnDisconnect);            
        }

        /// <summary>
        /// Send the request and wait for receive response
        /// </summary>
        /// <param name="data">raw request</param>
        /// <returns></returns>
        protected ReturnType Send(byte[] data)
        {
            // The event starts unsignalled and stays set once a reply arrives, so a reply that
            // lands before WaitOne is not lost. A timeout or a disconnect ends in an exception,
            // never in a default m_return.
            try
            {
                Console.WriteLine("Send");
                // the reply may come before Send returns: take the id under the lock its check takes
                lock (m_event)
                {
                    m_packetId = m_socket.Send(m_serviceType, data);
                }

                // If timed out, throw
                if (!m_event.WaitOne(GetTimeout()))
                    throw new TimeoutException("Operation timed out");

                // Only got signaled when disconnected
                if (m_disconnected)
                    throw new IOException("Broken pipe");
            }
            finally
            {
                // Runs after success, timeout and disconnect alike.
                m_socket.RemoveReceiveHandler(m_serviceType, OnReceive);
                m_socket.OnDisconnect -= new DisconnectDelegate(OnDisconnect); 
            }

            // OnReceive assigned m_return before it set the event that released the wait.
            return m_return;
        }

        /// <summary>
        /// Get server response timeout, 30 seconds default and can be used by inherited classes
        /// </summary>
        /// <returns></returns>
        protected virtual int GetTimeout()
        {
            // default timeout is 30 seconds
            return 30 * 1000;
        }

        /// <summary>
        /// Server receive handler
        /// </summary>
        /// <param name="socket">client socket</param>
        /// <param name="packetId">packet ID</param>
        /// <param name="data">raw data received from the server</param>
        private void OnReceive(ClientPipeSocket socket, long packetId, byte[] data)
        {
            Console.WriteLine("OnReceive (base)");
 
            // Only messages whose type byte is 1 count as responses. Anything else under this
            // service type is ignored.
            if (!ResponseFlagSet(data))
                return;

            lock (m_event)
            {
                // A packet id of 0 matches whatever request is pending.
                if (packetId != m_packetId && packetId != 0)
                    return;
            }

            // If Deserialize throws, the event is never set, and Send ends in a TimeoutException
            // unless a disconnect signals first.
            m_return = Deserialize(data);

            m_event.Set();
        }

        /// <summary>
        /// Handler when disconnected, signals the waiting sender
        /// </summary>
        /// <param name="socket"></param>
        private void OnDisconnect(ClientPipeSocket socket)
        {
            // The flag is set before the event, so the woken sender sees it and throws IOException
            // instead of returning m_return.
            m_disconnected = true;
            m_event.Set();
            Console.WriteLine("OnDisconnect");
        }

        private bool ResponseFlagSet(byte[] data)
        {
            // Data shorter than PKT_TYPE_LOC+1 bytes throws IndexOutOfRangeException here.
            return (data[PKT_TYPE_LOC] == 1);
        }
    }
}
