/*
 * Singleton socket client that starts one background reader thread per Connect. The thread
 * connects, then loops reading length-prefixed frames, decodes each body and queues its delivery;
 * events fire only when the main thread calls releasePackets. socketLock guards which socket is
 * current, so a reader whose socket was replaced or closed ends quietly, while the current one
 * reports its error once.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Telvirex.Net
{
    /// <summary>
    /// The game's socket. Frames are a 4-byte big-endian length and a body that Enigma decodes; a
    /// background thread reads them and releasePackets hands them on, on the main thread.
    /// </summary>
    public sealed class TcpClient
    {
        private static TcpClient m_pInstance = null;

        public static TcpClient getInstance()
        {
            if (m_pInstance == null)
            {
                m_pInstance = new TcpClient();
            }
            return m_pInstance;
        }

        public event Action<InputPacket> ReceiveTcpHanler;
        public event Action<string> TcpErrorHandler;

        private readonly MainThreadQueue messages = new MainThreadQueue();
        private readonly object socketLock = new object();
        private Socket socket;

        /// <summary>
        /// Drops any current connection and connects in the background; a failure is an error.
        /// </summary>
        public void Connect(string host, int port)
        {
            // Closing the old socket makes its reader fail, but that socket is no longer current,
            // so it posts no error.
            disConnect();
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            lock (socketLock)
            {
                // The field is set before the thread starts, so the reader's failure check sees
                // this socket as current.
                socket = s;
            }
            new Thread(() => Read(s, host, port)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes the socket; its reader ends without reporting an error.
        /// </summary>
        public void disConnect()
        {
            Socket s;
            lock (socketLock)
            {
                s = socket;
                socket = null;
            }
            if (s != null)
            {
                s.Close();
            }
        }

        public void releasePackets()
        {
            messages.Release();
        }

        private void Read(Socket s, string host, int port)
        {
            try
            {
                s.Connect(host, port);
                byte[] head = new byte[4];
                while (true)
                {
                    ReadAll(s, head);
                    // The length is taken from the four header bytes, most significant first: 00
                    // 00 01 02 gives 258.
                    byte[] body = new byte[head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]];
                    ReadAll(s, body);
                    InputPacket pack = new InputPacket(Enigma.getInstance().decode(body));
                    // pack is a new local on each pass, so each queued lambda keeps its own
                    // packet.
                    messages.Post(() => ReceiveTcpHanler?.Invoke(pack));
                }
            }
            catch (Exception e)
            {
                lock (socketLock)
                {
                    // Only the current socket's failure is reported; otherwise disConnect or a
                    // newer Connect has already cleared or replaced it.
                    if (socket == s)
                    {
                        socket = null;
                        messages.Post(() => TcpErrorHandler?.Invoke(e.Message));
                    }
                }
                s.Close();
            }
        }

        private static void ReadAll(Socket s, byte[] buffer)
        {
            for (int n = 0; n < buffer.Length;)
            {
                int read = s.Receive(buffer, n, buffer.Length - n, SocketFlags.None);
                // Receive returns 0 when the peer has closed. This becomes an exception so that
                // Read's catch handles it like any other failure.
                if (read == 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
                n += read;
            }
        }
    }
}
