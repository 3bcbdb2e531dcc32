using System;
using System.Xml;
using WELVOBEX.Framework.BasisSECSDriver;  
using WELVOBEX.Framework.BasisSECSDriver.Data;

namespace Basis
{
    /// <summary>
    /// This is use for semiconductor eqipment
    /// </summary>
    public partial class SECSEngine
    {
        /// <summary>
        /// Triggered Event after received data with a function code is 9. The data will be processed by the system automatically. This event is only used for user make sure the data is received.
        /// </summary>
        public event RecivedS9FxEventHandler OnRecivedS9Fx;
        /// <summary>
        /// Triggered Event after the host or equipment send out a data which causes the system to send out automatically.
        /// </summary>
        public event MessageEventHandler OnSendedMessage;
        /// <summary>
        /// Triggered Event after the host or equipment received the data which not processed by the system automatically.
        /// </summary>
        public event MessageEventHandler OnRecivedMessage;
        /// <summary>
        /// Triggered Event after host or equipment received the remote reject data. This event is only used for user confirm the data received failed
        /// </summary>
        public event MessageEventHandler OnRecivedSxF0;
        #region  Received HSMS message is AreYouThere
        /// <summary>
        /// Triggered Event after host or equipment received the AreYouThere message
        /// </summary>
        public event MessageEventHandler OnAreYouThere;
        #endregion #Received HSMS message is AreYouThere
        #region Received HSMS message is OnLineData
        /// <summary>
        /// Triggered Event after host or equipment receiveed the OnLinData message
        /// </summary>
        public event MessageEventHandler OnOnLineData;
        #endregion #Received HSMS message is OnLineData
        #region Received HSMS message is IAmHere        
        /// <summary>
        /// Triggered Event after the equipment received the IAmHere message
        /// </summary>
        public event MessageEventHandler OnIAmHere;        
        #endregion #Received HSMS message is IAmHere
        #region Received SECS HSMS message is S2F1
        /// <summary>
        /// Triggered Event after the equipment received the S2F1 message
        /// </summary>
        public event MessageEventHandler OnS2F1;
        #endregion #Received HSMS message is S2F1
        #region Received SECS HSMS message is S2F2
        /// <summary>
        /// Triggered Event after the equipment received the S2F2 message
        /// </summary>
        public event MessageEventHandler OnS2F2;
        #endregion
        /// <summary>
        /// Triggered Event after platform received data from remote is analysised and not match the rule
        /// </summary>
        public event InvalidMessageEventHandler OnInvalidMessage;
        /// <summary>
        /// Triggered Event after when a incompatible message is received
        /// </summary>
        public event MessageEventHandler OnUnKonwnMessage;
        /// <summary>
        /// Triggered Event after get something wrong
        /// </summary>
        public event ErrorEventHandler OnError;
        /// <summary>
        /// Triggered Event after the SessionID from received header is not match all setting values
        /// </summary>
        public event UnrecognizedEventHandler OnUnrecognizedDeviceID;
        /// <summary>
        /// Triggered Event after the Function Code from received header is not in 1 to 127
        /// </summary>
        public event UnrecognizedEventHandler OnUnrecognizedFunction;
        /// <summary>
        /// Triggered Event after cannot find a message with matched Stream and Function
        /// </summary>
        public event UnrecognizedEventHandler OnUnrecognizedStream;
        /// <summary>
        /// Triggered Event after a timeover with response for request which is out of T3
        /// </summary>
        public event T3TimeoutEventHandler OnT3Timeout;
        /// <summary>
        /// Triggered Event after a timeover for response which is out of T6
        /// </summary>
        public event T6TimeoutEventHandler OnT6Timeout;
        /// <summary>
        /// Triggered Event after a timeover when recived a Separate request which is out of T5
        /// </summary>
        public event TimeoutEventHandler OnT5Timeout;
        /// <summary>
        /// Triggered Event after a timeover which have not received any data in T7 time after a tcp connected successfully
        /// </summary>
        public event TimeoutEventHandler OnT7Timeout;
        /// <summary>
        /// Triggered Event when a character lasted over time T8.
        /// </summary>
        public event TimeoutEventHandler OnT8Timeout;
        /// <summary>
        /// Triggered Event after entering the select state
        /// </summary>
        public event StateChangeEventHandler OnSelected;
        /// <summary>
        /// Triggered Event after the TCP is connected successfully
        /// </summary>
        public event StateChangeEventHandler OnConnected;
        /// <summary>
        /// Triggered Event after the TCP is disconnected successfull
        /// </summary>
        public event StateChangeEventHandler OnDisConnected;
        /// <summary>
        /// Triggered Event after received the separate request
        /// </summary>
        public event StateChangeEventHandler OnRecvedSeparateRequest;

        private Engine mEngine;
        private string mName = string.Empty;

        /// <summary>
        /// Create a new instance of SECSEngine with empty configuration
        /// </summary>
        public SECSEngine()
        {
            // The engine starts with no configuration here, so Config has to be set before Start.
            mEngine = new Engine();
            Initial();
        }

        /// <summary>
        /// Create a instance SECS Engine with assigned configuratin 
        /// </summary>
        /// <param name="pPropertyNode">xml configuration</param>
        public SECSEngine(XmlNode pPropertyNode)
        {
            try
            {
                // If the engine cannot be built from the node, the exception propagates and
                // Initial never runs. No half-wired instance is returned.
                mEngine = new Engine(pPropertyNode);                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // This is reached only when the engine was created successfully.
            Initial();
        }

        /// <summary>
        /// Create a instance SECS Engine with sepcfied xml file
        /// </summary>
        /// <param name="pPropertyFile">xml configuration file</param>
        public SECSEngine(String pPropertyFile)
        {
            try
            {
                // If the file cannot be loaded, construction fails here before any handlers are
                // attached.
                mEngine = new Engine(pPropertyFile);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            Initial();
        }

        /// <summary>
        /// Destroy a instance SECS Engine
        /// </summary>
        ~SECSEngine()
        {
            // Runs on the finalizer thread at an unpredictable time, so Stop can be called twice:
            // once by the owner and once here.
            Stop();
        }

        /// <summary>
        /// Get or Set the configuration for SECS Connection
        /// </summary>
        public Config Config
        {
            // The configuration lives only in the engine. This property keeps no copy, so reads
            // always reflect the engine's current value.
            get { return mEngine.Config; }
            set { mEngine.Config = value; }
        }

        /// <summary>
        /// your object name
        /// </summary>
        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// send a primary data to host and wait for timeout after digging
        /// </summary>
        /// <param name="pMsg">Prmary Message</param>
        /// <returns>执行结果</returns>
        public Boolean SendMessage(SECSMessage pMsg)
        {
            // The engine's result is returned as is. A false value is not turned into an exception
            // or an OnError call here.
            return mEngine.SendMessage(pMsg);
        }

        /// <summary>
        /// Reply a Message
        /// </summary>
        /// <param name="pMsg">Reply Message</param>
        /// <param name="pPrimaryHeader">Header for Primary Message</param>        
        /// <returns></returns>
        public Boolean ReplyMessage(SECSMessage pMsg , WELVOBEX.Framework.BasisSECSDriver.Data.Struct.Header pPrimaryHeader)
        {
            // pPrimaryHeader must be the header of the request being answered, because the reply
            // is matched to it.
            return mEngine.ReplyMessage(pMsg , pPrimaryHeader);
        }

        /// <summary>
        /// Send Sxx/F0
        /// </summary>
        /// <param name="pStream">Stream</param>
        /// <param name="pPrimaryHeader">Header for primary Message</param>
        /// <returns></returns>        
        public Boolean ReplySxF0 (byte pStream , WELVOBEX.Framework.BasisSECSDriver.Data.Struct.Header pPrimaryHeader)
        {
            // This sends function 0 on the given stream, answering the request identified by
            // pPrimaryHeader.
            return mEngine.ReplySxF0(pStream , pPrimaryHeader);
        }

        /// <summary>
        /// return DriverState
        /// </summary>
        public Engine.eDriverState DriverState
        {
            // This is read directly from the engine each time and is never cached.
            get { return mEngine.DriverState; }
        }

        /// <summary>
        /// Activated the SECS connection
        /// </summary>
        /// <returns></returns>
        public Boolean Start()
        {
            try
            {                
                // The wrapper passes itself to the engine. The engine therefore holds a reference
                // to this object for as long as the link runs.
                return mEngine.Start(this);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inactivated the SECS connection
        /// </summary>
        public void Stop()
        {            
            // The null check matters because the finalizer also calls Stop, and it can run on an
            // object whose constructor threw before mEngine was assigned.
            if (mEngine != null)
            {                 
                mEngine.Stop();
            }            
        }

        /// <summary>
        /// This must be called exactly once per constructor, after mEngine is assigned. A second
        /// call would subscribe each handler again, and every event would be raised twice.
        /// </summary>
        private void Initial()
        {
            // Every engine event is forwarded to the public event of the same name. The sender
            // from the engine is passed on unchanged and is not replaced with this wrapper.
            mEngine.OnRecivedMessage += new MessageEventHandler(mEngine_OnRecivedMessage);
            mEngine.OnRecivedSxF0 += new MessageEventHandler(mEngine_OnRecivedSxF0);
            mEngine.OnRecivedS9Fx += new RecivedS9FxEventHandler(mEngine_OnRecivedS9Fx);
            mEngine.OnSendedMessage += new MessageEventHandler(mEngine_OnSendedMessage);
            mEngine.OnInvalidMessage += new InvalidMessageEventHandler(mEngine_OnInvalidMessage);
            mEngine.OnUnKonwnMessage += new MessageEventHandler(mEngine_OnUnKonwnMessage);
            mEngine.OnUnrecognizedDeviceID += new UnrecognizedEventHandler(mEngine_OnUnrecognizedDeviceID);
            mEngine.OnUnrecognizedFunction += new UnrecognizedEventHandler(mEngine_OnUnrecognizedFunction);
            mEngine.OnUnrecognizedStream += new UnrecognizedEventHandler(mEngine_OnUnrecognizedStream);
            mEngine.OnT3Timeout += new T3TimeoutEventHandler(mEngine_OnT3Timeout);
            mEngine.OnT5Timeout += new TimeoutEventHandler(mEngine_OnT5Timeout);
            mEngine.OnT6Timeout += new T6TimeoutEventHandler(mEngine_OnT6Timeout);
            mEngine.OnT7Timeout += new TimeoutEventHandler(mEngine_OnT7Timeout);
            mEngine.OnT8Timeout += new TimeoutEventHandler(mEngine_OnT8Timeout);
            mEngine.OnError += new ErrorEventHandler(mEngine_OnError);
            mEngine.OnConnected += new StateChangeEventHandler(mEngine_OnConnected);
            mEngine.OnDisConnected += new StateChangeEventHandler(mEngine_OnDisConnected); 
            mEngine.OnSelected += new StateChangeEventHandler(mEngine_OnSelected);
            mEngine.OnRecvedSeparateRequest += new StateChangeEventHandler(mEngine_OnRecvedSeparateRequest);

            // The predefined messages are built last, after mEngine exists and its events are
            // wired. Each receives the field by reference, not a copy of the reference.
            mAreYouThere = new clsAreYouThere(ref mEngine);
            mOnLineData = new clsOnLineData(ref mEngine);
            mIAmHere = new clsIAmHere(ref mEngine);
            mS2F1 = new clsS2F1(ref mEngine);
            mS2F2 = new clsS2F2(ref mEngine);                        
        }

        void mEngine_OnSelected(object sender)
        {
            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException. Every forwarder below checks for this.
            if (OnSelected != null)
            {
                OnSelected(sender);
            }
        }

        void mEngine_OnDisConnected(object sender)
        {
            if (OnDisConnected != null)
            {
                OnDisConnected(sender);
            }
        }

        void mEngine_OnConnected(object sender)
        {
            if (OnConnected != null)
            {
                OnConnected(sender);
            }
        }

        void mEngine_OnRecvedSeparateRequest(object sender)
        {
            if (OnRecvedSeparateRequest != null)
            {
                OnRecvedSeparateRequest(sender);
            }
        }

        void mEngine_OnUnKonwnMessage(object sender, SECSMessage pMsg)
        {
            if (OnUnKonwnMessage != null)
            {
                OnUnKonwnMessage(sender, pMsg);
            }
        }

        /// <summary>
        /// The raw bytes are passed along with the parsed message, so subscribers can inspect data
        /// that failed the rules.
        /// </summary>
        void mEngine_OnInvalidMessage(object sender, SECSMessage pMsg, byte[] pData)
        {
            if (OnInvalidMessage != null)
            {
                OnInvalidMessage(sender, pMsg, pData);
            }
        }

        void mEngine_OnUnrecognizedStream(object sender, SECSMessage pMsg, byte[] pData)
        {
            if (OnUnrecognizedStream != null)
            {
                OnUnrecognizedStream(sender, pMsg, pData);
            }
        }

        void mEngine_OnUnrecognizedFunction(object sender, SECSMessage pMsg, byte[] pData)
        {
            if (OnUnrecognizedFunction != null)
            {
                OnUnrecognizedFunction(sender, pMsg, pData);
            }
        }

        void mEngine_OnUnrecognizedDeviceID(object sender, SECSMessage pMsg, byte[] pData)
        {
            if (OnUnrecognizedDeviceID != null)
            {
                OnUnrecognizedDeviceID(sender, pMsg, pData);
            }
        }

        /// <summary>
        /// The header of the request whose reply did not arrive in time is passed on, so a
        /// subscriber can tell which transaction failed.
        /// </summary>
        void mEngine_OnT3Timeout(object sender, WELVOBEX.Framework.BasisSECSDriver.Data.Struct.Header pHeader)
        {
            if (OnT3Timeout != null)
            {
                OnT3Timeout(sender, pHeader);
            }
        }

        void mEngine_OnT5Timeout(object sender)
        {
            if (OnT5Timeout != null)
            {
                OnT5Timeout(sender);
            }
        }

        void mEngine_OnT6Timeout(object sender, string pDesc)
        {
            if (OnT6Timeout != null)
            {
                OnT6Timeout(sender, pDesc);
            }
        }

        void mEngine_OnT7Timeout(object sender) {
            if (OnT7Timeout != null) { 
                
                OnT7Timeout(sender);
            }
        }

        void mEngine_OnT8Timeout(object sender)
        {   
            if (OnT8Timeout != null){
                OnT8Timeout(sender);
            }
        }

        void mEngine_OnError(object sender, string pErrDesc)
        {
            if (OnError != null)
            {
                OnError(sender, pErrDesc);
            }
        }

        /// <summary>
        /// pS9Function and pSrcData are forwarded as received. The engine has already handled the
        /// S9 message before this is raised.
        /// </summary>
        void mEngine_OnRecivedS9Fx(object sender, byte pS9Function, string pSrcData)
        {   
            if (OnRecivedS9Fx != null)
            {
                OnRecivedS9Fx(sender, pS9Function, pSrcData);
            }
        }

        /// <summary>
        /// This only reports a reject received from the remote side. No reply is sent from here.
        /// </summary>
        void mEngine_OnRecivedSxF0(object sender, SECSMessage pMsg)
        {
            if (OnRecivedSxF0 != null) { 
                OnRecivedSxF0(sender, pMsg);
            }
        }

        void mEngine_OnRecivedMessage(object sender, SECSMessage pMsg)
        {
            if (OnRecivedMessage != null) {                 
                // This is raised for every received message before the name switch, so general
                // handlers always run before the specific event for the same message.
                OnRecivedMessage(sender, pMsg);
            }
            // Dispatch by message name after the general event has fired. The names here are the
            // only ones that refresh a predefined message's header.
            switch (pMsg.Header.MsgName)
            {
                case "AreYouThere":
                    // The SystemByte is copied before the event is raised, so a handler that
                    // answers with the predefined message already holds the incoming request's
                    // transaction number. Moving this below the event would leave that handler
                    // replying with the previous request's number.
                    mAreYouThere.Header.SystemByte = pMsg.Header.SystemByte;
                    if (OnAreYouThere != null)
                    {
                        OnAreYouThere(sender, pMsg);
                    }
                    break;
                case "OnLineData":
                    mOnLineData.Header.SystemByte = pMsg.Header.SystemByte;
                    if (OnOnLineData != null) {
                        OnOnLineData(sender, pMsg);
                    }
                    break;
                case "IAmHere":
                    mIAmHere.Header.SystemByte = pMsg.Header.SystemByte;
                    if (OnIAmHere != null)
                    {
                        OnIAmHere(sender, pMsg);
                    }
                    break;
                case "S2F1":
                    mS2F1.Header.SystemByte = pMsg.Header.SystemByte;
                    if (OnS2F1 != null)
                    {
                        OnS2F1(sender, pMsg);
                    }
                    break;
                case "S2F2":
                    mS2F2.Header.SystemByte = pMsg.Header.SystemByte;
                    if (OnS2F2 != null)
                    {
                        OnS2F2(sender, pMsg);
                    }
                    break;
                // Any other message name leaves the predefined messages untouched and is reported
                // only through OnRecivedMessage.
                default:
                    break;      
            }  
        }
        
        void mEngine_OnSendedMessage(object sender, SECSMessage pMsg)
        {
            if (OnSendedMessage != null)
            {
                OnSendedMessage(sender, pMsg);
            }
        }

        #region predefined

        /// <summary>
        /// return Predefined Message AreYouThere,use the SxF0 to respond.
        /// </summary>
        public clsAreYouThere AreYouThere
        {
            // The instance is the same for the whole lifetime of this object, and its header
            // SystemByte changes with each AreYouThere request received.
            get { return mAreYouThere; }
        }

        /// <summary>
        /// return Predefined Message OnLinData,use the SxF0 to respond.
        /// </summary>
        public clsOnLineData OnLineData
        {
            get { return mOnLineData; }
        }

        /// <summary>
        /// return Predefined Message IAmHere, use the S1F14
        /// </summary>
        public clsIAmHere IAmHere
        {
            // This is refreshed from each received IAmHere message before OnIAmHere is raised.
            get { return mIAmHere; }
        }

        /// <summary>
        /// return Predefined Equipment Constant Request,use the S2F2
        /// </summary>
        public clsS2F1 S2F1
        {
            // Its SystemByte follows the most recent S2F1 received.
            get { return mS2F1; }
        }

        /// <summary>
        /// return Predefined Equipment Constant Data,use the S2F1
        /// </summary>
        public clsS2F2 S2F2  
        {
            // Its SystemByte follows the most recent S2F2 received.
            get { return mS2F2; }
        }

        #endregion
    }
}
