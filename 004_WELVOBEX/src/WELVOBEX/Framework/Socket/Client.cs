using System;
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
    public class Client
    {
        // 서버와 연결될 시 발생되는 이벤트 핸들러
        public event ConnectedSocket ConnectedSocket;

        // 서버로부터 연결이 끊겼을 때 발생되는 이벤트 핸들러
        public event DisConnectedSocket DisConnectedSocket;

        // 에러 발생시 발생되는 이벤트 핸들러
        public event Error Error;

        // 데이터가 수신되었을 때 발생되는 이벤트 핸들러
        public event RecvByte RecvBytes;

        // 소켓 선언
        private System.Net.Sockets.Socket mSocket = null;

        // 수신 대기 Thread
        private Thread threadListen = null;
        // 송신 에러 발생 시 에러 핸들러를 호출하지 않도록 함 (Disconnect()에서 Close() 시패킷 에러가 발생되어도 에러 핸들러 안불리도록 하기 위한 flag.
        // 클라이언트 프로그램을 켜놓고 서버를 내렸을 때 무한대로 에러 핸들러가 불리므로 에러 핸들러 안불리도록 함.
        private bool flagNeedErrorHandler = false;

        private int vRecvBufferSize = 1024;

        public Client(int pRecvBufferSize)
        {
            // 클라이언트를 생성하는 도중 ipAddress, nPort, strMsg는 입력받지 않습니다.
            // 이들 데이터는 서버와 연결할 때(Connect 메소드 참조) 입력받습니다.

            vRecvBufferSize = pRecvBufferSize;
            // Associates a delegate with the ApplicationExit event.
            System.Windows.Forms.Application.ApplicationExit += new System.EventHandler(OnApplicationExit);
        }

        // 클라이언트 프로그램이 닫힐 때 Disconnect 해줌
        private void OnApplicationExit(object sender, EventArgs e)
        {
            Disconnect();
        }


        //   3. 서버에서 클라이언트로 도착한 데이터를 이벤트로 알려줌
        private void ConnectThread()
        {
            //수신 반복
            do
            {
                try
                {
                    byte[] byteData = null;
                    // Receive can return fewer bytes than the buffer holds, so one call may carry
                    // part of a SECS message or several of them; framing is left to the RecvBytes
                    // handler.
                    byteData = new byte[mSocket.ReceiveBufferSize];
                    int recvSize = mSocket.Receive(byteData, 0, byteData.Length, SocketFlags.None);

                    // The array is trimmed to the count actually read, so with a 1024-byte buffer
                    // and 300 bytes received, handlers get exactly 300 bytes. A count of 0 yields
                    // an empty array that is never raised.
                    System.Array.Resize<byte>(ref byteData, recvSize);

                    // A zero-byte read means the peer closed the connection in an orderly way, so
                    // the loop ends instead of spinning on empty reads.
                    if (recvSize > 0)
                    {
                        // 프로그램으로 전송
                        if (RecvBytes != null)
                            RecvBytes(byteData);
                    }
                    else
                    {
                        if (mSocket != null && mSocket.Connected)
                        {
                            mSocket.Shutdown(SocketShutdown.Both);
                            mSocket.Close();

                        }
                        break;
                    }
                }
                // A socket that Disconnect closed or cleared on another thread ends the loop the
                // same way a socket error does.
                catch (Exception)
                {
                    if (mSocket != null && mSocket.Connected)
                    {
                        mSocket.Shutdown(SocketShutdown.Both);
                        mSocket.Close();
                    }
                    break;
                }
            }
            //현재까지 해당 클라이언트 통신이 연결되어있으면 다시 수신을 시도함
            while (this.mSocket != null && this.mSocket.Connected == true);

            // The loop also ends when another thread closes the socket, so DisConnectedSocket
            // fires for a local Disconnect as well as a remote close. The argument is always null
            // here.
            if (DisConnectedSocket != null)
                DisConnectedSocket(null);
        }

        // 서버와 연결함 (클라이언트에서 사용)
        // ip와 port는 Client Class가 생성될 때 Write 되지 않고 여기서 인자로서 Write 됨
        public void Connect(string pRemoteIP, int pRemotePort)
        {
            // The flag is reset to false on every connect, and nothing in this class sets it to
            // true, so send errors always reach Error.
            flagNeedErrorHandler = false;
            // An open socket is closed, and its receive thread has ended, before the new one is
            // made; Disconnect also dropped the exit handler, which the new connection takes again.
            Disconnect();
            if (threadListen != null)
                threadListen.Join();
            System.Windows.Forms.Application.ApplicationExit += new System.EventHandler(OnApplicationExit);
            // 클라이언트 소켓을 커넥션
            try
            {
                //갱신을 위해 소켓을 한번 날려줌
                mSocket = null;

                // Write Property
                IPAddress ipAddress = System.Net.IPAddress.Parse(pRemoteIP);
                IPEndPoint remoteEP = new IPEndPoint(ipAddress, pRemotePort);

                // 소켓 생성
                mSocket = new System.Net.Sockets.Socket(remoteEP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // NoDelay turns off Nagle batching so short SECS control messages go out at once
                // rather than waiting to be merged.
                mSocket.NoDelay = true;
                // The receive loop sizes each read from ReceiveBufferSize, so this value is also
                // the largest chunk one RecvBytes call can deliver.
                mSocket.ReceiveBufferSize = vRecvBufferSize;
                mSocket.SendBufferSize = vRecvBufferSize;
                // 연결 요청
                mSocket.Connect(remoteEP);

                // 소켓이 연결되어 있는지 검사
                if (mSocket.Connected)
                {
                    // 해당 이벤트 핸들러가 추가 되어 있으면
                    if (ConnectedSocket != null)
                        // 이벤트 핸들러 호출
                        ConnectedSocket();

                    // 받기 위한 쓰레드 생성 및 시작
                    threadListen = null;
                    // ConnectedSocket is raised before the receive thread starts, so data that
                    // arrives during the handler waits in the socket buffer and is not lost.
                    threadListen = new Thread(new ThreadStart(ConnectThread));
                    threadListen.Start();
                }
            }
            catch (SocketException socketException)
            {
                System.Console.WriteLine(socketException.Message);
                // 통신할 상대가 없다던지 해서 통신이 붙지 않는 경우
                if (mSocket != null && mSocket.Connected)
                {
                    mSocket.Shutdown(SocketShutdown.Both);
                    mSocket.Close();
                }
                // Clearing mSocket after a failed connect makes SendMsg return -1 instead of
                // throwing on a half-built socket.
                mSocket = null;
            }
            catch (ObjectDisposedException objectDisposedException)
            {
                System.Console.WriteLine(objectDisposedException.Message);
            }
            catch (Exception exception)
            {
                if (!flagNeedErrorHandler && Error != null)
                    Error("SECS Connect" + exception.Message);
            }
        }

        //  Client Stop
        public void Disconnect()
        {
            System.Windows.Forms.Application.ApplicationExit -= new System.EventHandler(OnApplicationExit);
            try
            {
                // If Connect was never called or failed, mSocket is null; the resulting
                // NullReferenceException falls to the general catch and is ignored. This also
                // covers the exit hook.
                if (mSocket.Connected)
                {
                    mSocket.Shutdown(SocketShutdown.Both);
                    mSocket.Close();
                }
                mSocket = null;
            }
            catch (SocketException)
            {
                if (mSocket.Connected)
                {
                    mSocket.Shutdown(SocketShutdown.Both);
                    mSocket.Close();
                }
                mSocket = null;
            }
            catch (Exception)
            {
            }
        }

        /*
             *  Send   ------> Server         정상적으로 보냈다면 보낸 Byte개수가
             *  Rerutn          -1            
             * pMsg : 보낼 데이터, 
             *  만약 보낸 데이터에 문제가 발생했다면
             *  Error 메시지 리턴
             *
             *  1. 인자로 보낼 String를 서버로 보냄
             */
        public int SendMsg(byte[] pMsg)
        {
            try
            {
                if (mSocket != null)
                {
                    if (mSocket.Connected)
                    {
                        SocketError sError = SocketError.Success;

                        // The overload with an out SocketError reports failures through sError
                        // instead of throwing. The return value is the full length even if the OS
                        // accepted fewer bytes.
                        mSocket.Send(pMsg,0,pMsg.Length,SocketFlags.None, out sError);
                        if (sError != SocketError.Success)
                        {
                            if (!flagNeedErrorHandler && Error != null)
                                Error("SECS Send" + sError.ToString());
                            return -1;
                        }
                        return pMsg.Length;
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
    }
}
