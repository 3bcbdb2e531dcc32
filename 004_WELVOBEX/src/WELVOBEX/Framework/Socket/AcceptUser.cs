/*
 * Wraps one connected socket and runs a blocking read loop that passes each received chunk to
 * RecvBytes subscribers and signals DisConnectedSocket when the connection ends. A caller
 * constructs it with a socket, subscribes to both events, then calls AcceptConnect, which holds
 * the calling thread until the peer closes, Receive throws, or the thread is aborted. Each of
 * those exits closes the socket, sets mSocket to null and raises DisConnectedSocket. Close can run
 * from another thread or at application exit. If it interrupts a blocked Receive, the loop's
 * general handler then raises the event.
 */
using System; using System.Diagnostics; using System.Net.Sockets; using System.Text; using System.Threading; using System.IO; using System.Reflection; using System.Runtime.InteropServices; using System.Collections; using System.Collections.Generic; using System.Net; using System.Windows.Forms;

namespace WELVOBEX.Framework.Socket
{
    public class AcceptUser
    {
        /// <summary>
        /// A null value means the connection is over. Both the loop and Close test it before
        /// touching the socket.
        /// </summary>
        public System.Net.Sockets.Socket mSocket;

        public AcceptUser(System.Net.Sockets.Socket pSocket)
        {
            // The handler is removed by Close, so until then the application keeps this instance
            // alive; at exit Close runs even if the read loop is still blocked.
            Application.ApplicationExit += new EventHandler(this.mAppExit);
            this.mSocket = pSocket;
        }

        private void mAppExit(object o, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shuts down only a socket that still reports Connected, but always closes and clears it;
        /// any exception is swallowed, and a second call does nothing. This path raises no
        /// DisConnectedSocket.
        /// </summary>
        public void Close()
        {
            Application.ApplicationExit -= new EventHandler(this.mAppExit);
            try
            {
                if (this.mSocket != null)
                {
                    if (this.mSocket.Connected)
                    {
                        this.mSocket.Shutdown(SocketShutdown.Both);
                    }
                    this.mSocket.Close();
                    this.mSocket = null;
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void AcceptConnect()
        {
            // If the socket is already null or not connected, the method returns at once and
            // raises no event.
            while (this.mSocket != null && this.mSocket.Connected)
            {
                if (this.mSocket == null)
                    break;
                if (!this.mSocket.Connected)
                    break;
                byte[] buffer = null;
                try
                {
                    // Each pass allocates a new buffer, so every handler gets its own array
                    // trimmed to the received length. For example, an 8192-byte buffer with 300
                    // bytes received is resized to 300 bytes.
                    buffer = new byte[this.mSocket.ReceiveBufferSize];
                    int received = this.mSocket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                    Array.Resize<byte>(ref buffer, received);
                    // A count of zero means the peer has shut down its sending side. The
                    // connection is finished, the event is raised once, and the loop stops.
                    if (received <= 0)
                    {
                        if (this.mSocket != null && this.mSocket.Connected)
                        {
                            this.mSocket.Shutdown(SocketShutdown.Both);
                            this.mSocket.Close();
                        }
                        this.mSocket = null;
                        if (this.mDisConnectedSocket != null)
                            this.mDisConnectedSocket(this);
                        break;
                    }
                    // Handler exceptions are caught and printed here, so a failing subscriber does
                    // not end the connection. Because the multicast invocation stops at the
                    // handler that throws, later subscribers miss that chunk.
                    try
                    {
                        if (this.mRecvBytes != null)
                            this.mRecvBytes(buffer);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                catch (ThreadAbortException ex1)
                {
                    // An abort of the reading thread lands here. The cleanup and event still run
                    // before the runtime re-raises the abort when this block ends.
                    try
                    {
                        if (this.mSocket != null && this.mSocket.Connected)
                        {
                            this.mSocket.Shutdown(SocketShutdown.Both);
                            this.mSocket.Close();
                        }
                        this.mSocket = null;
                        if (this.mDisConnectedSocket != null)
                            this.mDisConnectedSocket(this);
                    }
                    catch (Exception ex2)
                    {
                        Console.WriteLine("Close Abort Error : " + ex2.Message);
                    }
                    break;
                }
                catch (Exception ex1)
                {
                    // Any other failure ends the connection the same way, including a socket error
                    // or a Close from another thread. Unlike the two paths above, the socket is
                    // closed here even when it no longer reports Connected.
                    try
                    {
                        if (this.mSocket != null && this.mSocket.Connected)
                        {
                            this.mSocket.Shutdown(SocketShutdown.Both);
                        }
                        if (this.mSocket != null)
                            this.mSocket.Close();
                        this.mSocket = null;
                        if (this.mDisConnectedSocket != null)
                            this.mDisConnectedSocket(this);
                    }
                    catch (Exception ex2)
                    {
                        Console.WriteLine(ex2.Message);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// These fields hold the multicast delegates that the loop invokes directly. Each is null
        /// while it has no subscribers.
        /// </summary>
        private RecvByte mRecvBytes;
        private DisConnectedSocket mDisConnectedSocket;

        public event RecvByte RecvBytes
        {
            // The handler is added without a lock. The combined delegate is swapped in only if the
            // field still holds the value just read. Otherwise the loop retries with the newer
            // value, so concurrent subscriptions are not lost.
            add
            {
                RecvByte recvByte = this.mRecvBytes;
                RecvByte recvByte2;
                do
                {
                    recvByte2 = recvByte;
                    RecvByte recvByte3 = (RecvByte)Delegate.Combine(recvByte2, value);
                    recvByte = Interlocked.CompareExchange<RecvByte>(ref this.mRecvBytes, recvByte3, recvByte2);
                }
                while (recvByte != recvByte2);
            }
            // Removal uses the same retry pattern. Removing a handler that was never added leaves
            // the list unchanged.
            remove
            {
                RecvByte recvByte = this.mRecvBytes;
                RecvByte recvByte2;
                do
                {
                    recvByte2 = recvByte;
                    RecvByte recvByte3 = (RecvByte)Delegate.Remove(recvByte2, value);
                    recvByte = Interlocked.CompareExchange<RecvByte>(ref this.mRecvBytes, recvByte3, recvByte2);
                }
                while (recvByte != recvByte2);
            }
        }

        /// <summary>
        /// This event mirrors RecvBytes. It is raised from the loop's three exit paths but never by
        /// Close.
        /// </summary>
        public event DisConnectedSocket DisConnectedSocket
        {
            add
            {
                DisConnectedSocket connectedSocket = this.mDisConnectedSocket;
                DisConnectedSocket connectedSocket2;
                do
                {
                    connectedSocket2 = connectedSocket;
                    DisConnectedSocket connectedSocket3 = (DisConnectedSocket)Delegate.Combine(connectedSocket2, value);
                    connectedSocket = Interlocked.CompareExchange<DisConnectedSocket>(ref this.mDisConnectedSocket, connectedSocket3, connectedSocket2);
                }
                while (connectedSocket != connectedSocket2);
            }
            remove
            {
                DisConnectedSocket connectedSocket = this.mDisConnectedSocket;
                DisConnectedSocket connectedSocket2;
                do
                {
                    connectedSocket2 = connectedSocket;
                    DisConnectedSocket connectedSocket3 = (DisConnectedSocket)Delegate.Remove(connectedSocket2, value);
                    connectedSocket = Interlocked.CompareExchange<DisConnectedSocket>(ref this.mDisConnectedSocket, connectedSocket3, connectedSocket2);
                }
                while (connectedSocket != connectedSocket2);
            }
        }
    }
}
