/*
 * Callback signatures for socket connection, disconnection, incoming connection requests, received
 * bytes and error messages.
 */
using System.Net.Sockets;

namespace WELVOBEX.Framework.Socket
{
	public delegate void ConnectedSocket();
	public delegate void DisConnectedSocket(AcceptUser pUser);
	public delegate void ConnectRequest(System.Net.Sockets.Socket Soc);
	public delegate void RecvByte(byte[] recvBytes);
	public delegate void Error(string strErrMsg);
}
