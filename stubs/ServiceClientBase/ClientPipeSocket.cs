// Stands in for the maker's Ixtelin.ServiceClientBase.ClientPipeSocket (not in the repo): a client on a named pipe.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.ServiceCommon;

namespace Ixtelin.ServiceClientBase
{
    /// <summary>
    /// Client end of the service pipe. Each packet travels in a frame:
    /// int32 service type, int64 packet id, int32 length, then the packet.
    /// A reply carries the id of its request; an event carries id 0.
    /// </summary>
    public class ClientPipeSocket
    {
        /// <summary>
        /// Size of the frame header
        /// </summary>
        public const int FrameHeaderLength = 16;

        private readonly string m_pipeName;
        private readonly object m_lock = new object();
        private readonly Dictionary<RzServiceType, ReceiveDelegate> m_handlers = new Dictionary<RzServiceType, ReceiveDelegate>();
        private NamedPipeClientStream m_pipe;
        private long m_lastPacketId;
        private Task m_eventQueue = Task.CompletedTask;

        /// <summary>
        /// Raised when the pipe to the service is lost
        /// </summary>
        public event DisconnectDelegate OnDisconnect;

        public ClientPipeSocket(string pipeName)
        {
            m_pipeName = pipeName;
        }

        /// <summary>
        /// Whether the pipe is open
        /// </summary>
        public bool IsConnected
        {
            get { NamedPipeClientStream pipe = m_pipe; return pipe != null && pipe.IsConnected; }
        }

        /// <summary>
        /// Opens the pipe; throws TimeoutException when no server answers in time
        /// </summary>
        public void Connect(int timeoutMs)
        {
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", m_pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            pipe.Connect(timeoutMs);
            m_pipe = pipe;
            Thread reader = new Thread(() => ReadLoop(pipe));
            reader.IsBackground = true;
            reader.Start();
        }

        public void AddReceiveHandler(RzServiceType serviceType, ReceiveDelegate handler)
        {
            lock (m_lock)
            {
                ReceiveDelegate current;
                m_handlers.TryGetValue(serviceType, out current);
                m_handlers[serviceType] = current + handler;
            }
        }

        public void RemoveReceiveHandler(RzServiceType serviceType, ReceiveDelegate handler)
        {
            lock (m_lock)
            {
                ReceiveDelegate current;
                if (m_handlers.TryGetValue(serviceType, out current))
                    m_handlers[serviceType] = current - handler;
            }
        }

        /// <summary>
        /// Sends a packet to the service
        /// </summary>
        /// <returns>the packet id the reply will carry</returns>
        public long Send(RzServiceType serviceType, byte[] data)
        {
            NamedPipeClientStream pipe = m_pipe;
            if (pipe == null || !pipe.IsConnected)
                throw new IOException("Pipe is not connected");

            long packetId = Interlocked.Increment(ref m_lastPacketId);
            byte[] frame = new byte[FrameHeaderLength + data.Length];
            BitConverter.GetBytes((int)serviceType).CopyTo(frame, 0);
            BitConverter.GetBytes(packetId).CopyTo(frame, 4);
            BitConverter.GetBytes(data.Length).CopyTo(frame, 12);
            data.CopyTo(frame, FrameHeaderLength);
            lock (pipe)
            {
                pipe.Write(frame, 0, frame.Length);
                pipe.Flush();
            }
            return packetId;
        }

        private void ReadLoop(NamedPipeClientStream pipe)
        {
            try
            {
                byte[] header = new byte[FrameHeaderLength];
                while (true)
                {
                    pipe.ReadExactly(header, 0, header.Length);
                    RzServiceType serviceType = (RzServiceType)BitConverter.ToInt32(header, 0);
                    long packetId = BitConverter.ToInt64(header, 4);
                    byte[] data = new byte[BitConverter.ToInt32(header, 12)];
                    pipe.ReadExactly(data, 0, data.Length);

                    ReceiveDelegate handlers = Handlers(serviceType);
                    if (handlers == null)
                        continue;
                    if (packetId != 0)
                        Dispatch(handlers, packetId, data);
                    else // events run in order, off the reader, so their handlers may call the service
                        m_eventQueue = m_eventQueue.ContinueWith(t => Dispatch(handlers, packetId, data));
                }
            }
            catch (Exception)
            {
                // pipe closed or broken
            }
            pipe.Dispose();
            if (OnDisconnect != null)
                OnDisconnect(this);
        }

        private ReceiveDelegate Handlers(RzServiceType serviceType)
        {
            ReceiveDelegate handlers;
            lock (m_lock)
            {
                m_handlers.TryGetValue(serviceType, out handlers);
            }
            return handlers;
        }

        private void Dispatch(ReceiveDelegate handlers, long packetId, byte[] data)
        {
            if (handlers == null)
                return;
            foreach (ReceiveDelegate handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this, packetId, data);
                }
                catch (Exception)
                {
                    // a handler that fails leaves its caller waiting, as with the service library
                }
            }
        }
    }
}
