/*
 * Provides a TCP client. Connect opens a socket to an address given as text, raises
 * ConnectedSocket and starts a thread running DataRecving. That thread passes each received block
 * to RecvBytes until the peer closes or the socket fails, then raises DisConnectedSocket with
 * null. SendMsg writes on the same socket from the caller's thread, and Disconnect shuts it down,
 * which also ends the receive thread's blocking Receive. mSocket is shared by both threads and
 * replaced on each Connect, which first disconnects and joins the old receive thread so the old
 * loop has ended before a new one starts. Socket errors are caught and reported through Error or
 * the console.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Net.Sockets;

/*
 * 클라이언트
 * 
 * Client.Connect("127.0.0.1", 1000);
 * Client.Disconnect();
 * Client.SendMsg(byteData);
 * 
 */

namespace WELVOBEX.Framework.Socket
{
    public class Client
    {
        public event ConnectedSocket ConnectedSocket;           // Event - 클라이언트가 서버와 연결되었을 경우 발생
        public event DisConnectedSocket DisConnectedSocket;     // Event - 클라이언트가 서버와 연결이 끊겼을 경우 발생
        public event Error Error;                               // Event - 동작 중 오류가 발생할 경우 발생
        public event RecvByte RecvBytes;                        // Event - 데이터가 들어왔을 경우 발생

        /// <summary>
        /// Shared between the caller's thread (Connect, SendMsg, Disconnect) and the receive
        /// thread. It is null before the first Connect, after Disconnect and after a failed
        /// connect.
        /// </summary>
        private System.Net.Sockets.Socket mSocket;              // 소켓
        private Thread mThd;                                    // 스레드

        /// <summary>
        /// SendMsg reports failures through Error only while this is false; Connect clears it.
        /// </summary>
        private bool mStop = false;                             // 소켓 정지
        /// <summary>
        /// Applied to both the receive and send buffer sizes of each new socket. DataRecving sizes
        /// its read array from the socket's ReceiveBufferSize, so this also sets how large each
        /// read array is.
        /// </summary>
        private int mRecvBufferSize = 1024;                     // 버퍼 사이즈

        public Client(int pRecvBufferSize)
        {
            // The static ApplicationExit event keeps this instance alive until Disconnect; closing
            // the socket at exit ends the receive thread's blocking Receive.
            System.Windows.Forms.Application.ApplicationExit += new EventHandler(this.Application_ApplicationExit);
            this.mRecvBufferSize = pRecvBufferSize;
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            this.Disconnect();
        }

        /// <summary>
        /// Body of the receive thread started by Connect. It keeps reading while the socket is set
        /// and connected, and on every way out raises DisConnectedSocket with null, since the
        /// client has no per-connection object to pass.
        /// </summary>
        private void DataRecving()
        {
            do
            {
                try
                {
                    byte[] recvData = null;

                    recvData = new byte[mSocket.ReceiveBufferSize];
                    int recvDataSize = mSocket.Receive(recvData, 0, recvData.Length, SocketFlags.None);
                    // A read of 300 bytes into a 1024-byte array leaves a 300-element array. A
                    // read of 0 means the peer closed and takes the else branch.
                    Array.Resize(ref recvData, recvDataSize);
                    if (recvDataSize > 0)
                    {
                        // As in AcceptUser, a missing or failing subscriber is only logged and the
                        // connection keeps receiving.
                        try
                        {
                            RecvBytes(recvData);
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        if (mSocket != null)
                        {
                            if (mSocket.Connected)
                            {
                                mSocket.Shutdown(SocketShutdown.Both);
                                mSocket.Close();
                            }
                        }
                        break;
                    }
                }
                // A socket that Disconnect closed or cleared on another thread ends the loop the
                // same way a socket error does.
                catch (System.Exception ex)
                {
                    if (mSocket != null)
                    {
                        if (mSocket.Connected)
                        {
                            mSocket.Shutdown(SocketShutdown.Both);
                        }
                        mSocket.Close();
                    }
                    break;
                }
            } while (mSocket != null && mSocket.Connected);

            if (this.DisConnectedSocket != null)
            {
                DisConnectedSocket(null);
            }
        }

        // 연결부분이 여기다!
        public void Connect(string pRemoteIP, int pRemotePort)
        {
            mStop = false;
            // An open socket is closed, and its receive thread has ended, before the new one is
            // made; Disconnect also dropped the exit handler, which the new connection takes again.
            Disconnect();
            if (mThd != null)
                mThd.Join();
            System.Windows.Forms.Application.ApplicationExit += new EventHandler(this.Application_ApplicationExit);
            try
            {
                mSocket = null;
                
                // Parse throws FormatException for text that is not an address; that falls into
                // the last catch, which reports it through Error.
                IPAddress addr = IPAddress.Parse(pRemoteIP);
                IPEndPoint endpoint = new IPEndPoint(addr, pRemotePort);

                mSocket = new System.Net.Sockets.Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // NoDelay turns off Nagle's algorithm, so small messages go out at once instead of
                // being coalesced.
                mSocket.NoDelay = true;
                mSocket.ReceiveBufferSize = mRecvBufferSize;
                mSocket.SendBufferSize = mRecvBufferSize;
                // Blocks the caller until the connection is made or fails. A refused or
                // unreachable endpoint throws SocketException, which is handled below.
                mSocket.Connect(endpoint);
                if (mSocket.Connected == true)
                {
                    if (ConnectedSocket != null)
                    {
                        // Raised before the receive thread starts, so its handlers run before any
                        // RecvBytes.
                        ConnectedSocket();
                    }
                    mThd = null;
                    mThd = new Thread(new ThreadStart(DataRecving));
                    mThd.Start();
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Connection failures are only written to the console and the socket is dropped;
                // Error is not raised for them.
                System.Console.WriteLine(ex.Message);
                if (mSocket != null)
                {
                    if (mSocket.Connected)
                    {
                        mSocket.Shutdown(SocketShutdown.Both);
                        mSocket.Close();
                    }
                }
                mSocket = null;
            }
            catch (ObjectDisposedException ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            catch (System.Exception ex)
            {
                // A port outside 0 to 65535 makes the IPEndPoint constructor throw and is reported
                // here too.
                if (this.Error != null)
                {
                    Error("네트워크 오류가 발생하였습니다.\r\n" + ex.Message);
                }
            }
        }

        public void Disconnect()
        {
            System.Windows.Forms.Application.ApplicationExit -= new EventHandler(this.Application_ApplicationExit);
            try
            {
                // With mSocket null, reading Connected throws NullReferenceException, which the
                // last catch swallows. Disconnect before any Connect therefore does nothing, which
                // Connect relies on when it calls it first.
                if (mSocket.Connected)
                {
                    mSocket.Shutdown(SocketShutdown.Both);
                    // Closing here makes the receive thread's blocking Receive throw, which ends
                    // DataRecving and raises DisConnectedSocket.
                    mSocket.Close();
                }
                mSocket = null;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                if (mSocket.Connected)
                {
                    mSocket.Shutdown(SocketShutdown.Both);
                    mSocket.Close();
                }
                mSocket = null;
            }
            catch (System.Exception ex)
            {
            }
        }

        public int SendMsg(byte[] pMsg)
        {
            // Returns pMsg.Length when the send reports success and -1 otherwise; for example, a
            // 10-byte message on a connected socket returns 10. Error is raised when a send fails,
            // but not when the socket is null or disconnected.
            try
            {
                if (mSocket != null)
                {
                    if (mSocket.Connected)
                    {
                        SocketError socketError = SocketError.Success;

                        // This overload reports socket failures through socketError instead of
                        // throwing. A null pMsg still throws on Length and lands in the last
                        // catch.
                        mSocket.Send(pMsg, 0, pMsg.Length, SocketFlags.None, out socketError);

                        if (socketError != SocketError.Success)
                        {
                            if (!mStop)
                            {
                                if (this.Error != null)
                                {
                                    Error("네트워크 오류가 발생하였습니다.\r\n" + socketError.ToString());
                                }
                            }
                            return -1;
                        }
                        return pMsg.Length;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                if (!mStop)
                {
                    if (this.Error != null)
                    {
                        Error("네트워크 오류가 발생하였습니다.\r\n" + ex.Message.ToString());
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (!mStop)
                {
                    if (this.Error != null)
                    {
                        Error("네트워크 오류가 발생하였습니다.\r\n" + ex.Message.ToString());
                    }
                }
                return -1;
            }
        }
    }
}
