using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

/// =========================================================
/// 프로젝트 이름 : WELVOBEX.Framework.Socket
/// DESCRIPTION
/// 소켓 통신을 위한 기능들을 제공
/// =========================================================
namespace WELVOBEX.Framework.Socket
{
    public class Server
    {
        // 서버에서 클라이언트가 연결을 요청해 올 때 발생되는 이벤트 핸들러
        public event ConnectRequest ConnectRequest;
        // 클라이언트로부터 연결이 끊겼을 때 발생되는 이벤트 핸들러
        public event DisConnectedSocket DisConnectedSocket;
        // 에러 발생시 발생되는 이벤트 핸들러
        public event Error Error;
        // 데이터가 수신되었을 때 발생되는 이벤트 핸들러
        public event RecvByte RecvBytes;

        //  * private 자료형과 변수명. 지역/전역변수는 맨앞 소문자를 붙인다.

        // 클라이언트를 Accept하는 쓰레드
        private Thread threadListen = null;

        // 서버가 사용하는  IP 또는 Host
        private string remoteIP = ""; // 빈문자열(empty string or blank string)을 초기화 할 경우
        // 서버의 포트
        private int remotePort = 0;

        // 연결된 Client들을 보관하는 ArrayList
        public ArrayList ArrayConnUser = null;
        // 연결된 Client들과 통신하는 Thread를 보관하는 ArrayList
        public ArrayList ArrayThd = null;

        // 서버의 수신 리스너
        private System.Net.Sockets.TcpListener listener = null;

        // 리슨 반복을 제어할 flag
        private bool flagListening = false;
        // Stop() 함수가 호출될 경우 통신을 끊도록 하기 위해 사용하는 flag
        // Stop() 함수가 호출될 경우 에러가 발생할 수도 있으므로..
        private bool flagNeedErrorHandler = false;

        public bool ConectionState
        {
            get
            {
                try
                {
                    // Only the first accepted client is checked, so the state reflects a
                    // single-connection setup. An empty list throws, which is returned as false.
                    if (((AcceptUser)ArrayConnUser[0]).mSocket != null)
                    {
                        return(((AcceptUser)ArrayConnUser[0]).mSocket.Connected);
                    }
                    else
                        return false;
                    
                }
                catch (Exception e)
                {
                    return false;
                }
            }

        }
        private int vRecvBufferSize = 1024;

        public Server(int pRecvBufferSize)
        {
            vRecvBufferSize = pRecvBufferSize;
            ArrayConnUser = new ArrayList();
            ArrayThd = new ArrayList();

            // Associates a delegate with the ApplicationExit event.
            System.Windows.Forms.Application.ApplicationExit += new System.EventHandler(OnApplicationExit);
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread, where Stop aborts threads and closes
        /// sockets. The ApplicationExit hook keeps this instance reachable until Stop, so this may
        /// not run before then.
        /// </summary>
        ~Server()
        {
            Stop();
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            Stop();
        }


        public void Start(string A_strIP, int A_intPort)
        {
            flagNeedErrorHandler = false;
            // Stop drops the exit handler, so a restarted server takes it again, once.
            System.Windows.Forms.Application.ApplicationExit -= new System.EventHandler(OnApplicationExit);
            System.Windows.Forms.Application.ApplicationExit += new System.EventHandler(OnApplicationExit);

            try
            {
                // flagListening is set before the accept thread starts, so its while loop sees
                // true on its first check.
                flagListening = true;
                this.remoteIP = A_strIP;
                this.remotePort = A_intPort;

                this.threadListen = new Thread(new ThreadStart(StartThread));
                this.threadListen.Start();
            }
            catch (Exception exception)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error("SECS Start" + exception.Message.ToString());
            }

        }

        public bool Stop()
        {
            try
            {
                // 리스너로 들어오는 요청을 받아들인 Thread를 다 죽이고 리스너로 들어오는 요청을 막아버림!
                flagNeedErrorHandler = true;
                System.Windows.Forms.Application.ApplicationExit -= new System.EventHandler(OnApplicationExit);

                flagListening = false;


                if (ArrayConnUser != null)
                {

                    // ArrayThd is indexed in step with ArrayConnUser: CloseSocket and a disconnect
                    // remove an entry from both under a lock on ArrayConnUser.
                    lock (ArrayConnUser)
                    {
                        for (int i = 0; i < ArrayConnUser.Count; i++)
                        {
                            ((AcceptUser)ArrayConnUser[i]).Close();
                            ((Thread)ArrayThd[i]).Abort();
                        }

                        ArrayConnUser.Clear();
                        ArrayThd.Clear();
                    }
                }

                if (listener != null)
                {
                    // Stopping the listener makes a pending AcceptSocket throw, which ends the
                    // accept loop even if the abort below does not.
                    listener.Stop();
                    listener = null;
                }


                if (threadListen != null)
                {
                    threadListen.Abort();
                    threadListen = null;
                }

                return true;
            }
            catch (ThreadAbortException ThreadAbortExceptionObj)
            {
                return true;
            }
            catch (Exception exception)
            {
                return false;
            }
        }

        /*
             *  Send   ------> Client         정상적으로 보냈다면 보낸 Byte개수가
             *  Rerutn          -1            
             * pIndex : 보낼 Index, pMsg : 보낼 데이터
             *  만약 보낸 데이터에 문제가 발생했다면
             *  Error 메시지 리턴
             *
             *  1. 인자로 보낼 String를 클라이언트로 보냄
             */
        public int SendMsg(int pIndex, byte[] pMsg)
        {
            try
            {
                // pIndex is the position in ArrayConnUser, which shifts when earlier clients
                // disconnect. An index outside the list throws and returns -1 through the general
                // catch.
                if (((AcceptUser)(ArrayConnUser[pIndex])).mSocket != null)
                {
                    if (((AcceptUser)(ArrayConnUser[pIndex])).mSocket.Connected)
                    {
                        return ((AcceptUser)(ArrayConnUser[pIndex])).mSocket.Send(pMsg, 0, pMsg.Length, SocketFlags.None);
                    }
                    else return -1;
                }
                else return -1;
            }
            catch (SocketException socketException)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error("SECS Send" + socketException.Message.ToString());

                return -1;
            }
            catch (Exception exception)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error("SECS Send" + exception.Message.ToString());

                return -1;
            }
        }

        private void StartThread()
        {
            // Class 생성시 Write된 Address가 Empty일 경우 현재 자신의 컴퓨터를 Default로 설정함
            try
            {
                IPAddress ipAddress = IPAddress.Any; // IPAddress.Any 는 Static Field 이다.

                // An empty IP string binds to IPAddress.Any, meaning all local interfaces.
                if (this.remoteIP.Length > 0)
                {
                    ipAddress = System.Net.IPAddress.Parse(this.remoteIP);
                }

                // Server Bind
                this.listener = new System.Net.Sockets.TcpListener(ipAddress, this.remotePort);

                // Server Start
                this.listener.Start();

                // Loop 시작, 여기서부터는 소켓 Listen -> Accept 반복문
                while (flagListening)
                {
                    // 요청이 들어오면
                    System.Net.Sockets.Socket tmpSocket = listener.AcceptSocket();

                    // The subscriber must call ConnectResponse to accept or reject the socket;
                    // otherwise the socket is neither tracked nor closed. With no subscriber the
                    // connection is refused.
                    if (ConnectRequest != null) ConnectRequest(tmpSocket);
                    else ConnectResponse(tmpSocket, false);
                }
            }
            // 끊겨도 에러를 무시
            catch (ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error("Exception" + exception.Message);

            }
        }

        public void CloseSocket(byte pUserIndex)
        {
            try
            {
                lock (ArrayConnUser)
                {
                    ((AcceptUser)ArrayConnUser[(int)pUserIndex]).Close();
                    // The byte parameter limits the index to 0–255.
                    ArrayConnUser.RemoveAt((int)pUserIndex);
                    ArrayThd.RemoveAt((int)pUserIndex);
                }
            }
            catch (Exception exception)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error("Exception" + exception.Message.ToString());
            }
        }

        public void ConnectResponse(System.Net.Sockets.Socket pSoccket, bool Result)
        {
            if (Result)
            {
                try
                {
                    pSoccket.NoDelay = true;
                    pSoccket.ReceiveBufferSize = vRecvBufferSize;
                    // These are the same buffer settings the Client applies, so both ends read in
                    // chunks of the same size.
                    pSoccket.SendBufferSize = vRecvBufferSize;

                    AcceptUser USER = new AcceptUser(pSoccket);

                   // Handlers are attached before the thread starts, so the first data received is
                   // never missed.
                   USER.RecvBytes += new RecvByte(P_RecvBytes);
                   USER.DisConnectedSocket += new DisConnectedSocket(P_DisConnectedSocket);
                    lock (ArrayConnUser)
                    {
                        ArrayConnUser.Add(USER);

                        Thread threadRegister = new Thread(new ThreadStart(USER.AcceptConnect));
                        threadRegister.Start();

                        ArrayThd.Add(threadRegister);
                    }
                }
                catch (SocketException socketException)
                {
                    if (!flagNeedErrorHandler && Error != null)
                        Error("SocketException:" + socketException.Message.ToString());
                }
            }
            else
            {
                try
                {
                    pSoccket.Close();
                }
                catch (SocketException socketException)
                {
                    if (!flagNeedErrorHandler && Error != null)
                        Error("SocketException:" + socketException.Message.ToString());
                }
            }
        }

        // 접속 해제되었다면 리스트에서 지운다
        private void P_DisConnectedSocket(AcceptUser pSocket)
        {
            try
            {
                lock (ArrayConnUser)
                {
                    for (int i = 0; i < ArrayConnUser.Count; i++)
                    {
                        try
                        {
                            if (pSocket.Equals((AcceptUser)ArrayConnUser[i]))
                            {
                                ((AcceptUser)ArrayConnUser[i]).Close();
                                // The loop breaks right after RemoveAt, so the index shift from
                                // removing an item is never seen.
                                ArrayConnUser.RemoveAt(i);
                                ArrayThd.RemoveAt(i);
                                break;
                            }
                        }
                        catch (Exception exception)
                        {
                            if (!flagNeedErrorHandler && Error != null)
                                Error(exception.Message);
                        }

                    }
                }
                // 지운후에 DisConnected 이벤트 발생시킨다
                if (DisConnectedSocket != null)
                    DisConnectedSocket(pSocket);
            }
            catch (Exception exception)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error(exception.Message);
            }
        }

        private void P_RecvBytes(byte[] RESULT)
        {
            try
            {
                // RecvBytes is called without a null check. If no handler is attached, the
                // resulting exception is caught and reported through Error.
                RecvBytes(RESULT);
            }
            catch (Exception exception)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error("SECS P_RecvBytes" + exception.Message);
            }
        }
    }
}
