/*
 * Runs a TCP server. Start launches a listener thread that accepts sockets and offers each to
 * ConnectRequest, whose handler answers through ConnectResponse; an accepted socket becomes an
 * AcceptUser with its own receive thread. ArrayConnUser and ArrayThd hold the users and their
 * threads at matching indices, and every change to them happens under a lock on ArrayConnUser.
 * SendMsg and CloseSocket address a user by position, and that position shifts when an earlier
 * user leaves. Blocks received from all users go to one RecvBytes event, which does not say which
 * user sent them. A user's disconnect removes it from the lists before DisConnectedSocket is
 * raised, and Stop closes every user, aborts the threads and stops the listener.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace WELVOBEX.Framework.Socket
{
    public class Server
    {
        public event ConnectRequest ConnectRequest;
        /// <summary>
        /// Raised with the departing AcceptUser, on that user's receive thread, after the user has
        /// been removed from ArrayConnUser.
        /// </summary>
        public event DisConnectedSocket DisConnectedSocket;
        public event Error Error;
        /// <summary>
        /// Raised on the sending user's receive thread, so blocks from different users can arrive
        /// concurrently.
        /// </summary>
        public event RecvByte RecvBytes;

        private Thread mThdServer;                      // 서버 스레드
        /// <summary>
        /// Local address to bind; an empty string binds to every interface.
        /// </summary>
        private string mRemoteIP;                       // 서버 IP
        private int mRemotePort;                        // 서버 포트

        // 연결된 사용자아이디와 IP를 저장한다.
        public ArrayList ArrayConnUser;
        /// <summary>
        /// Receive thread of each accepted user, added and removed together with its user under a
        /// lock on ArrayConnUser; Stop pairs the two lists by index.
        /// </summary>
        public ArrayList ArrayThd;  

        private TcpListener mTcpListener;               // TCP Listener Class
        /// <summary>
        /// Checked by the accept loop before each AcceptSocket. Stop clears it, but a loop blocked
        /// in AcceptSocket leaves only when the listener is stopped or the thread aborted.
        /// </summary>
        private bool mIsListen;                         // TCP 리슨 상태
        private bool mStop = false;
        private int mRecvBufferSize = 1024;

        public Server(int pRecvBufferSize)
        {
            // Applied to each accepted socket's send and receive buffers in ConnectResponse.
            this.mRecvBufferSize = pRecvBufferSize;


            // 연결된 사용자아이디와 IP를 저장한다. 
            ArrayConnUser = new ArrayList();
            ArrayThd = new ArrayList();

            System.Windows.Forms.Application.ApplicationExit += new EventHandler(this.Application_ApplicationExit);
        }

        ~Server()
        {
            // The exit handler keeps the server reachable, so this runs only after Stop has
            // unhooked it. Stop then runs again over lists that are already empty.
            Stop();
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            Stop();
        }

        public void Start(String A_strIP, int A_intPort)
        {
            mStop = false;
            // Stop drops the exit handler, so a restarted server takes it again, once.
            System.Windows.Forms.Application.ApplicationExit -= new EventHandler(this.Application_ApplicationExit);
            System.Windows.Forms.Application.ApplicationExit += new EventHandler(this.Application_ApplicationExit);
            try
            {
                mIsListen = true;
                mRemoteIP = A_strIP;
                mRemotePort = A_intPort;
                // Only the thread is started here. Bind and listen errors, such as a port already
                // in use, happen on that thread and reach Error, not the caller.
                mThdServer = new Thread(new ThreadStart(this.StartListener));
                mThdServer.Start();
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
            }
        }

        public bool Stop()
        {
            // Returns true when teardown finishes, or when a thread abort interrupts it. That
            // happens, for example, when a ConnectRequest handler, which runs on the listener
            // thread, calls Stop and the abort below hits its own thread. Any other exception
            // returns false.
            try
            {
                // Set before closing anything so the catch blocks hit during teardown skip the
                // Error event. A stopped server no longer needs the exit handler, which would
                // otherwise keep it from being collected.
                mStop = true;
                System.Windows.Forms.Application.ApplicationExit -= new EventHandler(this.Application_ApplicationExit);
                mIsListen = false;

                if (ArrayConnUser != null)
                {
                    lock (ArrayConnUser)
                    {
                        // Each user's socket is closed before its thread is aborted, so the socket
                        // is already shut whichever of AcceptConnect's catch blocks the thread
                        // reaches. ArrayThd[i] must belong to ArrayConnUser[i].
                        for (int i = 0; i < ArrayConnUser.Count; i++)
                        {
                            ((AcceptUser)ArrayConnUser[i]).Close();
                            ((Thread)ArrayThd[i]).Abort();
                        }
                        ArrayConnUser.Clear();
                        ArrayThd.Clear();
                    }
                }

                if (mTcpListener != null)
                {
                    // Stopping the listener makes a blocked AcceptSocket throw, so the listener
                    // thread leaves its loop. Because mStop is already set, it reports nothing.
                    mTcpListener.Stop();
                    mTcpListener = null;
                }
                if (mThdServer != null)
                {
                    mThdServer.Abort();
                    mThdServer = null;
                }

                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public int SendMsg(int pIndex, byte[] pMsg)
        {
            // pIndex is the user's current position in ArrayConnUser. An index out of range
            // throws, is reported through Error and gives -1; otherwise the result is the byte
            // count returned by Socket.Send.
            try
            {
                if (((AcceptUser)ArrayConnUser[pIndex]).mSocket != null)
                {
                    if (((AcceptUser)ArrayConnUser[pIndex]).mSocket.Connected)
                    {
                        return (((AcceptUser)ArrayConnUser[pIndex]).mSocket.Send(pMsg, 0, pMsg.Length, SocketFlags.None));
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

        private void StartListener()
        {
            // Body of the listener thread. The loop ends when Stop clears mIsListen, stops the
            // listener or aborts the thread; any other exception ends listening after it is
            // reported through Error.
            try
            {
                // Any : NO IP PORT 여러개 사용 가능
                // Parse : IP PORT 한개
                IPAddress addr = IPAddress.Any;
                // An empty mRemoteIP keeps IPAddress.Any, so the server accepts on every local
                // interface. A null one throws here and is reported through Error.
                if (mRemoteIP.Length > 0)
                {
                    addr = IPAddress.Parse(mRemoteIP);
                }
                mTcpListener = new TcpListener(addr, mRemotePort);
                mTcpListener.Start();

                while (mIsListen)
                {
                    System.Net.Sockets.Socket newUser = mTcpListener.AcceptSocket();
                    // Raised on the listener thread, so the next accept waits until the handler
                    // returns; the socket stays open until ConnectResponse decides. With no
                    // handler the connection is refused.
                    if (ConnectRequest != null) ConnectRequest(newUser);
                    else ConnectResponse(newUser, false);
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
            }
            catch (System.Exception ex)
            {
                if (!mStop)
                {
                    if (this.Error != null)
                    {
                        Error("네트워크 오류가 발생하였습니다.\r\n" + ex.Message);
                    }
                }
            }
        }

        public void CloseSocket(byte pUserIndex)
        {
            // The byte parameter limits the index to 0 to 255. The user is removed here first, so
            // if its thread then fails its Receive, atUser_DisConnected finds no match and only
            // raises DisConnectedSocket.
            try
            {
                lock (ArrayConnUser)
                {
                    ((AcceptUser)ArrayConnUser[pUserIndex]).Close();
                    ArrayConnUser.RemoveAt(pUserIndex);
                    ArrayThd.RemoveAt(pUserIndex);
                }
            }
            catch (System.Exception ex)
            {
                if (!mStop)
                {
                    if (this.Error != null)
                    {
                        Error("네트워크 오류가 발생하였습니다.\r\n" + ex.Message.ToString());
                    }
                }
            }
        }


        public void ConnectResponse(System.Net.Sockets.Socket pSoccket, bool Result)
        {
            // True turns the socket into an AcceptUser whose events are wired to this server. The
            // user and its new receive thread are appended under the lock, so the new user's index
            // is the count before the add: with two users connected it is 2. False only closes the
            // socket.
            if (Result == true)
            {
                try
                {
                    pSoccket.NoDelay = true;
                    pSoccket.ReceiveBufferSize = mRecvBufferSize;
                    pSoccket.SendBufferSize = mRecvBufferSize;
                    AcceptUser atUser = new AcceptUser(pSoccket);
                    atUser.RecvBytes += new Socket.RecvByte(atUser_RecvBytes);
                    atUser.DisConnectedSocket += new Socket.DisConnectedSocket(atUser_DisConnected);
                    lock (ArrayConnUser)
                    {
                        ArrayConnUser.Add(atUser);
                        // The thread starts inside the lock. If it disconnects at once, its
                        // atUser_DisConnected waits for the lock and then finds both entries in
                        // place.
                        Thread thd = new Thread(new ThreadStart(atUser.AcceptConnect));
                        thd.Start();
                        ArrayThd.Add(thd);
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
                }
            }
            else
            {
                try
                {
                    pSoccket.Close();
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
                }
            }
            
        }

        public bool ConectionState
        {
            get
            {
                try
                {
                    // Reports only the first user's state. With no users the index throws and
                    // false is returned.
                    return ((AcceptUser)ArrayConnUser[0]).mSocket.Connected;
                }
                catch
                {
                    return false;
                }
            }
        }
        private void atUser_DisConnected(AcceptUser pUser)
        {
            // Runs on the departing user's receive thread, taking the same lock as every other
            // change to the lists.
            try
            {
                lock (ArrayConnUser)
                {
                    for (int i = 0; i < ArrayConnUser.Count; i++)
                    {
                        try
                        {
                            // AcceptUser does not override Equals, so the match is by reference.
                            if (pUser.Equals(((AcceptUser)ArrayConnUser[i])))
                            {
                                ((AcceptUser)ArrayConnUser[i]).Close();
                                ArrayConnUser.RemoveAt(i);
                                // Removing at the same index from both lists keeps them paired.
                                // The break is needed because indices shift after RemoveAt.
                                ArrayThd.RemoveAt(i);
                                break;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            if (!mStop)
                            {
                                if (this.Error != null)
                                {
                                    Error(ex.Message);
                                }
                            }
                        }
                    }
                }
                if (this.DisConnectedSocket != null)
                {
                    DisConnectedSocket(pUser);
                }
            }
            catch (System.Exception ex)
            {
                if (!mStop)
                {
                    if (this.Error != null)
                    {
                        Error(ex.Message);
                    }
                }
            }
        }

        private void atUser_RecvBytes(byte[] recvBytes)
        {
            // With no subscriber the call throws, and that goes to Error unless the server is
            // stopping.
            try
            {
                RecvBytes(recvBytes);
            }
            catch (System.Exception ex)
            {
                if (!mStop)
                {
                    if (this.Error != null)
                    {
                        Error("네트워크 오류가 발생하였습니다.\r\n" + ex.Message);
                    }
                }
            }
        }
    }
}
