/*
 * Frames HSMS messages over the framework's Client or Server socket and tracks the link in
 * DriverState, which moves to Connected on TCP connect or accept and to Selected when a Select
 * request or response arrives. Outgoing frames all pass through Frame and Send; a primary or
 * control request takes a fresh number from the shared system-bytes counter, while a reply reuses
 * its request's. Incoming chunks gather in mRecvBuffer and are cut into whole frames by their
 * length prefix before Received dispatches on the session type. Start must run before anything can
 * be sent, and library reads go through OnLibrary onto the form's thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WELVOBEX.Framework.Socket;
using WELVOBEX.Tools.BasisSECSSimulator.Component;
using WELVOBEX.Tools.BasisSECSSimulator.Forms;

namespace WELVOBEX.Tools.BasisSECSSimulator.Processor
{
    /// <summary>
    /// HSMS link of the simulator. Start takes FrmOpenParameters.Info: active connects to the
    /// remote IP and port and sends Select.req, passive listens on the local IP and port and
    /// answers it. Link test and separate are answered; a data primary that the library in
    /// BeanFactory.MainForm holds is answered with its transaction's reply. Everything sent and
    /// received goes to the main form's SECS-I (bytes) and SECS-II (items) logs.
    /// </summary>
    public class Comunicator
    {
        #region Field

        /// <summary>
        /// State of the link: TCP down, TCP up, or selected for data messages.
        /// </summary>
        public enum eDriverState { DisConnected, Connected, Selected }

        /// <summary>
        /// Session type values written at header byte 9; Received acts on the four request kinds
        /// and Select.rsp, and any other type it receives is only logged as bytes.
        /// </summary>
        private const byte STYPE_DATA = 0;
        private const byte STYPE_SELECT_REQ = 1;
        private const byte STYPE_SELECT_RSP = 2;
        private const byte STYPE_LINKTEST_REQ = 5;
        private const byte STYPE_LINKTEST_RSP = 6;
        private const byte STYPE_SEPARATE_REQ = 9;

        /// <summary>
        /// Current state of the link.
        /// </summary>
        public eDriverState DriverState = eDriverState.DisConnected;

        /// <summary>
        /// Start creates just one of these for the chosen mode; Stop nulls both, and Send tries the
        /// client first.
        /// </summary>
        private Client mClient;
        private Server mServer;
        private System.Timers.Timer mTmrConnect;
        private string mRemoteIP;
        private int mPort;
        /// <summary>
        /// Pre-incremented by NextSystemBytes, so the first message sent gets 1.
        /// </summary>
        private uint mSystemBytes;
        /// <summary>
        /// Bytes received but not yet forming a whole frame; cleared on Start and on each accepted
        /// connection so a new link never continues an earlier partial frame.
        /// </summary>
        private readonly List<byte> mRecvBuffer = new List<byte>();

        #endregion

        #region public methods

        /// <summary>
        /// Opens the link with the parameters in FrmOpenParameters.Info.
        /// </summary>
        public void Start()
        {
            // Only the first entry of each list in Info is used.
            mPort = FrmOpenParameters.Info.PortList[0].Port;
            mRecvBuffer.Clear();
            if (FrmOpenParameters.Info.ConnectionType == FrmOpenParameters.Config.eConnectionType.HSMS_Active)
            {
                mRemoteIP = FrmOpenParameters.Info.RemoteIPList[0].IP;
                mClient = new Client(8192);
                mClient.ConnectedSocket += new ConnectedSocket(Client_ConnectedSocket);
                mClient.DisConnectedSocket += new DisConnectedSocket(Socket_DisConnected);
                mClient.RecvBytes += new RecvByte(Socket_RecvBytes);
                mClient.Error += new Error(Socket_Error);
                // Like T5, a failed connect is tried again until the link is up.
                mTmrConnect = new System.Timers.Timer(5000);
                // Elapsed fires every 5 seconds on a thread-pool thread and reconnects only while
                // the link is down; the timer keeps running once connected and is stopped only by
                // Stop.
                mTmrConnect.Elapsed += delegate { if (DriverState == eDriverState.DisConnected) mClient.Connect(mRemoteIP, mPort); };
                mTmrConnect.Start();
                // First attempt is immediate; the timer's first retry comes 5 seconds later.
                mClient.Connect(mRemoteIP, mPort);
            }
            else
            {
                mServer = new Server(8192);
                mServer.ConnectRequest += new ConnectRequest(Server_ConnectRequest);
                mServer.DisConnectedSocket += new DisConnectedSocket(Socket_DisConnected);
                mServer.RecvBytes += new RecvByte(Socket_RecvBytes);
                mServer.Error += new Error(Socket_Error);
                mServer.Start(FrmOpenParameters.Info.LocalIPList[0].IP, mPort);
            }
        }

        /// <summary>
        /// Sends Separate.req if the link is up, then closes it.
        /// </summary>
        public void Stop()
        {
            // The timer goes first so it cannot start a new connect while the link closes.
            if (mTmrConnect != null)
            {
                mTmrConnect.Stop();
                mTmrConnect = null;
            }
            // The old state is kept so Separate.req is sent only over a live link; setting
            // DisConnected before closing means Socket_DisConnected, raised by the close, does not
            // log a second time.
            bool linked = DriverState != eDriverState.DisConnected;
            DriverState = eDriverState.DisConnected;
            if (linked)
                SendControl(STYPE_SEPARATE_REQ, NextSystemBytes());
            if (mClient != null)
                mClient.Disconnect();
            if (mServer != null)
                mServer.Stop();
            mClient = null;
            mServer = null;
            Log2("Connection closed.");
        }

        /// <summary>
        /// Sends the header's data items as a primary. The reply bit is set when its transaction
        /// also holds the reply (the next function).
        /// </summary>
        public void SendRequest(TreeNode pHeader)
        {
            MessageNode tHeader = (MessageNode)pHeader;
            // The wait bit is asked for when the same transaction holds the next function: for
            // S1F1 a sibling header S1F2 must exist. Function must parse as an integer, and the
            // match compares text, so a sibling stored as 02 would not count.
            bool wait = FindHeader(pHeader.Parent, tHeader.Stream, Convert.ToInt32(tHeader.Function) + 1) != null;
            SendData(tHeader, wait, NextSystemBytes());
        }

        #endregion

        #region Send

        private uint NextSystemBytes()
        {
            return ++mSystemBytes;
        }

        private void SendData(MessageNode pHeader, bool pWait, uint pSystemBytes)
        {
            byte[] body;
            try
            {
                body = SecsItemCodec.Encode(pHeader);
            }
            catch (Exception ex)
            {
                // Only format and overflow errors from encoding are logged and the message
                // dropped; any other exception reaches the caller.
                if (!(ex is FormatException || ex is OverflowException)) throw;
                Log2("Failed to encode " + pHeader.ItemName + ": " + ex.Message);
                return;
            }
            // Stream and Function must be numbers from 0 to 255; Convert.ToByte throws otherwise,
            // outside the try above.
            byte stream = Convert.ToByte(pHeader.Stream);
            // Header byte 2 carries the stream with its top bit as the wait bit: stream 1 with a
            // reply expected becomes 0x81; data messages use session id 0.
            byte[] frame = Frame(0, (byte)(pWait ? stream | 0x80 : stream), Convert.ToByte(pHeader.Function), STYPE_DATA, pSystemBytes, body);
            if (Send(frame))
                Log2("[SEND] " + MessageTitle(frame) + " " + pHeader.ItemName + Body(frame));
        }

        private void SendControl(byte pSType, uint pSystemBytes)
        {
            // Control messages use session id 0xFFFF, zero header bytes 2 and 3 and no body,
            // giving a 14-byte frame whose length field is 10.
            Send(Frame(0xFFFF, 0, 0, pSType, pSystemBytes, new byte[0]));
        }

        private static byte[] Frame(ushort pSessionId, byte pByte2, byte pByte3, byte pSType, uint pSystemBytes, byte[] pBody)
        {
            // Layout: 4-byte big-endian length counting the 10 header bytes plus body, 2-byte
            // session id, bytes 2 and 3, byte 8 left 0 by the new array, session type at 9, 4-byte
            // system bytes, then the body. A 6-byte body gives length 16 (00 00 00 10) in a
            // 20-byte frame.
            byte[] frame = new byte[14 + pBody.Length];
            int length = 10 + pBody.Length;
            frame[0] = (byte)(length >> 24); frame[1] = (byte)(length >> 16); frame[2] = (byte)(length >> 8); frame[3] = (byte)length;
            frame[4] = (byte)(pSessionId >> 8); frame[5] = (byte)pSessionId;
            frame[6] = pByte2; frame[7] = pByte3; frame[9] = pSType;
            frame[10] = (byte)(pSystemBytes >> 24); frame[11] = (byte)(pSystemBytes >> 16); frame[12] = (byte)(pSystemBytes >> 8); frame[13] = (byte)pSystemBytes;
            pBody.CopyTo(frame, 14);
            return frame;
        }

        private bool Send(byte[] pFrame)
        {
            // A negative result counts as failure; -1 stands for no socket at all, as before Start
            // or after Stop, so such sends are only logged as failed.
            int sent = mClient != null ? mClient.SendMsg(pFrame) : (mServer != null ? mServer.SendMsg(0, pFrame) : -1);
            if (sent < 0)
            {
                Log2("Failed to send " + MessageTitle(pFrame));
                return false;
            }
            // The SECS-I log gets the raw frame as hyphen-separated hex pairs.
            Log1("[SEND] " + BitConverter.ToString(pFrame));
            return true;
        }

        /// <summary>
        /// The frame's items as SECS-II text on the lines after the title, if it has any.
        /// </summary>
        private static string Body(byte[] pFrame)
        {
            // Decoding starts at offset 14, past the length prefix and header.
            string text = SecsItemCodec.Decode(pFrame, 14);
            return text.Length > 0 ? "\r\n" + text : string.Empty;
        }

        private static uint SystemBytes(byte[] pFrame)
        {
            // Reads the big-endian value back from bytes 10 to 13, mirroring Frame.
            return (uint)(pFrame[10] << 24 | pFrame[11] << 16 | pFrame[12] << 8 | pFrame[13]);
        }

        private static string MessageTitle(byte[] pFrame)
        {
            // The wait bit is masked off the stream and shown as W: byte 2 0x81, byte 3 1 and
            // system bytes 7 give S1F1 W SystemBytes=7; control frames show S0F0.
            return "S" + (pFrame[6] & 0x7F) + "F" + pFrame[7] + ((pFrame[6] & 0x80) != 0 ? " W" : string.Empty) + " SystemBytes=" + SystemBytes(pFrame);
        }

        #endregion

        #region Socket events

        private void Client_ConnectedSocket()
        {
            DriverState = eDriverState.Connected;
            Log2("Connected to " + mRemoteIP + ":" + mPort + ".");
            // The active side asks for selection at once; Received sets Selected when Select.rsp
            // comes back.
            SendControl(STYPE_SELECT_REQ, NextSystemBytes());
        }

        private void Server_ConnectRequest(System.Net.Sockets.Socket pSocket)
        {
            // A second connection while one is up is refused through ConnectResponse(false), and
            // the buffer is cleared only for an accepted one.
            bool accept = DriverState == eDriverState.DisConnected;
            if (accept)
            {
                mRecvBuffer.Clear();
                DriverState = eDriverState.Connected;
                Log2("Accepted " + pSocket.RemoteEndPoint + ".");
            }
            mServer.ConnectResponse(pSocket, accept);
        }

        private void Socket_DisConnected(AcceptUser pUser)
        {
            // Logs only a drop the code did not start itself, since Stop and Separate.req set
            // DisConnected first.
            if (DriverState != eDriverState.DisConnected)
                Log2("Disconnected.");
            DriverState = eDriverState.DisConnected;
        }

        private void Socket_Error(string pError)
        {
            Log2("Error: " + pError);
        }

        private void Socket_RecvBytes(byte[] pBytes)
        {
            // The lock keeps appending and frame cutting from interleaving if receive callbacks
            // overlap.
            lock (mRecvBuffer)
            {
                mRecvBuffer.AddRange(pBytes);
                while (mRecvBuffer.Count >= 4)
                {
                    // The prefix counts header and body, so a whole frame is length + 4 bytes: 00
                    // 00 00 0A needs 14. Below 10 no header fits, and a prefix with its top bit
                    // set turns negative here, so either case discards the buffer.
                    int length = mRecvBuffer[0] << 24 | mRecvBuffer[1] << 16 | mRecvBuffer[2] << 8 | mRecvBuffer[3];
                    if (length < 10)
                    {
                        Log2("Invalid message length " + length + "; received bytes dropped.");
                        mRecvBuffer.Clear();
                        return;
                    }
                    // A partial frame waits in the buffer for the next chunk.
                    if (mRecvBuffer.Count < length + 4)
                        return;
                    byte[] frame = mRecvBuffer.GetRange(0, length + 4).ToArray();
                    mRecvBuffer.RemoveRange(0, frame.Length);
                    Received(frame);
                }
            }
        }

        #endregion

        #region Receive

        private void Received(byte[] pFrame)
        {
            Log1("[RECV] " + BitConverter.ToString(pFrame));
            uint systemBytes = SystemBytes(pFrame);
            // Byte 9 holds the session type; Select.req and Linktest.req are answered with the
            // request's own system bytes.
            switch (pFrame[9])
            {
                case STYPE_SELECT_REQ:
                    SendControl(STYPE_SELECT_RSP, systemBytes);
                    DriverState = eDriverState.Selected;
                    Log2("Selected.");
                    break;
                case STYPE_SELECT_RSP:
                    DriverState = eDriverState.Selected;
                    Log2("Selected.");
                    break;
                case STYPE_LINKTEST_REQ:
                    SendControl(STYPE_LINKTEST_RSP, systemBytes);
                    break;
                case STYPE_SEPARATE_REQ:
                    // The sender closes the connection after Separate.req.
                    Log2("Separate request received.");
                    DriverState = eDriverState.DisConnected;
                    break;
                case STYPE_DATA:
                    ReceivedData(pFrame, systemBytes);
                    break;
            }
        }

        private void ReceivedData(byte[] pFrame, uint pSystemBytes)
        {
            string text;
            try
            {
                text = Body(pFrame);
            }
            catch (FormatException ex)
            {
                Log2("[RECV] " + MessageTitle(pFrame) + " cannot be decoded: " + ex.Message);
                return;
            }
            Log2("[RECV] " + MessageTitle(pFrame) + text);

            int function = pFrame[7];
            // Only a primary that asks for a reply is answered: the wait bit must be set and the
            // function odd, so S1F1 W is looked up while S1F1 or S1F2 is only logged.
            if ((pFrame[6] & 0x80) == 0 || function % 2 == 0)
                return;
            string stream = (pFrame[6] & 0x7F).ToString();
            MessageNode reply = null;
            // Invoke waits for the delegate, so reply is set before the check below reads it.
            OnLibrary(delegate
            {
                // Nodes[0] is taken as the library root; the first transaction holding both the
                // primary and its next function wins, and one holding the primary alone is passed
                // over.
                foreach (TreeNode tTransaction in BeanFactory.MainForm.trvMessages.Nodes[0].Nodes)
                {
                    if (FindHeader(tTransaction, stream, function) != null)
                    {
                        reply = FindHeader(tTransaction, stream, function + 1);
                        if (reply != null)
                            break;
                    }
                }
            });
            if (reply == null)
                Log2("No reply for S" + stream + "F" + function + " in the library.");
            else
                SendData(reply, false, pSystemBytes);
        }

        private static MessageNode FindHeader(TreeNode pTransaction, string pStream, int pFunction)
        {
            foreach (MessageNode tNode in pTransaction.Nodes)
            {
                // Only direct children are searched, and the stream and function are compared as
                // text, so 1 matches but 01 does not; the first match is returned.
                if (tNode.Type == MessageNode.eType.eHeader && tNode.Stream == pStream && tNode.Function == pFunction.ToString())
                    return tNode;
            }
            return null;
        }

        #endregion

        #region Main form

        /// <summary>
        /// Runs a read of the library tree on the form's thread.
        /// </summary>
        private static void OnLibrary(MethodInvoker pRead)
        {
            // Invoke blocks the socket thread until the read has run on the form's thread.
            if (BeanFactory.MainForm.InvokeRequired)
                BeanFactory.MainForm.Invoke(pRead);
            else
                pRead();
        }

        /// <summary>
        /// SECS-I log holds raw frame bytes; Log2 feeds the SECS-II log with titles, decoded items
        /// and link events.
        /// </summary>
        private static void Log1(string pLog)
        {
            BeanFactory.MainForm.DisplaySECS1Log(pLog);
        }

        private static void Log2(string pLog)
        {
            BeanFactory.MainForm.DisplaySECS2Log(pLog);
        }

        #endregion
    }
}
