/*
 * Wraps one accepted server-side socket. AcceptConnect runs a blocking receive loop, meant to be
 * the body of its own thread, that passes each received block to RecvBytes and ends on a
 * zero-length read or an exception. Each way out of the loop clears mSocket and raises
 * DisConnectedSocket with this instance, so the owner can drop it. Close can be called from
 * another thread or at application exit. It unhooks the exit handler and shuts the socket down,
 * and the loop then leaves on its next check or through the exception that the closed socket
 * raises in Receive.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;

namespace WELVOBEX.Framework.Socket
{
    public class AcceptUser
    {
        /// <summary>
        /// Raised on the receiving thread with an array trimmed to the bytes read. An exception
        /// from the call, including the one from having no subscriber, is written to the console
        /// and receiving goes on.
        /// </summary>
        public event RecvByte RecvBytes;
        public event DisConnectedSocket DisConnectedSocket;
        /// <summary>
        /// Public and set to null once the connection is closed; Server reads it to send and to
        /// test Connected, so readers must check for null first.
        /// </summary>
        public System.Net.Sockets.Socket mSocket;

        public AcceptUser(System.Net.Sockets.Socket pSocket)
        {
            mSocket = pSocket;
            // The static event keeps this instance alive until Close.
            System.Windows.Forms.Application.ApplicationExit += new EventHandler(this.Application_ApplicationExit);
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            Close();
        }

        public void Close()
        {
            // Removing a handler that is not attached does nothing, so Close may run more than
            // once, for example from the exit event after the server has already closed this user.
            System.Windows.Forms.Application.ApplicationExit -= new EventHandler(this.Application_ApplicationExit);
            try
            {
                if (mSocket != null)
                {
                    if (mSocket.Connected)
                    {
                        // Shutdown is only called on a connected socket; Close runs either way.
                        mSocket.Shutdown(SocketShutdown.Both);
                    }
                    mSocket.Close();
                    mSocket = null;
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Acceps the connect.
        /// </summary>
        public void AcceptConnect()
        {
            // Close on another thread can null mSocket while a block is being handled.
            while (mSocket != null && mSocket.Connected)
            {
                if (mSocket == null)
                {
                    return;
                }
                if (mSocket.Connected == false)
                {
                    return;
                }

                byte[] recvBytes = null;
                try
                {
                    // A fresh array the size of the socket's receive buffer is made for each read,
                    // so every block handed out is its own array that later reads never overwrite.
                    recvBytes = new byte[mSocket.ReceiveBufferSize];
                    int recvSize = mSocket.Receive(recvBytes, 0, recvBytes.Length, SocketFlags.None);
                    // Trimming first means the subscriber sees only the bytes read: a 300-byte
                    // read into a 1024-byte array gives a 300-element array. A read of 0, the
                    // peer's orderly close, gives an empty array.
                    Array.Resize(ref recvBytes, recvSize);
                    // On a zero read the peer has closed its side, so the socket is torn down and
                    // the owner is told through DisConnectedSocket before the loop is left.
                    if (recvSize <= 0)
                    {
                        #region TCP Socket Error 처리////////////////////////////////////
                        if (mSocket != null)
                        {
                            if (mSocket.Connected)
                            {
                                mSocket.Shutdown(SocketShutdown.Both);
                                mSocket.Close();
                            }
                        }
                        mSocket = null;

                        if (this.DisConnectedSocket != null)
                        {
                            DisConnectedSocket(this);
                        }
                        #endregion /////////////////////////////////////////////////////
                        break;
                    }
                    try
                    {
                        RecvBytes(recvBytes);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                    #region TcpSocketError 처리 /////////////////////////////////////
                    // Server.Stop closes this user and then aborts its thread, so the abort lands
                    // here. The owner is still told of the disconnect, and the runtime raises the
                    // abort again at the end of this catch, so the thread ends either way.
                    try
                    {
                        if (mSocket != null)
                        {
                            if (mSocket.Connected)
                            {
                                mSocket.Shutdown(SocketShutdown.Both);
                                mSocket.Close();
                            }
                        }
                        mSocket = null;

                        if (this.DisConnectedSocket != null)
                        {
                            DisConnectedSocket(this);
                        }
                    }
                    catch (System.Exception ex1)
                    {
                        System.Console.WriteLine("스레드[AcceptUser.cs > AcceptConnect()] 문제 : " + ex1.Message);
                    }
                    #endregion //////////////////////////////////////////
                    break;
                }
                catch (System.Exception ex)
                {
                    #region TcpSocketError 처리 /////////////////////////////////////
                    // Any other failure, such as Receive on a socket that Close has already shut,
                    // ends the connection the same way.
                    try
                    {
                        if (mSocket != null)
                        {
                            if (mSocket.Connected)
                            {
                                mSocket.Shutdown(SocketShutdown.Both);
                            }
                            mSocket.Close();
                        }
                        mSocket = null;

                        if (this.DisConnectedSocket != null)
                        {
                            DisConnectedSocket(this);
                        }
                    }
                    catch (System.Exception ex1)
                    {
                        System.Console.WriteLine(ex1.Message);
                    }
                    #endregion //////////////////////////////////////////
                    break;
                }
            }
        }
    }
}
