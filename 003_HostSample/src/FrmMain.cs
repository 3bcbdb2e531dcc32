/*
 * Hosts a SECS engine in a window that logs its traffic and can send test messages. The
 * constructor loads Config.xml, builds the engine from its root element, subscribes a handler to
 * each engine event and then starts it. Each handler formats the message header and SECS-II text
 * into one line and passes it to AddLog; the AreYouThere handler also sends an IAmHere reply. The
 * buttons send AreYouThere or fill and send the shared S2F1 object, and a timer can repeat the
 * S2F1 send at the interval typed in txtInterval. AddLog is the single path into the log box and
 * accepts calls from any thread.
 */
using System;
using System.Timers;
using System.IO;
using System.Windows.Forms;

using Basis;
using WELVOBEX.Framework.BasisSECSDriver;
using WELVOBEX.Framework.BasisSECSDriver.Data;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct;
using DataEntity = WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity;

namespace Host_Sample
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Stays null if loading Config.xml or building the engine throws; each later button click
        /// then throws NullReferenceException, which its own catch block writes to the log.
        /// </summary>
        private SECSEngine mSECS;
        /// <summary>
        /// Created on the first successful Start click and reused after that. It is null until
        /// then.
        /// </summary>
        private System.Timers.Timer mTmrAutoSend = null;

        #region 構造函數
        public FrmMain()
        {
            // Must run first, because it creates the controls that the lines below use.
            InitializeComponent();

            // The window title is the executable's file name with ".exe" removed, so
            // "Host_Sample.exe" becomes "Host_Sample".
            this.Text = new FileInfo(Application.ExecutablePath).Name.Replace(".exe", "");

            txtLog.Clear();
            btnS1F1.Click += new EventHandler(btnS1F1_Click);
            btnS2F1.Click += new EventHandler(btnS2F1_Click);
            btnExit.Click += new EventHandler(btnExit_Click);

            // A failure while loading the file, building the engine or starting it is shown in a
            // message box and logged. The form still opens, and any handlers attached before the
            // failure stay attached.
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // The path is relative, so it resolves against the process's current directory,
                // which need not be the executable's folder.
                xmlDoc.Load("Config.xml");
                mSECS = new SECSEngine(xmlDoc.DocumentElement);

                
                // Subscribing before Start means a handler is already in place for any event the
                // engine raises once it is running.
                mSECS.OnConnected += new StateChangeEventHandler(mSECS_OnConnected);
                mSECS.OnDisConnected +=new StateChangeEventHandler(mSECS_OnDisConnected);
                mSECS.OnSelected+=new StateChangeEventHandler(mSECS_OnSelected);
                mSECS.OnRecivedS9Fx +=new RecivedS9FxEventHandler(mSECS_OnRecivedS9Fx);
                mSECS.OnRecvedSeparateRequest +=new StateChangeEventHandler(mSECS_OnRecvedSeparateRequest);
                mSECS.OnError +=new WELVOBEX.Framework.BasisSECSDriver.ErrorEventHandler(mSECS_OnError);
                mSECS.OnInvalidMessage +=new InvalidMessageEventHandler(mSECS_OnInvalidMessage);
                mSECS.OnUnKonwnMessage +=new MessageEventHandler(mSECS_OnUnKonwnMessage);
                mSECS.OnUnrecognizedDeviceID +=new UnrecognizedEventHandler(mSECS_OnUnrecognizedDeviceID);
                mSECS.OnUnrecognizedFunction +=new UnrecognizedEventHandler(mSECS_OnUnrecognizedFunction);
                mSECS.OnUnrecognizedStream +=new UnrecognizedEventHandler(mSECS_OnUnrecognizedStream);
                mSECS.OnT3Timeout +=new T3TimeoutEventHandler(mSECS_OnT3Timeout);
                mSECS.OnT5Timeout +=new TimeoutEventHandler(mSECS_OnT5Timeout);
                mSECS.OnT6Timeout +=new T6TimeoutEventHandler(mSECS_OnT6Timeout);
                mSECS.OnT7Timeout +=new TimeoutEventHandler(mSECS_OnT7Timeout);
                mSECS.OnT8Timeout +=new TimeoutEventHandler(mSECS_OnT8Timeout);
                mSECS.OnSendedMessage +=new MessageEventHandler(mSECS_OnSendedMessage);
                mSECS.OnAreYouThere +=new MessageEventHandler(mSECS_OnAreYouThere);
                mSECS.OnOnLineData +=new MessageEventHandler(mSECS_OnOnLineData);
                mSECS.OnS2F2 +=new MessageEventHandler(mSECS_OnS2F2);
                mSECS.OnRecivedSxF0 +=new MessageEventHandler(mSECS_OnRecivedSxF0);

                // Called only after every handler is attached.
                mSECS.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddLog(@"[ERROR] DESC=" + ex.Message);
            }

            // Wired outside the try, so the auto-send button stays attached even when the engine
            // failed to start.
            btnAutoSend.Click += new EventHandler(btnAutoSend_Click);
        }
        #endregion

        #region mSECS_OnRecivedSxF0
        void mSECS_OnRecivedSxF0(object sender, SECSMessage pMsg)
        {
            // A received entry holds the message name and system byte, then the data block's
            // SECS-II text on its own line. The S2F2, online-data and AreYouThere handlers use the
            // same format.
            AddLog(@"[RECV] " + pMsg.Header.MsgName + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnS2F2
        void mSECS_OnS2F2(object sender, SECSMessage pMsg)
        {
            AddLog(@"[RECV] " + pMsg.Header.MsgName + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnOnLineData
        void mSECS_OnOnLineData(object sender, SECSMessage pMsg)
        {
            AddLog(@"[RECV] " + pMsg.Header.MsgName + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnAreYouThere
        void mSECS_OnAreYouThere(object sender, SECSMessage pMsg)
        {
            AddLog(@"[RECV] " + pMsg.Header.MsgName + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);

            try
            {
                // The received header is passed to Reply because a SECS reply carries the system
                // bytes of its request. A failed reply is only logged and is not retried.
                mSECS.IAmHere.Reply(pMsg.Header);
            }
            catch (Exception ex)
            {
                AddLog(@"[ERROR] mSECS_OnAreYouThere DESC=" + ex.Message);
            }
        }
        #endregion
        #region mSECS_OnSendedMessage
        void mSECS_OnSendedMessage(object sender, SECSMessage pMsg)
        {
            // The name is built from the Stream and Function numbers instead of MsgName, so stream
            // 2 and function 1 give "S2F1".
            AddLog(@"[SEND] " + @"S" + pMsg.Header.Stream + @"F" + pMsg.Header.Function + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnT8Timeout
        void mSECS_OnT8Timeout(object sender)
        {
            // T5, T6, T7 and T8 timeouts are logged as warnings. Only T6 comes with a description.
            AddLog(@"[WARN] T8Timeout");
        }
        #endregion
        #region mSECS_OnT7Timeout
        void mSECS_OnT7Timeout(object sender)
        {
            AddLog(@"[WARN] T7Timeout");
        }
        #endregion
        #region mSECS_OnT6Timeout
        void mSECS_OnT6Timeout(object sender, string pDesc)
        {
            AddLog(@"[WARN] T6Timeout - " + pDesc);
        }
        #endregion
        #region mSECS_OnT5Timeout
        void mSECS_OnT5Timeout(object sender)
        {
            AddLog(@"[WARN] T5Timeout");
        }
        #endregion
        #region mSECS_OnT3Timeout
        void mSECS_OnT3Timeout(object sender, Header pHeader)
        {
            // T3 is the reply timeout. It carries the header of the unanswered request, so the log
            // names that request's stream, function and system byte.
            AddLog(@"[ERROR] T3Timeout " + @"S" + pHeader.Stream + @"F" + pHeader.Function + @" Systembyte=" + pHeader.SystemByte.ToString());
        }
        #endregion
        #region mSECS_OnUnrecognizedStream
        void mSECS_OnUnrecognizedStream(object sender, SECSMessage pMsg, Byte[] pData)
        {
            // The raw pData bytes are not logged; only the parsed header and SECS-II text are. The
            // device-ID, function, unknown and invalid handlers below do the same.
            AddLog(@"[ERROR] UnrecognizedStream " + @"S" + pMsg.Header.Stream + @"F" + pMsg.Header.Function + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnUnrecognizedFunction
        void mSECS_OnUnrecognizedFunction(object sender, SECSMessage pMsg, Byte[] pData)
        {
            AddLog(@"[ERROR] UnrecognizedFunction " + @"S" + pMsg.Header.Stream + @"F" + pMsg.Header.Function + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnUnrecognizedDeviceID
        void mSECS_OnUnrecognizedDeviceID(object sender, SECSMessage pMsg, Byte[] pData)
        {
            AddLog(@"[ERROR] UnrecognizedDeviceID " + @"S" + pMsg.Header.Stream + @"F" + pMsg.Header.Function + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnUnKonwnMessage
        void mSECS_OnUnKonwnMessage(object sender, SECSMessage pMsg)
        {
            AddLog(@"[ERROR] UnKonwnMessage " + @"S" + pMsg.Header.Stream + @"F" + pMsg.Header.Function + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnInvalidMessage
        void mSECS_OnInvalidMessage(object sender, SECSMessage pMsg, Byte[] pData)
        {
            AddLog(@"[ERROR] InvalidMessage " + @"S" + pMsg.Header.Stream + @"F" + pMsg.Header.Function + @" Systembyte=" + pMsg.Header.SystemByte.ToString() + Environment.NewLine + pMsg.DataBlock.Secs2Data);
        }
        #endregion
        #region mSECS_OnError
        void mSECS_OnError(object sender, string pErrDesc)
        {
            // The engine's error text is logged as it stands.
            AddLog(@"[ERROR] " + pErrDesc);
        }
        #endregion
        #region mSECS_OnRecvedSeparateRequest
        void mSECS_OnRecvedSeparateRequest(object sender)
        {
            AddLog(@"[RECV] SeparateRequest");
        }
        #endregion
        #region mSECS_OnRecivedS9Fx
        void mSECS_OnRecivedS9Fx(object sender, byte pS9Function,string pSrcData)
        {
            // The function byte is appended straight after "S9", so function 7 is logged as "S97",
            // followed by the engine's source text.
            AddLog(@"[RECV] " + @"S9" + pS9Function + Environment.NewLine + pSrcData);
        }
        #endregion
        #region mSECS_OnSelected
        void mSECS_OnSelected(object sender)
        {
            // Connection state changes are logged at INFO level with no further action.
            AddLog(@"[INFO] SELECTED");
        }
        #endregion
        #region mSECS_OnDisConnected
        void mSECS_OnDisConnected(object sender)
        {
            AddLog(@"[INFO] DISCONNECTED");
        }
        #endregion
        #region mSECS_OnConnected
        void mSECS_OnConnected(object sender)
        {
            AddLog(@"[INFO] CONNECTED");
        }
        #endregion

        #region 自動發送 Event
        private void btnAutoSend_Click(object sender, EventArgs e)
        {
            // The button caption holds the on/off state. "Start" means auto-send is off, and the
            // Elapsed handler reads the same caption.
            if(btnAutoSend.Text=="Start")
            {
                try
                {
                    if (mTmrAutoSend == null)
                    {
                        // System.Timers.Timer takes milliseconds. The text must parse as an Int32
                        // above zero, or Convert or the timer throws, and auto-send stays off.
                        mTmrAutoSend = new System.Timers.Timer(Convert.ToInt32(txtInterval.Text));
                        // Elapsed runs on the window's thread, one at a time with the S2F1 button,
                        // as both fill and send the same S2F1 object.
                        mTmrAutoSend.SynchronizingObject = this;
                        mTmrAutoSend.Elapsed += new System.Timers.ElapsedEventHandler(mTmrAutoSend_Elapsed);
                    }
                    else
                    {
                        // The reused timer is stopped, given the newly typed interval, and then
                        // restarted below.
                        mTmrAutoSend.Stop();
                        mTmrAutoSend.Interval = Convert.ToInt32(txtInterval.Text);
                    }
                    // Runs only after the interval text has been converted. With bad input the
                    // caption stays "Start" and the error is logged.
                    btnAutoSend.Text = "Stop";
                    mTmrAutoSend.Start();
                }
                catch (Exception ex)
                {
                    AddLog(@"[ERROR] btnAutoSend_Click DESC=" + ex.Message);
                }
            }
            else
            {
                // The caption is reset before the timer stops, so a tick that is already queued
                // sees "Start" and returns without restarting.
                btnAutoSend.Text = "Start";

                if (mTmrAutoSend != null)
                {
                    mTmrAutoSend.Stop();
                }
            }
        }

        /// <summary>
        /// Runs on the window's thread. Stopping the timer around the send keeps ticks from
        /// overlapping, so each send starts one interval after the previous one finished. The
        /// sender and args are null, which btnS2F1_Click never reads. The timer starts again only
        /// while auto-send is on, so a tick already queued when Stop is clicked does not restart it.
        /// </summary>
        void mTmrAutoSend_Elapsed(object sender, ElapsedEventArgs e)
        {
            mTmrAutoSend.Stop();
            btnS2F1_Click(null, null);
            if (btnAutoSend.Text == "Stop")
            {
                mTmrAutoSend.Start();
            }
        }
        #endregion
        #region Button Event

        #region btnS2F1_Click
        /// <summary>
        /// Fills the engine's one S2F1 object in place and sends it, so every send overwrites the
        /// values left by the last one.
        /// </summary>
        void btnS2F1_Click(object sender, EventArgs e)
        {
            try
            {
                // The loop reads its bound back from L_FIX_Length, so with 1 set here it runs
                // once, for index 0.
                mSECS.S2F1.L_INFO.L_FIX_Length = 1;
                for (int i = 0; i < mSECS.S2F1.L_INFO.L_FIX_Length; i++)
                {
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_ASC = "BASISSECS";
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_BIN = 0x01;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_BOOL = new bool[] { true, false };
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_F4 = (float)2.2;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_F8 = 257.2;
                    // F_I1 is written by index and not replaced, so it depends on the array the
                    // object already holds having at least two entries. If it does not, the
                    // exception is logged and nothing is sent.
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_I1[0] = -1;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_I1[1] = -1;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_I2 = -100;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_I4 = -500;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_I8 = -1000;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_U1 = 10;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_U2 = 100;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_U4 = 500;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_U8 = 1000;

                    // The type and value of F_ANY are set as a pair: Ascii with a string here,
                    // Binary with a byte array in the variable block below.
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_ANY_Type = DataEntity.DataItem.eDataType.Ascii;
                    mSECS.S2F1.L_INFO.L_FIX[i].L_FIX_INFO.F_ANY = "A";        
                }
                // The variable-length block likewise gets exactly one entry, index 0.
                mSECS.S2F1.L_INFO.L_VAR_Length = 1;
                for (int i = 0; i < mSECS.S2F1.L_INFO.L_VAR_Length; i++)
                {
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_ASC = "BASISSECS";
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_BIN = new byte[] { 0x01, 0x02 };
                    // Some arrays get a _Length and then have their elements written by index; for
                    // example, F_F4_Length = 2 and then indices 0 and 1 are filled. Others, from
                    // F_I2 to F_U8 and F_BIN, are replaced by new arrays.
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_BOOL_Length = 2;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_BOOL[0] = false;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_BOOL[1] = true;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_F4_Length = 2;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_F4[0] = (float)2.2;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_F4[1] = (float)3.3;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_F8_Length = 1;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_F8[0] = 30.3;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_I1_Length = 1;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_I1[0] = -2;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_I2 = new short[] {-10};
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_I4 = new int[] {-100};
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_I8 = new long[] {-1000};
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_U1 = new byte[] {10};
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_U2 = new ushort[] {100};
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_U4 = new uint[] {200};
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_U8 = new ulong[] {1000};

                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type = DataEntity.DataItem.eDataType.Binary;
                    mSECS.S2F1.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY = new Byte[] { 10, 20 }; 
                }
                // Sends the message. If this call or any setter above throws, the error is logged
                // and the method returns normally, so the timer path still reaches its restart
                // check.
                mSECS.S2F1.Request();
            }
            catch (Exception ex)
            {
                AddLog(@"[ERROR] btnS2F1_Click DESC=" + ex.Message);
            }
        }
        #endregion
        #region btnS1F1_Click
        void btnS1F1_Click(object sender, EventArgs e)
        {
            try
            {
                // Sends the AreYouThere request, and its failure is logged in the same way as
                // S2F1.
                mSECS.AreYouThere.Request();
            }
            catch (Exception ex)
            {
                AddLog(@"[ERROR] btnS1F1_Click DESC=" + ex.Message);
            }
        }
        #endregion
        #region btnExit_Click
        void btnExit_Click(object sender, EventArgs e)
        {
            // Ends the message loop that Program.Main started with Application.Run.
            Application.Exit();
        }
        #endregion

        #endregion
        #region AddLog
        private void AddLog(string pLog)
        {
            // Any exception is swallowed, such as Invoke failing once the window is gone, so
            // logging never throws back into the engine or into a button handler.
            try
            {
                // Engine events can arrive on other threads. Invoke runs the append on the
                // window's thread and blocks the caller until it finishes.
                if (txtLog.InvokeRequired)
                {
                    txtLog.Invoke(new MethodInvoker(delegate
                    {
                        // When the text passes 30000 characters the whole log is cleared before
                        // the append, so the box holds at most about 30000 characters plus one
                        // entry.
                        if (txtLog.Text.Length > 30000)
                        {
                            txtLog.Clear();
                        }

                        // Each entry is a timestamp to the millisecond, a space, the text and a
                        // line break.
                        txtLog.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + @" " + pLog + Environment.NewLine);
                    }));
                }
                else
                {
                    // The same trim-and-append steps, run directly because the caller is already
                    // on the window's thread.
                    if (txtLog.Text.Length > 30000)
                    {
                        txtLog.Clear();
                    }

                    txtLog.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + @" " + pLog + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
