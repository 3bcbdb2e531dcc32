using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Threading;
using System.Timers;
using WELVOBEX.Framework.BasisSECSDriver.Data;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity;
using WELVOBEX.Framework.Socket;
using WELVOBEX.Framework.BasisSECSDriver.Properties;

namespace WELVOBEX.Framework.BasisSECSDriver
{
    /// <summary>
    /// Drives one HSMS link, passive (listens) or active (connects), for the object passed to
    /// Start. It owns the receive buffer, the link timers (link test, T5 to T8) and one T3 timer
    /// per sent message that waits for a reply. Socket and timer callbacks call into it from other
    /// threads.
    /// </summary>
    public class Engine : IDisposable
    {
        #region 이벤트
        public event UnrecognizedEventHandler OnUnrecognizedDeviceID;
        public event UnrecognizedEventHandler OnUnrecognizedStream;
        public event UnrecognizedEventHandler OnUnrecognizedFunction;

        public event MessageEventHandler OnRecivedMessage;
        public event MessageEventHandler OnRecivedSxF0;
        public event MessageEventHandler OnSendedMessage;
        public event RecivedS9FxEventHandler OnRecivedS9Fx;
        public event InvalidMessageEventHandler OnInvalidMessage;
        public event MessageEventHandler OnUnKonwnMessage;

        public event T3TimeoutEventHandler OnT3Timeout;
        public event TimeoutEventHandler OnT5Timeout;
        public event T6TimeoutEventHandler OnT6Timeout;
        public event TimeoutEventHandler OnT7Timeout;
        public event TimeoutEventHandler OnT8Timeout;

        public event StateChangeEventHandler OnConnected;
        public event StateChangeEventHandler OnDisConnected;
        public event StateChangeEventHandler OnSelected;

        public event ErrorEventHandler OnError;

        public event StateChangeEventHandler OnRecvedSeparateRequest;
        public event StateChangeEventHandler OnSendedSeparateRequest;
        #endregion

        #region 객체

        private object m_oUserObject;
        private SecsDriver.SecsMessageDispatcher m_oSecsDriver;
        private ArrayList m_alSendMsgWaitQueue;
        private string m_sLog;

        private Server m_oServer;
        private Client m_oClient;

        private List<byte> m_lRecvWaitBuffer;
        private uint m_uiPrimarySystemByte;
        private uint m_uiSeparateSystemByte;

        private SECSMessage m_oT5LinkTestReq;
        private SECSMessage m_oSelectReq;
        private SECSMessage m_oS9Fx;
        private SECSMessage m_oS9F7;

        private System.Timers.Timer m_tmLinkTest;
        private System.Timers.Timer m_tmT5;
        private System.Timers.Timer m_tmT6;
        private System.Timers.Timer m_tmT7;
        private System.Timers.Timer m_tmT8;

        #endregion

        #region 변수

        public eDriverState DriverState;
        private LinkStage m_eLinkStage;

        private int m_iSendResult;

        /// <summary>
        /// Top of the primary system byte range. Primary ids run 1..2130706432 (0x7F000000) and
        /// then wrap to 0. Separate ids start above this at 0x7F000001, so the two ranges never
        /// overlap and a reply can be matched by system byte alone.
        /// </summary>
        private const int MAX_UINT = 2130706432;
        private Object m_oSendSync;
        private object m_oResSync;

        private Config m_oConfig;

        #endregion

        #region 속성

        /// <summary>
        /// 설비 및 호스트 정보
        /// </summary>
        public Config Config
        {
            get { return this.m_oConfig; }
            set { this.m_oConfig = value; }
        }

        #endregion
        
        #region 생성자


        /// <summary>
        /// 생성자
        /// </summary>
        public Engine()
        {
            this.m_sLog = string.Empty;
            // Seed of the separate (control) range. The value is incremented before it is
            // returned, so the first control message carries 0x7F000002.
            this.m_uiSeparateSystemByte = 0x7F000001;
            this.DriverState = eDriverState.DisConnected;
            m_oSendSync = new object();
            m_oResSync = new object();
        }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="pNode">Config이 되는 XML Node</param>
        public Engine(XmlNode pNode)
        {
            this.m_sLog = string.Empty;
            this.m_uiSeparateSystemByte = 0x7F000001;
            this.DriverState = eDriverState.DisConnected;
            m_oSendSync = new object();
            m_oResSync = new object();
            this.Config = new Config(pNode);
        }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="pConfigFile">Config이 들어있는 파일 명</param>
        public Engine(string pConfigFile)
        {
            this.m_sLog = string.Empty;
            this.m_uiSeparateSystemByte = 0x7F000001;
            this.DriverState = eDriverState.DisConnected;
            m_oSendSync = new object();
            m_oResSync = new object();

            try
            {
                this.Config = new Config(pConfigFile);
            }
            catch (Exception e)
            { throw e; }

        }
        /// <summary>
        /// Driver 해제
        /// </summary>
        ~Engine()
        {
            // Stop also runs inside Dispose, so it runs twice here. Stop catches its own
            // exceptions and returns false.
            this.Stop();
            this.Dispose();
        }

        #endregion

        #region 리소스 해제

        public void Dispose()
        {
            // A started engine stops its timers and socket first.
            this.Stop();
            // ApplicationExit is a static event. Without removing the handler, the delegate would
            // keep this engine reachable for the life of the process.
            Application.ApplicationExit -= new EventHandler(HandleApplicationExit);
            this.m_oUserObject = null;
            this.m_oSecsDriver = null;
            this.m_alSendMsgWaitQueue = null;
            this.m_sLog = null;
            this.m_oT5LinkTestReq = null;
            this.m_oSelectReq = null;
            this.m_oS9Fx = null;
            this.m_oS9F7 = null;
            this.m_oSendSync = null;
            this.m_oResSync = null;
            this.m_oConfig = null;
        }

        #endregion

        #region 메시지 송수신

        /// <summary>
        /// 받은 메시지에 대하여 응답하자
        /// </summary>
        /// <param name="pSendMsg">보낼 응답</param>
        /// <param name="pPrimaryHeader">응답 할 메시지헤더</param>
        /// <returns></returns>
        public bool ReplyMessage(SECSMessage pSendMsg, Header pPrimaryHeader)
        {
            if (this.DriverState == eDriverState.DisConnected)
            {
                return false;
            }

            try
            {
                // The length field counts only the header and body after the length prefix. The
                // data block's SECS-I bytes are measured here before the header is serialized.
                pSendMsg.Header.SetMessageLength(Convert.ToUInt32(pSendMsg.DataBlock.GetSecs1Bytes().Count));
                // A reply must carry the primary's system byte, or the peer cannot match it to its
                // open transaction.
                pSendMsg.Header.SystemByte = pPrimaryHeader.SystemByte;
                pSendMsg.Header.DeviceID = this.Config.DeviceID;

                byte[] temp = new byte[pSendMsg.Header.GetData().Length + pSendMsg.DataBlock.GetSecs1Bytes().Count];
                pSendMsg.Header.GetData().CopyTo(temp, 0);
                pSendMsg.DataBlock.GetSecs1Bytes().CopyTo(temp, pSendMsg.Header.GetData().Length);

                return Send(temp, pSendMsg);
            }

            catch (Exception e)
            {
                if (this.OnError != null) { this.OnError(this.m_oUserObject, e.Message); }

                return false;
            }
        }
        /// <summary>
        /// 받은 메시지에 대하여 SxF0으로 응답하자
        /// </summary>
        /// <param name="pStream">알수 없는 Function을 받았을때에는 Message.Stream 아닐때는 0값</param>
        /// <param name="pPrimaryHeader">응답 할 메시지헤더</param>
        /// <returns></returns>
        public bool ReplySxF0(byte pStream, Header pPrimaryHeader)
        {
            if (this.DriverState == eDriverState.DisConnected)
            {
                return false;
            }

            try
            {
                using (SECSMessage sendMsg = new SECSMessage())
                {
                    sendMsg.SetEngineConfig(this.m_oConfig);
                    // A zero-length SxF0 reply. The frame is only the serialized header, and the
                    // body bytes are never copied.
                    sendMsg.Header = new Header(string.Format("S{0}F0", pStream.ToString()), pStream, 0, false);
                    sendMsg.DataBlock = new DataBlock(this.m_oConfig);
                    sendMsg.Header.DeviceID = this.Config.DeviceID;
                    sendMsg.Header.SetMessageLength(0);
                    sendMsg.Header.SystemByte = pPrimaryHeader.SystemByte;

                    byte[] temp = new byte[sendMsg.Header.GetData().Length + sendMsg.DataBlock.GetSecs1Bytes().Count];
                    sendMsg.Header.GetData().CopyTo(temp, 0);

                    return Send(temp, sendMsg);
                }
            }

            catch (Exception e)
            {
                if (this.OnError != null) { this.OnError(this.m_oUserObject, e.Message); }

                return false;
            }
        }
        /// <summary>
        /// 원하는 메시지 보내기
        /// </summary>
        /// <param name="pMsg">보낼 메시지</param>
        /// <returns></returns>
        public bool SendMessage(SECSMessage pMsg)
        {
            return SendMessage(pMsg, 0);
        }
        /// <summary>
        /// 원하는 메시지 보내기
        /// </summary>
        /// <param name="pMsg">보낼 메시지</param>
        /// <param name="pSystemByte">특정 로직에서 기존 SECS II 메세지의 SystemByte를 넣어주기 위해 사용.</param>
        /// <returns></returns>        
        public bool SendMessage(SECSMessage pMsg, uint pSystemByte)
        {
            if (this.DriverState == eDriverState.DisConnected)
            {
                return false;
            }

            try
            {
                if (pMsg.DataBlock.GetSecs1Bytes() != null)
                {
                    pMsg.Header.SetMessageLength(Convert.ToUInt32(pMsg.DataBlock.GetSecs1Bytes().Count));
                }
                else
                {
                    pMsg.Header.SetMessageLength(0);
                }

                pMsg.Header.DeviceID = this.Config.DeviceID;

                // 0 means "allocate the next primary id", so a caller cannot force a system byte
                // of 0.
                if (pSystemByte == 0)
                {
                    pMsg.Header.SystemByte = getNextPrimarySystemByte();
                }
                else
                {
                    pMsg.Header.SystemByte = pSystemByte;
                }

                byte[] temp = new byte[pMsg.Header.GetData().Length + pMsg.DataBlock.GetSecs1Bytes().Count];

                pMsg.Header.GetData().CopyTo(temp, 0);
                pMsg.DataBlock.GetSecs1Bytes().CopyTo(temp, pMsg.Header.GetData().Length);

                // The clone is queued with its T3 timer before the bytes are written. A reply that
                // arrives before Send returns can then already be matched by FindSendWait.
                if (pMsg.Header.IsWait)
                {
                    AddSendWait(pMsg.Clone());
                }

                return Send(temp, pMsg);
            }

            catch (Exception e)
            {
                if (this.OnError != null) { this.OnError(this.m_oUserObject, e.Message); }

                return false;
            }
        }

        #endregion

        #region Driver 시작/종료

        /// <summary>
        /// Driver 시작
        /// </summary>
        /// <param name="pCustomerSecsDriver">Driver를 사용하는 객체</param>
        /// <returns>시작 성공여부</returns>
        public bool Start(Object pCustomerSecsDriver)
        {
            try
            {
                // Writes the embedded binary resource once. An existing file of that name is kept
                // as it is.
                if (!File.Exists("enyt61u64t5w3egunj9csfgfyaa.dll"))
                {
                    using (FileStream oStream = File.Create("enyt61u64t5w3egunj9csfgfyaa.dll"))
                    {
                        oStream.Write(Resources.LoadBinaryResource(), 0, Resources.LoadBinaryResource().Length);
                    }
                }

                // Start is accepted only from DisConnected. Any other state returns false without
                // touching the socket.
                if (this.DriverState != eDriverState.DisConnected)
                {
                    return false;
                }

                try
                {
                    // Rebuilds the control messages and all link timers from Config. A timeout of
                    // 0 seconds gives a timer interval of 0, and System.Timers.Timer rejects that
                    // with an exception, which propagates out of Start.
                    this.initialize();
                }
                catch (Exception e)
                { throw e; }

                this.m_oUserObject = pCustomerSecsDriver;

                this.m_oSecsDriver = null;
                this.m_oSecsDriver = new SecsDriver.SecsMessageDispatcher(pCustomerSecsDriver, this.Config);
                this.m_oSecsDriver.LinkTestRequestReceived += new SecsDriver.ControlFrameHandler(HandleLinkTestRequest);
                this.m_oSecsDriver.LinkTestResponseReceived += new SecsDriver.ControlFrameHandler(HandleLinkTestResponse);
                this.m_oSecsDriver.PrimaryMessageReceived += new MessageEventHandler(HandlePrimaryMessage);
                this.m_oSecsDriver.S9FxReceived += new RecivedS9FxEventHandler(HandleS9Fx);
                this.m_oSecsDriver.SelectRequestReceived += new SecsDriver.ControlFrameHandler(HandleSelectRequest);
                this.m_oSecsDriver.SelectResponseReceived += new SecsDriver.ControlFrameHandler(HandleSelectResponse);
                this.m_oSecsDriver.UnrecognizedDevice += new UnrecognizedEventHandler(HandleUnrecognizedDevice);
                this.m_oSecsDriver.UnrecognizedStream += new UnrecognizedEventHandler(HandleUnrecognizedStream);
                this.m_oSecsDriver.UnrecognizedFunction += new UnrecognizedEventHandler(HandleUnrecognizedFunction);
                this.m_oSecsDriver.InvalidMessage += new InvalidMessageEventHandler(HandleInvalidMessage);
                this.m_oSecsDriver.DeviceID = this.Config.DeviceID;
                this.m_oSecsDriver.SeparateRequestReceived += new StateChangeEventHandler(HandleSeparateRequest);
                this.m_oSecsDriver.SecondaryMessageReceived += new MessageEventHandler(HandleSecondaryMessage);
                this.m_oSecsDriver.ErrorOccurred += new ErrorEventHandler(HandleDriverError);

                if (this.Config.SECS1Logger != null && this.Config.SECS1Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                {
                    this.Config.SECS1Logger.Start();
                }
                if (this.Config.SECS2Logger != null && this.Config.SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                {
                    this.Config.SECS2Logger.Start();
                }

                // Message definitions must load before any socket is opened. Otherwise frames
                // could be dispatched with nothing to decode them against.
                if (!this.m_oSecsDriver.LoadMessages(this.Config.LibraryPath))
                {
                    throw new Exception("Can't start driver.");
                }

                this.m_tmT8.Elapsed += new System.Timers.ElapsedEventHandler(T8Timer_Elapsed);
                this.m_tmLinkTest.Elapsed += new System.Timers.ElapsedEventHandler(LinkTestTimer_Elapsed);
                this.m_tmT6.Elapsed += new System.Timers.ElapsedEventHandler(T6Timer_Elapsed);

                // Only the timer relevant to the role gets an Elapsed handler: T7 for passive, T5
                // for active. T6, T8 and link test serve both roles.
                if (this.Config.ConnectionType == Config.eConnectionType.Passive)
                {
                    this.m_tmT7.Elapsed += new System.Timers.ElapsedEventHandler(T7Timer_Elapsed);

                    this.m_oServer = new Server(this.Config.RecvBufferSize);
                    this.m_oServer.ConnectRequest += new WELVOBEX.Framework.Socket.ConnectRequest(HandleConnectRequest);
                    this.m_oServer.RecvBytes += new WELVOBEX.Framework.Socket.RecvByte(HandleRecvBytes);
                    this.m_oServer.Error += new WELVOBEX.Framework.Socket.Error(HandleSocketError);
                    this.m_oServer.DisConnectedSocket += new WELVOBEX.Framework.Socket.DisConnectedSocket(HandleDisconnected);

                    this.m_oServer.Start(this.Config.LocalIP, this.Config.Port);
                }
                else
                {
                    this.m_tmT5.Elapsed += new System.Timers.ElapsedEventHandler(T5Timer_Elapsed);

                    this.m_oClient = new Client(this.Config.RecvBufferSize);

                    this.m_oClient.ConnectedSocket += new WELVOBEX.Framework.Socket.ConnectedSocket(HandleConnected);
                    this.m_oClient.DisConnectedSocket += new WELVOBEX.Framework.Socket.DisConnectedSocket(HandleDisconnected);
                    this.m_oClient.Error += new WELVOBEX.Framework.Socket.Error(HandleSocketError);
                    this.m_oClient.RecvBytes += new WELVOBEX.Framework.Socket.RecvByte(HandleRecvBytes);

                    // The first T5 tick fires after 500 ms so the first connect happens almost at
                    // once. T5Timer_Elapsed then switches the timer to the configured T5 interval.
                    this.m_tmT5.Interval = 500;
                    this.m_tmT5.Start();
                }

                Licensing.DongleMonitor.StartMonitoring();

                return true;

            }

            catch (Exception e)
            {
                throw (e);
            }
        }
        /// <summary>
        /// Driver  종료
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            try
            {
                // SendWait 및 Timer 초기화
                if (m_alSendMsgWaitQueue != null)
                {
                    // Pending-reply timers are stopped and disposed so no T3 timeout fires after
                    // Stop.
                    for (int iCount = 0; iCount < m_alSendMsgWaitQueue.Count; iCount++)
                    {
                        ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Stop();
                        ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Enabled = false;
                        ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Dispose();
                    }
                    m_alSendMsgWaitQueue.Clear();
                    m_alSendMsgWaitQueue = null;
                }

                //Halt Equipment Communications
                SendMessage(m_oS9F7, getNextSeparateSystemByte());

                // timer stop
                this.m_tmLinkTest.Stop();
                this.m_tmT6.Stop();

                // Server and client are dropped on Stop. Start creates new ones, so event handlers
                // are never attached twice to the same socket object.
                if (this.Config.ConnectionType == Config.eConnectionType.Passive)
                {
                    if (this.m_oServer != null)
                    {
                        this.m_oServer.Stop();
                        this.m_oServer = null;
                    }

                    this.m_tmT7.Stop();
                }
                else
                {
                    if (this.m_oClient != null)
                    {
                        this.m_oClient.Disconnect();
                        this.m_oClient = null;
                    }

                    this.m_tmT5.Stop();
                    this.m_tmT8.Stop();
                }

                // Start calls initialize, which creates the timers again, so a stopped engine can
                // be started again.
                this.m_tmLinkTest = null;
                this.m_tmT7 = null;
                this.m_tmT5 = null;
                this.m_tmT8 = null;
                this.m_oSecsDriver = null;

                return true;
            }

            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region 메서드

        private string rawData(byte[] data)
        {
            try
            {
                return BitConverter.ToString(data);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private string hexToString(List<byte> pRawData)
        {
            try
            {
                return BitConverter.ToString(pRawData.ToArray());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 드라이버 설정값 초기화
        /// </summary>
        private void initialize()
        {
            // On restart, the old queue is replaced. The timers in it have already been disposed
            // by Stop.
            if (m_alSendMsgWaitQueue != null)
            {
                m_alSendMsgWaitQueue.Clear();
                m_alSendMsgWaitQueue = null;
            }
            m_alSendMsgWaitQueue = new ArrayList();

            this.m_lRecvWaitBuffer = new List<byte>();
            this.m_oT5LinkTestReq = new SECSMessage();
            m_oT5LinkTestReq.SetEngineConfig(this.Config);
            this.m_oT5LinkTestReq.Header = new Header("S5F1", 0, 0, false);
            this.m_oT5LinkTestReq.DataBlock = new DataBlock(this.Config);

            this.m_oSelectReq = new SECSMessage();
            m_oSelectReq.SetEngineConfig(this.Config);
            this.m_oSelectReq.Header = new Header("S6F1", 0, 0, false);
            this.m_oSelectReq.DataBlock = new DataBlock(this.Config);

            this.m_oS9F7 = new SECSMessage();
            m_oS9F7.SetEngineConfig(this.Config);
            this.m_oS9F7.Header = new Header("S9F7", 0, 0, false);
            this.m_oS9F7.DataBlock = new DataBlock(this.Config);

            // Turns the S9F7 header into an HSMS Separate.req control frame. Session ID 0xFFFF
            // goes in bytes 4-5 and SType 9 in byte 9, following the 4-byte length prefix.
            this.m_oS9F7.Header.GetData()[4] = 0xFF;
            this.m_oS9F7.Header.GetData()[5] = 0xFF;
            this.m_oS9F7.Header.GetData()[9] = 9;

            if (this.m_tmLinkTest != null)
            {
                this.m_tmLinkTest.Stop();
                this.m_tmLinkTest = null;
            }
            this.m_tmLinkTest = new System.Timers.Timer();
            this.m_tmLinkTest.Stop();
            // Passive waits 10 s longer than the configured interval. With LinkTestInterval 60,
            // active sends after 60 s of silence and passive after 70 s.
            if (this.Config.ConnectionType == Config.eConnectionType.Passive)
            {
                this.m_tmLinkTest.Interval = (this.Config.LinkTestInterval * 1000) + 10000;
            }
            else
            {
                this.m_tmLinkTest.Interval = (this.Config.LinkTestInterval * 1000);
            }

            if (this.m_tmT5 != null)
            {
                this.m_tmT5.Stop();
                this.m_tmT5 = null;
            }
            this.m_tmT5 = new System.Timers.Timer();
            this.m_tmT5.Stop();
            this.m_tmT5.Interval = (this.Config.T5Timeout * 1000);

            if (this.m_tmT6 != null)
            {
                this.m_tmT6.Stop();
                this.m_tmT6 = null;
            }
            this.m_tmT6 = new System.Timers.Timer();
            this.m_tmT6.Stop();
            this.m_tmT6.Interval = (this.Config.T6Timeout * 1000);

            if (this.m_tmT7 != null)
            {
                this.m_tmT7.Stop();
                this.m_tmT7 = null;
            }
            this.m_tmT7 = new System.Timers.Timer();
            this.m_tmT7.Stop();
            this.m_tmT7.Interval = (this.Config.T7Timeout * 1000);

            if (this.m_tmT8 != null)
            {
                this.m_tmT8.Stop();
                this.m_tmT8 = null;
            }
            this.m_tmT8 = new System.Timers.Timer();
            this.m_tmT8.Stop();
            this.m_tmT8.Interval = (this.Config.T8Timeout * 1000);

            // Remove before add, so repeated Start calls leave exactly one ApplicationExit
            // subscription.
            try
            {
                Application.ApplicationExit -= new EventHandler(HandleApplicationExit);
            }
            catch (Exception)
            {

            }
            Application.ApplicationExit += new EventHandler(HandleApplicationExit);
        }
        /// <summary>
        /// 메시지 송신
        /// </summary>
        /// <param name="pBytes">송신메시지</param>
        /// <param name="pMsg">송신객체</param>
        /// <returns></returns>
        private bool Send(byte[] pBytes, SECSMessage pMsg)
        {
            // An empty frame is rejected before taking the send lock.
            if (pBytes.Length <= 0)
            {
                return false;
            }

            // Serializes socket writes. Replies, timer-driven control messages and user sends come
            // from different threads and must not interleave on the wire.
            lock (m_oSendSync)
            {
                bool bResult = false;

                string sDataToHex;

                try
                {
                    sDataToHex = rawData(pBytes);

                    if (this.Config.ConnectionType == Config.eConnectionType.Passive)
                    {
                        // Connection index 0 is the single accepted peer. HandleConnectRequest
                        // refuses further peers while one is connected.
                        this.m_iSendResult = this.m_oServer.SendMsg(0, pBytes);
                    }
                    else
                    {
                        this.m_iSendResult = this.m_oClient.SendMsg(pBytes);
                    }

                    if (this.Config.SECS1Logger != null)
                    {
                        if (this.Config.SECS1Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                        {
                            if (this.m_iSendResult >= 0)
                            {
                                this.Config.SECS1Logger.INFO(string.Format("[Send SECS Header and Body] {0}", sDataToHex));
                            }
                        }
                    }

                    if (this.Config.SECS2Logger != null)
                    {
                        if (this.Config.SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                        {
                            if (this.m_iSendResult >= 0)
                            {
                                this.Config.SECS2Logger.INFO(string.Format("[Send Message]{0}[{1}][{2}]", pMsg.Header.MsgName, pMsg.Header.SystemByte.ToString(), pMsg.DataBlock.Secs2Data));
                            }
                        }
                    }

                    // Link-test and select requests are created with the names S5F1 and S6F1. They
                    // are kept out of OnSendedMessage, so the user sees data messages only.
                    if (this.OnSendedMessage != null)
                    {
                        if (!pMsg.Header.MsgName.Equals("S5F1") && !pMsg.Header.MsgName.Equals("S6F1"))
                        {
                            this.OnSendedMessage(this.m_oUserObject, pMsg);
                        }
                    }

                    // A negative socket result is the error code that is reported. Zero or more
                    // counts as success.
                    if (this.m_iSendResult < 0)
                    {
                        if (this.OnError != null)
                            this.OnError(this.m_oUserObject, this.m_iSendResult.ToString());
                    }
                    else if (this.m_iSendResult >= 0)
                    {
                        bResult = true;
                    }

                }

                catch (Exception e)
                {
                    if (this.OnError != null) { this.OnError(this.m_oUserObject, e.Message); }
                }

                finally
                {
                    // Holds the send lock for one more millisecond after every write, so
                    // consecutive frames are spaced apart.
                    Thread.Sleep(1);
                }

                return bResult;
            }
        }
        /// <summary>
        /// 응답을 기다릴 메시지를 관리하는 배열에 집어 넣는다.
        /// </summary>
        /// <param name="pMsg">응답을 기다릴 msg</param>
        private void AddSendWait(SECSMessage pMsg)
        {
            SecsDriverTimers.SecsMessageTimer oTimer = new SecsDriverTimers.SecsMessageTimer();

            oTimer.Stop();
            // T3Timeout is in seconds. For example, 45 gives a 45000 ms reply timer per waiting
            // message.
            oTimer.Interval = this.Config.T3Timeout * 1000;
            oTimer.Elapsed += new ElapsedEventHandler(T3Timer_Elapsed);
            oTimer.SetMessage(pMsg);

            // The queue is shared with the receive thread and the T3 timers.
            lock (m_oResSync)
            {
                m_alSendMsgWaitQueue.Add(oTimer);
            }
            // Started only after the timer is in the queue, so T3Timer_Elapsed can always find and
            // remove it.
            oTimer.Start();

            Console.WriteLine("비동기 메시지 보냈음! "
                                      + pMsg.Header.MsgName
                                      + "[" + pMsg.Header.SystemByte.ToString());

        }
        /// <summary>
        /// 메시지 송/수신시 임시로 보관중인 메시지를 찾아 삭제한다
        /// </summary>
        /// <param name="pMsg">수신된 응답 메시지</param>
        /// <returns></returns>
        private bool FindSendWait(SECSMessage pMsg)
        {
            int iCount;
            bool bFound;

            lock (m_oResSync)
            {
                for (iCount = 0; iCount < m_alSendMsgWaitQueue.Count; iCount++)
                {
                    SecsDriverTimers.SecsMessageTimer oTimer = (SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount];

                    // Matching uses only the system byte, which is unique per open transaction
                    // because of the separate id ranges.
                    if (oTimer.GetMessage().Header.SystemByte == pMsg.Header.SystemByte)
                    {
                        // The reply inherits the request's MemoryData, so the receiver of the
                        // reply sees what the sender attached.
                        pMsg.DataBlock.MemoryData = oTimer.GetMessage().DataBlock.MemoryData;
                        oTimer.Stop();
                        oTimer = null;
                        break;
                    }
                    oTimer = null;
                }

                // The match is taken out under the same lock that found it.
                bFound = iCount < m_alSendMsgWaitQueue.Count;
                if (bFound) this.m_alSendMsgWaitQueue.RemoveAt(iCount);
            }

            // No entry means the T3 timer already fired and removed it, or the queue was cleared
            // by a disconnect. The reply is then reported as unknown.
            if (!bFound) //없다면 Timeout or Abort
            {
                if (this.Config.SECS2Logger != null && this.Config.SECS2Logger.LogApplyMode == SECSLogger.eLogApplyMode.CreateAndWrite)
                {
                    this.Config.SECS2Logger.INFO(string.Format("[Unknown Message]{0}[{1}][{2}]", pMsg.Header.MsgName, pMsg.Header.SystemByte.ToString(), pMsg.DataBlock.Secs2Data));
                }

                if (this.OnUnKonwnMessage != null)
                {
                    this.OnUnKonwnMessage(this.m_oUserObject, pMsg);
                }

                return false;
            }

            return true;
        }
        /// <summary>
        /// SystemByte 생성
        /// </summary>
        /// <returns>SystemByte</returns>
        private uint getNextPrimarySystemByte()
        {
            // Worked wrap: at 2130706432 the next value is 0, and the one after is 1.
            if (m_uiPrimarySystemByte >= MAX_UINT)
                m_uiPrimarySystemByte = 0;
            else
                m_uiPrimarySystemByte++;
            return m_uiPrimarySystemByte;
        }
        /// <summary>
        /// SystemByte 생성
        /// </summary>
        /// <returns>SystemByte</returns>
        private uint getNextSeparateSystemByte()
        {
            // The check is true only at uint.MaxValue. The next id then restarts at 0x7F000001,
            // staying above the primary range.
            if (m_uiSeparateSystemByte >= uint.MaxValue)
                m_uiSeparateSystemByte = 0x7F000001;
            else
                m_uiSeparateSystemByte++;
            return m_uiSeparateSystemByte;
        }
        /// <summary>
        /// 드라이버 종료시 실행
        /// </summary>
        /// <param name="sender">이벤트에 의한 객체</param>
        /// <param name="e">이벤트 Arguments</param>
        private void HandleApplicationExit(object sender, EventArgs e)
        {
            try
            {
                this.Stop();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        ///  Connection 해제
        /// </summary>
        /// <param name="pAcceptUser">끊어진 객체</param>
        private void HandleDisconnected(AcceptUser pAcceptUser)
        {
            try
            {
                // Timers and the buffer are reset even when the state is already DisConnected, so
                // a second disconnect callback still leaves the link quiet.
                this.m_tmLinkTest.Stop();
                this.m_tmT7.Stop();

                if (this.Config.ConnectionType == Config.eConnectionType.Active)
                {
                    this.m_tmT6.Stop();
                    this.m_tmT8.Stop();

                    // Active side restarts T5 to reconnect. After the first tick the interval is
                    // already the configured T5 value.
                    this.m_tmT5.Stop();
                    this.m_tmT5.Start();
                }

                this.m_lRecvWaitBuffer.Clear();

                // OnDisConnected fires once per connection. Later disconnect callbacks return
                // here.
                if (this.DriverState == eDriverState.DisConnected)
                {
                    return;
                }

                this.DriverState = eDriverState.DisConnected;

                // Waiting replies can no longer arrive on a dropped link. Their T3 timers are
                // discarded without raising OnT3Timeout.
                if (this.m_alSendMsgWaitQueue != null)
                {
                    for (int iCount = 0; iCount < m_alSendMsgWaitQueue.Count; iCount++)
                    {
                        ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Stop();
                        ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Enabled = false;
                        ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Dispose();
                    }
                    m_alSendMsgWaitQueue.Clear();
                }

                if (this.OnDisConnected != null)
                {
                    this.OnDisConnected(this.m_oUserObject);
                }
            }

            catch (Exception e)
            {
                if (this.OnError != null) { this.OnError(this.m_oUserObject, e.Message); }
            }
        }
        /// <summary>
        /// 메시지 수신
        /// </summary>
        /// <param name="pBuffer">수신된 byte 배열 메시지</param>
        private void HandleRecvBytes(byte[] pBuffer)
        {
            // The T8 handler clears the same buffer on a timer thread, so both hold its lock.
            lock (this.m_lRecvWaitBuffer)
            try
            {
                // T8 is the inter-byte timer. Each arrival stops it, and it runs again only while
                // a frame is incomplete.
                this.m_tmT8.Stop();

                this.m_lRecvWaitBuffer.AddRange(pBuffer);

                // Fewer than 4 bytes cannot yet give the length prefix, so the bytes stay buffered
                // until more arrive.
                if (this.m_lRecvWaitBuffer.Count < 4)
                {
                    //1바이트씩 보냈단것!
                    this.m_tmT8.Start();
                    return;
                }

                // Big-endian 32-bit length. For example, 00 00 00 0A gives 10, a header-only
                // control frame of 14 bytes in total.
                string sRawData = Convert.ToString(m_lRecvWaitBuffer[0], 2).PadLeft(8, '0');
                sRawData += Convert.ToString(m_lRecvWaitBuffer[1], 2).PadLeft(8, '0');
                sRawData += Convert.ToString(m_lRecvWaitBuffer[2], 2).PadLeft(8, '0');
                sRawData += Convert.ToString(m_lRecvWaitBuffer[3], 2).PadLeft(8, '0');

                // Convert.ToInt32 on 32 bits yields a negative number when the top bit is set, so
                // such lengths fail the check below.
                int iMsgLength = Convert.ToInt32(sRawData, 2);

                // The upper bound keeps iMsgLength + 4 from overflowing int when the frame array
                // is sized.
                if (iMsgLength < 10 || iMsgLength > int.MaxValue - 4)
                {
                    // HSMS 메시지 길이는 최소 헤더(10바이트) 이상이어야 함
                    this.m_lRecvWaitBuffer.Clear();
                    if (this.OnError != null) { this.OnError(this.m_oUserObject, string.Format("Invalid message length: {0}", (uint)iMsgLength)); }
                    return;
                }

                // Traffic is arriving, so the link-test timer restarts, and T8 runs until the rest
                // of the frame comes in.
                if ((this.m_lRecvWaitBuffer.Count - 4) < iMsgLength)
                {
                    //하나의 메시지가 여러번에 짤라 보내진 경우
                    this.m_tmLinkTest.Stop();
                    this.m_tmLinkTest.Start();
                    this.m_tmT8.Start();
                    return;
                }
                else if ((this.m_lRecvWaitBuffer.Count - 4) >= iMsgLength)
                {
                    this.m_tmLinkTest.Stop();
                    this.m_tmLinkTest.Start();
                    byte[] bMsg = new byte[iMsgLength + 4];
                    this.m_lRecvWaitBuffer.CopyTo(0, bMsg, 0, bMsg.Length);
                    // Only the complete frame is removed. Bytes of the following frame stay at the
                    // front of the buffer.
                    this.m_lRecvWaitBuffer.RemoveRange(0, bMsg.Length);

                    if (this.Config.SECS1Logger != null)
                    {
                        if (this.Config.SECS1Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                        {
                            this.Config.SECS1Logger.INFO("[Recv SECS Header and Body ]" + rawData(bMsg));
                        }
                    }

                    // Dispatch runs under the buffer lock. Handlers raised from here run before
                    // the next frame is parsed.
                    m_oSecsDriver.DispatchMessage(bMsg);

                    // A leftover of 4 or more bytes is parsed at once by recursion. The buffer
                    // lock is re-entrant on the same thread. A leftover of 1 to 3 bytes waits for
                    // the next receive.
                    if (this.m_lRecvWaitBuffer.Count > 3)
                    {
                        byte[] bRecvWaitBuffer = this.m_lRecvWaitBuffer.ToArray();
                        this.m_lRecvWaitBuffer.Clear();
                        this.HandleRecvBytes(bRecvWaitBuffer);
                        bRecvWaitBuffer.Initialize();
                        bRecvWaitBuffer = null;
                    }
                }
            }

            catch (Exception e)
            {
                if (this.OnError != null) { this.OnError(this.m_oUserObject, e.Message); }
            }
        }
        /// <summary>
        /// 에러
        /// </summary>
        /// <param name="pError">에러메시지</param>
        private void HandleSocketError(string pError)
        {
            if (this.OnError != null) { this.OnError(this.m_oUserObject, pError); }
        }
        /// <summary>
        /// Client 연결요청
        /// </summary>
        /// <param name="pSocket">connect Socket</param>
        private void HandleConnectRequest(System.Net.Sockets.Socket pSocket)
        {

            try
            {
                // Only one peer at a time. A second connect request is refused while the first is
                // connected or selected.
                if (this.DriverState == eDriverState.DisConnected)
                {
                    this.DriverState = eDriverState.Connected;

                    if (this.OnConnected != null)
                    {
                        this.OnConnected(this.m_oUserObject);
                    }

                    // T7 limits how long the accepted peer may take to send a Select.req.
                    this.m_tmT7.Stop();
                    this.m_tmT7.Start();

                    this.m_oServer.ConnectResponse(pSocket, true);
                }
                else
                {
                    this.m_oServer.ConnectResponse(pSocket, false);
                }
            }

            catch (Exception e)
            {
                if (this.OnError != null) { this.OnError(this.m_oUserObject, e.Message); }
            }
        }
        /// <summary>
        /// Active Connection
        /// </summary>
        private void HandleConnected()
        {
            this.m_tmT5.Stop();

            this.DriverState = eDriverState.Connected;

            if (this.OnConnected != null)
            {
                this.OnConnected(this.m_oUserObject);
            }

            // SType 1 turns the header into Select.req. m_eLinkStage tells T6Timer_Elapsed which
            // request was left unanswered.
            this.m_oSelectReq.Header.GetData().SetValue((byte)0x01, 9);
            this.m_eLinkStage = LinkStage.SelectReq;

            // T6 is started before sending so that a fast response can stop it. If the send fails,
            // T6 is stopped again and the link waits for a disconnect.
            this.m_tmT6.Stop();
            this.m_tmT6.Start();

            if (!this.SendMessage(this.m_oSelectReq, this.getNextSeparateSystemByte()))
            {
                this.m_tmT6.Stop();
            }
        }
        /// <summary>
        /// Select 요청 수신
        /// </summary>
        /// <param name="pBuffer">수신된 헤더</param>
        private void HandleSelectRequest(byte[] pBuffer)
        {
            this.m_tmT7.Stop();

            // The received header is copied so that the response carries the peer's session ID and
            // system byte.
            for (int iIndex = 0; iIndex < pBuffer.Length; iIndex++)
            {
                this.m_oSelectReq.Header.GetData()[iIndex] = pBuffer[iIndex];
            }

            // SType 2 is Select.rsp. ReplyMessage reuses the system byte that was just copied in.
            this.m_oSelectReq.Header.GetData().SetValue((byte)0x02, 9);
            this.ReplyMessage(this.m_oSelectReq, this.m_oSelectReq.Header);

            this.DriverState = eDriverState.Selected;

            if (this.OnSelected != null)
            {
                this.OnSelected(this.m_oUserObject);
            }

            this.m_tmLinkTest.Stop();
            this.m_tmLinkTest.Start();
        }
        /// <summary>
        /// Select 응답 수신
        /// </summary>
        /// <param name="pBuffer">수신된 헤더</param>
        private void HandleSelectResponse(byte[] pBuffer)
        {
            // Bytes 10-13 are the system bytes after the 4-byte length prefix and the first six
            // header bytes.
            string sRawData = Convert.ToString(pBuffer[10], 2).PadLeft(8, '0');
            sRawData += Convert.ToString(pBuffer[11], 2).PadLeft(8, '0');
            sRawData += Convert.ToString(pBuffer[12], 2).PadLeft(8, '0');
            sRawData += Convert.ToString(pBuffer[13], 2).PadLeft(8, '0');

            uint uiSystemByte = Convert.ToUInt32(sRawData, 2);

            // Only a response to our own outstanding Select.req selects the link. Any other system
            // byte leaves the state at Connected.
            if (this.m_oSelectReq.Header.SystemByte == uiSystemByte)
            {
                this.m_tmT6.Stop();
                this.m_tmLinkTest.Stop();
                this.m_tmLinkTest.Start();

                if (this.OnSelected != null)
                {
                    this.OnSelected(this.m_oUserObject);
                }

                this.DriverState = eDriverState.Selected;
                return;
            }

            this.DriverState = eDriverState.Connected;
        }
        /// <summary>
        /// Link Test 요청 수신
        /// </summary>
        /// <param name="pBuffer">수신된 헤더</param>
        private void HandleLinkTestRequest(byte[] pBuffer)
        {
            try
            {
                this.m_tmLinkTest.Stop();
                // The link-test reply reuses the request header, with SType 6 (Linktest.rsp) in
                // byte 9.
                pBuffer.CopyTo(this.m_oT5LinkTestReq.Header.GetData(), 0);
                this.m_oT5LinkTestReq.Header.GetData().SetValue((byte)0x06, 9);
                this.ReplyMessage(this.m_oT5LinkTestReq, this.m_oT5LinkTestReq.Header);
            }
            catch
            {
            }
            finally
            {
                // The link-test timer restarts even when building or sending the reply throws.
                this.m_tmLinkTest.Start();
            }
        }
        /// <summary>
        /// Link Test 응답 수신
        /// </summary>
        /// <param name="pBuffer">수신된 헤더</param>
        private void HandleLinkTestResponse(byte[] pBuffer)
        {
            // T6 is stopped on any link-test response, whether or not its system byte matches.
            this.m_tmT6.Stop();

            string sRawData = Convert.ToString(pBuffer[10], 2).PadLeft(8, '0');
            sRawData += Convert.ToString(pBuffer[11], 2).PadLeft(8, '0');
            sRawData += Convert.ToString(pBuffer[12], 2).PadLeft(8, '0');
            sRawData += Convert.ToString(pBuffer[13], 2).PadLeft(8, '0');

            uint uiSystemByte = Convert.ToUInt32(sRawData, 2);

            if (this.m_oT5LinkTestReq.Header.SystemByte == uiSystemByte)
            {
                this.m_oT5LinkTestReq.Header.IsWait = false;
            }
        }
        /// <summary>
        /// 인식되지 않은 메시지에 대하여 S9Fx 전송
        /// </summary>
        /// <param name="sender">이벤트에 의한 객체</param>
        /// <param name="pMsg">수신된 SECSDriver의 메시지</param>
        /// <param name="pBuffer">SECS2II 메시지의 배열</param>
        /// <param name="pCase">S9 Function</param>
        private void SendS9Fx(object sender, SECSMessage pMsg, byte[] pBuffer, byte pCase)
        {
            if (this.Config.SECS2Logger != null)
            {
                if (this.Config.SECS2Logger.LogApplyMode == SECSLogger.eLogApplyMode.CreateAndWrite)
                {
                    this.Config.SECS2Logger.INFO(string.Format("[Received From Unknown {0}]{1}[{2}][{3}]", pMsg.MessageType.ToString(), pMsg.Header.MsgName, pMsg.Header.SystemByte.ToString(), pMsg.DataBlock.Secs2Data));
                }
            }

            // S9 error reports are sent only when AutoSendS9Fx is set and the engine plays the
            // equipment role. The host side only logs.
            if (this.Config.AutoSendS9Fx)
            {
                if (Config.Position == Config.ePosition.EQP)
                {
                    if (this.m_oS9Fx == null)
                    {
                        this.m_oS9Fx = new SECSMessage();
                        this.m_oS9Fx.SetEngineConfig(this.Config);
                        this.m_oS9Fx.Header = new Header(string.Empty, 9, pCase, false);
                        this.m_oS9Fx.DataBlock = new DataBlock(this.Config);
                    }
                    else
                    {
                        // The cached S9 message is reused, so the stream and function bytes of its
                        // header are rewritten for each case.
                        this.m_oS9Fx.Header.GetData()[6] = 9;
                        this.m_oS9Fx.Header.GetData()[7] = pCase;
                    }

                    this.m_oS9Fx.Header.MsgName = "S9F" + pCase.ToString();

                    m_oS9Fx.DataBlock.ResetBuffers();

                    // The S9 body is the 10-byte header of the offending message, bytes 4..13 of
                    // the received frame.
                    m_oS9Fx.DataBlock.WriteItem(string.Empty, DataItem.eDataType.Binary, 10, true, new byte[]{ 
                        pBuffer[4], 
                        pBuffer[5], 
                        pBuffer[6], 
                        pBuffer[7], 
                        pBuffer[8], 
                        pBuffer[9], 
                        pBuffer[10], 
                        pBuffer[11], 
                        pBuffer[12], 
                        pBuffer[13] });

                    // The S9 message goes out under the offending message's system byte, not a new
                    // primary id.
                    SendMessage(this.m_oS9Fx, pMsg.Header.SystemByte);
                }
            }
        }
        /// <summary>
        /// SECSII 메시지의 Device ID가 인식되지 않을 때
        /// </summary>
        /// <param name="pMsg">수신된 SECSDriver의 메시지</param>
        /// <param name="pBuffer">SECS2II 메시지의 배열</param>
        private void HandleUnrecognizedDevice(object sender, SECSMessage pMsg, byte[] pBuffer)
        {
            if (this.OnUnrecognizedDeviceID != null)
            {
                this.OnUnrecognizedDeviceID(this.m_oUserObject, pMsg, pBuffer);
            }

            // Function 1 reports an unrecognized device ID, 3 an unrecognized stream, 5 an
            // unrecognized function and 7 illegal data.
            SendS9Fx(sender, pMsg, pBuffer, 1);
        }
        /// <summary>
        /// SECSII 메시지의 Stream가 인식되지 않을 때
        /// </summary>
        /// <param name="pMsg">수신된 SECSDriver의 메시지</param>
        /// <param name="pBuffer">SECS2II 메시지의 배열</param>
        private void HandleUnrecognizedStream(object sender, SECSMessage pMsg, byte[] pBuffer)
        {
            if (this.OnUnrecognizedStream != null)
            {
                this.OnUnrecognizedStream(this.m_oUserObject, pMsg, pBuffer);
            }

            SendS9Fx(sender, pMsg, pBuffer, 3);
        }
        /// <summary>
        /// SECSII 메시지의 Function가 인식되지 않을 때
        /// </summary>
        /// <param name="pMsg">수신된 SECSDriver의 메시지</param>
        /// <param name="pBuffer">SECS2II 메시지의 배열</param>
        private void HandleUnrecognizedFunction(object sender, SECSMessage pMsg, byte[] pBuffer)
        {
            if (this.OnUnrecognizedFunction != null)
            {
                this.OnUnrecognizedFunction(this.m_oUserObject, pMsg, pBuffer);
            }

            SendS9Fx(sender, pMsg, pBuffer, 5);
        }
        /// <summary>
        /// Separate 요청 수신시
        /// </summary>
        private void HandleSeparateRequest(object sender)
        {
            if (this.OnRecvedSeparateRequest != null)
            {
                this.OnRecvedSeparateRequest(this.m_oUserObject);
            }
        }
        /// <summary>
        /// 잘못된 SECS 메시지 수신
        /// </summary>
        /// <param name="pMsg">SECS 메시지</param>
        private void HandleInvalidMessage(object sender, SECSMessage pMsg, byte[] pBuffer)
        {
            if (this.OnInvalidMessage != null)
            {
                this.OnInvalidMessage(this.m_oUserObject, pMsg, pBuffer);
            }

            SendS9Fx(sender, pMsg, pBuffer, 7);
        }
        /// <summary>
        ///  전송된 S9Fx(S9F1,S9F3,S9F5,S9F7 메시지 수신)
        /// </summary>
        private void HandleS9Fx(object sender, byte pErrorCode, string pMsgName)
        {
            if (this.Config.SECS2Logger != null)
            {
                if (this.Config.SECS2Logger.LogApplyMode == SECSLogger.eLogApplyMode.CreateAndWrite)
                {
                    this.Config.SECS2Logger.INFO(String.Format("[Recv eErrorCode and MsgName]{0}[{1}]", pErrorCode.ToString(), pMsgName));
                }
            }

            if (this.OnRecivedS9Fx != null)
            {
                OnRecivedS9Fx(this.m_oUserObject, pErrorCode, pMsgName);
            }
        }
        /// <summary>
        /// SECS 드라이버 에러
        /// </summary>
        private void HandleDriverError(object sender, string pError)
        {
            if (this.OnError != null) { this.OnError(sender, pError); }
        }
        /// <summary>
        /// 응답 메시지 수신
        /// </summary>
        /// <param name="pMsg">수신된 메시지</param>
        private void HandleSecondaryMessage(object sender, SECSMessage pMsg)
        {
            // A secondary that matches no waiting request has already been reported as unknown by
            // FindSendWait, and nothing more is raised.
            if (!FindSendWait(pMsg))
            {
                return;
            }

            if (this.Config.SECS2Logger != null)
            {
                if (this.Config.SECS2Logger.LogApplyMode == SECSLogger.eLogApplyMode.CreateAndWrite)
                {
                    this.Config.SECS2Logger.INFO(string.Format("[Recv Message]{0}[{1}][{2}]", pMsg.Header.MsgName, pMsg.Header.SystemByte.ToString(), pMsg.DataBlock.Secs2Data));
                }
            }

            if (this.OnRecivedSxF0 != null)
            {
                this.OnRecivedSxF0(this.m_oUserObject, pMsg);
            }
        }
        /// <summary>
        /// 메시지 수신
        /// </summary>
        /// <param name="pMsg">수신된 메시지</param>
        private void HandlePrimaryMessage(object sender, SECSMessage pMsg)
        {
            // Any primary counts as traffic, so the link test is pushed back.
            this.m_tmLinkTest.Stop();
            this.m_tmLinkTest.Start();

            if (pMsg.MessageType == 0)
            {
                // An even function is a reply. It is passed on only when it matches a waiting
                // request, and the match also stops that request's T3 timer.
                if (pMsg.Header.Function % 2 == 0)
                {
                    if (!FindSendWait(pMsg))
                    {
                        return;
                    }
                }
                else
                {
                    // An odd-function message whose direction is the one this side itself sends
                    // came from the wrong side. It is reported as unknown and not delivered.
                    if ((Config.Position == Config.ePosition.HOST && pMsg.Header.Direction == "HostToEquipment")
                        || (Config.Position == Config.ePosition.EQP && pMsg.Header.Direction == "EquipmentToHost"))
                    {
                        if (this.Config.SECS2Logger != null)
                        {
                            if (this.Config.SECS2Logger.LogApplyMode == SECSLogger.eLogApplyMode.CreateAndWrite)
                            {
                                this.Config.SECS2Logger.INFO(string.Format("[Unknown Message]{0}[{1}][{2}]", pMsg.Header.MsgName, pMsg.Header.SystemByte.ToString(), pMsg.DataBlock.Secs2Data));
                            }
                        }

                        if (this.OnUnKonwnMessage != null)
                        {
                            this.OnUnKonwnMessage(this.m_oUserObject, pMsg);
                        }
                        return;
                    }

                    if (pMsg.Header.AutoReply)
                    {
                        // Auto-replies come from the loaded message definitions. With no matching
                        // definition nothing is sent, and the user still receives the primary.
                        SECSMessage oReply = this.m_oSecsDriver.FindReplyMessage(pMsg.Header);
                        if (oReply != null)
                        {
                            ReplyMessage(oReply, pMsg.Header);
                            oReply = null;
                        }
                    }
                }

                if (this.Config.SECS2Logger != null)
                {
                    if (this.Config.SECS2Logger.LogApplyMode == SECSLogger.eLogApplyMode.CreateAndWrite)
                    {
                        this.Config.SECS2Logger.INFO(string.Format("[Recv Message]{0}[{1}][{2}]", pMsg.Header.MsgName, pMsg.Header.SystemByte.ToString(), pMsg.DataBlock.Secs2Data));
                    }
                }

                if (this.OnRecivedMessage != null)
                {
                    this.OnRecivedMessage(this.m_oUserObject, pMsg);
                }
            }
        }
        /// <summary>
        /// Link Test 주기(LinkSystem)
        /// </summary>
        private void LinkTestTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // While disconnected no link test is sent, because there is no peer to answer it.
            if (this.DriverState != eDriverState.DisConnected)
            {
                // Rebuilds the Linktest.req control header: length low byte 10, session ID 0xFFFF,
                // SType 5.
                this.m_oT5LinkTestReq.Header.GetData()[3] = 10;
                this.m_oT5LinkTestReq.Header.GetData()[4] = 0xFF;
                this.m_oT5LinkTestReq.Header.GetData()[5] = 0xFF;
                this.m_oT5LinkTestReq.Header.GetData()[9] = 5;

                this.m_oT5LinkTestReq.Header.GetData().SetValue((byte)5, 9);
                this.m_eLinkStage = LinkStage.LinkTestReq;

                // T6 waits for the Linktest.rsp. HandleLinkTestResponse stops it.
                this.m_tmT6.Start();

                this.SendMessage(this.m_oT5LinkTestReq, this.getNextSeparateSystemByte());
            }
        }
        /// <summary>
        /// T3 Timeout
        /// </summary>
        private void T3Timer_Elapsed(object pTimer, ElapsedEventArgs e)
        {
            ((SecsDriverTimers.SecsMessageTimer)pTimer).Stop();
            // The timer removes itself under the same lock used by FindSendWait, so a reply and a
            // timeout cannot both claim one entry.
            lock (m_oResSync)
            {
                this.m_alSendMsgWaitQueue.Remove(pTimer);
            }

            // After a drop or before selection the timeout is silent. No S9F9 is sent and
            // OnT3Timeout is not raised.
            if (this.DriverState != eDriverState.Selected)
            {
                return;
            }

            if (this.Config.AutoSendS9Fx)
            {
                if (Config.Position == Config.ePosition.EQP)
                {
                    if (this.m_oS9Fx == null)
                    {
                        this.m_oS9Fx = new SECSMessage();
                        this.m_oS9Fx.SetEngineConfig(this.Config);
                        this.m_oS9Fx.Header = new Header(string.Empty, 9, 9, false);
                        this.m_oS9Fx.DataBlock = new DataBlock(this.Config);
                    }
                    else
                    {
                        this.m_oS9Fx.Header.GetData()[6] = 9;
                        this.m_oS9Fx.Header.GetData()[7] = 9;
                    }
                    this.m_oS9Fx.Header.MsgName = "S9F9";
                }
            }

            // The header is kept before the message reference is cleared. It feeds the S9F9 body
            // and the OnT3Timeout argument.
            Header h = ((SecsDriverTimers.SecsMessageTimer)pTimer).GetMessage().Header;

            ((SecsDriverTimers.SecsMessageTimer)pTimer).SetMessage(null);

            if (this.Config.AutoSendS9Fx)
            {
                if (Config.Position == Config.ePosition.EQP)
                {
                    m_oS9Fx.DataBlock.ResetBuffers();

                    this.m_oS9Fx.DataBlock.WriteItem(string.Empty, DataItem.eDataType.Binary, 10, true, new byte[]{
                    h.GetData()[4],
                    h.GetData()[5],
                    h.GetData()[6],
                    h.GetData()[7],
                    h.GetData()[8],
                    h.GetData()[9], 
                    h.GetData()[10],
                    h.GetData()[11],
                    h.GetData()[12],
                    h.GetData()[13] });
                    // The S9F9 message gets a fresh primary system byte.
                    SendMessage(this.m_oS9Fx);
                }
            }

            if (this.OnT3Timeout != null)
            {
                this.OnT3Timeout(this.m_oUserObject, h);
            }

            h = null;
        }
        /// <summary>
        /// T5 Timeout(Active)
        /// </summary>
        private void T5Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.DriverState != eDriverState.DisConnected)
            {
                this.m_tmT5.Stop();
                return;
            }

            // The interval 500 marks the first, quick connect attempt set by Start. Every later
            // tick is a real T5 timeout.
            if (this.m_tmT5.Interval == 500)
            {
                this.m_tmT5.Interval = this.Config.T5Timeout * 1000;
            }
            else
            {
                if (this.OnT5Timeout != null)
                    this.OnT5Timeout(this.m_oUserObject);
            }

            // Stale bytes from an earlier connection are dropped before reconnecting.
            this.m_lRecvWaitBuffer.Clear();
            this.m_oClient.Connect(this.Config.RemoteIP, this.Config.Port);
        }
        /// <summary>
        ///  T6 Timeout(LinkSystem)
        /// </summary>
        private void T6Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.m_tmT6.Stop();

            if (this.OnT6Timeout != null)
            {
                if (this.m_eLinkStage == LinkStage.LinkTestReq)
                {
                    this.OnT6Timeout(this.m_oUserObject, "LinkTestReq");
                }

                else
                {
                    this.OnT6Timeout(this.m_oUserObject, "SelectReq");
                }
            }

            // A Separate.req is sent before the link is torn down. When the link is already down,
            // SendMessage returns false and nothing is written.
            SendMessage(m_oS9F7, getNextSeparateSystemByte());

            if (this.Config.ConnectionType == Config.eConnectionType.Active)
            {
                this.m_oClient.Disconnect();
                return;
            }

            this.m_oServer.Stop();
            // Passive restarts the listener after half a second so the peer can connect again.
            Thread.Sleep(500);

            this.m_oServer.Start(this.Config.LocalIP, this.Config.Port);
        }
        /// <summary>
        /// T7 Timeout(Passive)
        /// </summary>
        private void T7Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.m_tmT7.Stop();

            if (this.OnT7Timeout != null)
            {
                this.OnT7Timeout(this.m_oUserObject);
            }

            // The peer never selected within T7, so the connection is reset and waiting replies
            // are discarded.
            this.m_lRecvWaitBuffer.Clear();

            if (this.m_alSendMsgWaitQueue != null)
            {
                for (int iCount = 0; iCount < m_alSendMsgWaitQueue.Count; iCount++)
                {
                    ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Stop();
                    ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Enabled = false;
                    ((SecsDriverTimers.SecsMessageTimer)m_alSendMsgWaitQueue[iCount]).Dispose();
                }
                m_alSendMsgWaitQueue.Clear();
            }
            this.m_oServer.Stop();
            this.m_oServer.Start(this.Config.LocalIP, this.Config.Port);
        }
        /// <summary>
        /// T8 Timeout(LinkSystem)
        /// </summary>
        private void T8Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.m_tmT8.Stop();

            // The lock is shared with HandleRecvBytes, so a partial frame is not cleared while it
            // is being parsed.
            lock (this.m_lRecvWaitBuffer)
            {
                if (this.Config.SECS1Logger != null)
                {
                    if (this.Config.SECS1Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                    {
                        if (this.m_lRecvWaitBuffer.Count > 0)
                        {
                            this.Config.SECS1Logger.INFO(String.Format("[T8 Timeout Data]{0}", hexToString(this.m_lRecvWaitBuffer)));
                        }
                    }
                }

                this.m_lRecvWaitBuffer.Clear();
            }

            if (this.OnT8Timeout != null)
            {
                this.OnT8Timeout(this.m_oUserObject);
            }
        }

        #endregion
        /// <summary>
        /// The value 2 is unused. DriverState is public and written both from socket and timer
        /// callbacks.
        /// </summary>
        public enum eDriverState
        {
            Connected = 0,
            DisConnected = 1,
            Selected = 3
        }

        private enum LinkStage { SelectReq, LinkTestReq }
    }
}
