/*
 * Runs a SECS equipment-side test window: the constructor builds a SECSEngine from Config.Xml,
 * subscribes one handler per engine event, and then starts the engine. Incoming messages, sent
 * messages, timeouts and errors each reach a handler, and every handler formats a line and passes
 * it to AddLog. AddLog is the only writer to the shared log text box. It moves writes onto the UI
 * thread when needed and clears the box once it grows past its size limit. Two received messages
 * also get replies: Are You There is answered with OnLineData, and S2F1 is answered with S2F2 and
 * then has its items expanded into the log. The S1F1 button sends an Are You There request through
 * the same engine.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Basis;
using WELVOBEX.Framework.BasisSECSDriver;
using BasisSECSDriver = WELVOBEX.Framework.BasisSECSDriver;
using Data = WELVOBEX.Framework.BasisSECSDriver.Data;

namespace Eqp_Sample
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// The one engine for the form's lifetime. It stays null if the SECSEngine constructor
        /// throws, so later calls through it fail and end up in their handlers' catch blocks.
        /// </summary>
        private SECSEngine mSECS = null;

        /// <summary>
        /// The order of steps matters here. The designer controls must exist before the log is
        /// cleared, and every engine event must have a handler before Start is called.
        /// </summary>
        public FrmMain()
        {
            InitializeComponent();

            // Titles the window after the executable's file name without its extension; for
            // example "Tool.exe" becomes "Tool". Replace is case-sensitive, so a name ending in
            // ".EXE" keeps its extension.
            this.Text = new FileInfo(Application.ExecutablePath).Name.Replace(".exe", "");

            this.txtLog.Clear();

            // Button handlers are attached here in code rather than in the designer file, which
            // sets only layout.
            this.btnS1F1.Click      += new EventHandler(btnS1F1_Click);
            this.btnExit.Click      += new EventHandler(btnExit_Click);

            // The engine's constructor, its event wiring and Start share one try block. A failure
            // in any of them skips the remaining steps, so the form still opens, with the error
            // shown in a dialog and in the log.
            try
            {
                // Reads its settings from "Config.Xml", a path relative to the working directory.
                this.mSECS = new SECSEngine("Config.Xml");
                // Connection-state events, logged as INFO lines.
                this.mSECS.OnConnected += new BasisSECSDriver.StateChangeEventHandler(mSECS_OnConnected);
                this.mSECS.OnDisConnected += new BasisSECSDriver.StateChangeEventHandler(mSECS_OnDisConnected);
                this.mSECS.OnSelected += new BasisSECSDriver.StateChangeEventHandler(mSECS_OnSelected);

                // Stream 9 error reports and separate requests from the peer, logged as RECV
                // lines.
                this.mSECS.OnRecivedS9Fx += new BasisSECSDriver.RecivedS9FxEventHandler(mSECS_OnRecivedS9Fx);
                this.mSECS.OnRecvedSeparateRequest += new BasisSECSDriver.StateChangeEventHandler(mSECS_OnRecvedSeparateRequest);

                // Driver error events, logged as ERROR lines along with the header and SECS-II
                // text of the offending message where one is passed.
                this.mSECS.OnError += new BasisSECSDriver.ErrorEventHandler(mSECS_OnError);
                this.mSECS.OnInvalidMessage += new BasisSECSDriver.InvalidMessageEventHandler(mSECS_OnInvalidMessage);
                this.mSECS.OnUnKonwnMessage += new BasisSECSDriver.MessageEventHandler(mSECS_OnUnKonwnMessage);

                // Messages the engine could not map to a device ID, stream or function. Each of
                // these handlers also receives a raw byte array, which it does not use.
                this.mSECS.OnUnrecognizedDeviceID += new BasisSECSDriver.UnrecognizedEventHandler(mSECS_OnUnrecognizedDeviceID);
                this.mSECS.OnUnrecognizedFunction += new BasisSECSDriver.UnrecognizedEventHandler(mSECS_OnUnrecognizedFunction);
                this.mSECS.OnUnrecognizedStream += new BasisSECSDriver.UnrecognizedEventHandler(mSECS_OnUnrecognizedStream);

                // Protocol timer expiries. A T3 expiry carries the header of the request whose
                // reply did not arrive in time, and a T6 expiry carries a description text.
                this.mSECS.OnT3Timeout += new BasisSECSDriver.T3TimeoutEventHandler(mSECS_OnT3Timeout);
                this.mSECS.OnT5Timeout += new BasisSECSDriver.TimeoutEventHandler(mSECS_OnT5Timeout);
                this.mSECS.OnT6Timeout += new BasisSECSDriver.T6TimeoutEventHandler(mSECS_OnT6Timeout);
                this.mSECS.OnT7Timeout += new BasisSECSDriver.TimeoutEventHandler(mSECS_OnT7Timeout);
                this.mSECS.OnT8Timeout += new BasisSECSDriver.TimeoutEventHandler(mSECS_OnT8Timeout);

                // Fires for each message the engine sends, including replies from these handlers
                // and the S1F1 button.
                this.mSECS.OnSendedMessage += new BasisSECSDriver.MessageEventHandler(mSECS_OnSendedMessage);

                // Are You There / I Am Here handlers. The AreYouThere handler also sends the
                // reply.
                this.mSECS.OnAreYouThere += new BasisSECSDriver.MessageEventHandler(mSECS_OnAreYouThere);
                this.mSECS.OnIAmHere += new BasisSECSDriver.MessageEventHandler(mSECS_OnIAmHere);

                // The one primary data message this form parses field by field.
                this.mSECS.OnS2F1 += new BasisSECSDriver.MessageEventHandler(mSECS_OnS2F1);

                // Fires for received function-zero messages, which are logged raw.
                this.mSECS.OnRecivedSxF0 += new BasisSECSDriver.MessageEventHandler(mSECS_OnRecivedSxF0);

                // Started last, so every subscription above is already in place by the time the
                // engine can raise an event.
                this.mSECS.Start();
            }
            catch (Exception ex)
            {
                // Uses the form as the dialog's owner. The same text is also written to the log so
                // it stays visible after the dialog closes.
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.AddLog("[ERROR] DESC=" + ex.Message);
            }
        }

        /// <summary>
        /// Logs the message name, its system byte and the SECS-II text of its data block; it sends
        /// no reply.
        /// </summary>
        private void mSECS_OnRecivedSxF0(object sender, Data.SECSMessage pMsg)
        {
            this.AddLog("[RECV] " + pMsg.Header.MsgName + " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
        }

        /// <summary>
        /// Logs the raw S2F1, replies with S2F2, and then logs every item of the message as one
        /// "path=value" line each. The whole listing is collected in a StringBuilder and written as
        /// a single AddLog call, so its lines stay together in the log.
        /// </summary>
        private void mSECS_OnS2F1(object sender, Data.SECSMessage pMsg)
        {
            this.AddLog("[RECV] " + pMsg.Header.MsgName + " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
            // Adds the XML form of the same message as a second log entry after the SECS-II text.
            this.AddLog(pMsg.XmlData + "\r\n");

            StringBuilder sb = new StringBuilder();

            // Treats the received message as the engine's typed S2F1 class, so its fixed and
            // variable items can be read through named members.
            SECSEngine.clsS2F1 _Msg = (SECSEngine.clsS2F1)pMsg;
 
            try
            {
                // Sends the reply before any parsing, reusing the request header. The S2F2 has
                // therefore already gone out even if parsing below throws.
                mSECS.S2F2.Reply(pMsg.Header);

                #region Fix Item 파징 구간
                // Fixed part: each L_FIX entry holds mostly single values that are printed
                // directly. F_BOOL and F_I1 are arrays and are walked by their Length.
                for (int i = 0; i < _Msg.L_INFO.L_FIX_Length; i++)
                {
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_ASC=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_ASC + "\r\n");
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_BIN=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_BIN.ToString() + "\r\n");

                    // Prints one line per element; for example, a three-element F_BOOL gives lines
                    // F_BOOL[0], F_BOOL[1] and F_BOOL[2].
                    for (int j = 0; j < _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_BOOL.Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_BOOL[" + j.ToString() + "]=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_BOOL[j].ToString() + "\r\n");
                    }

                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_F4=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_F4.ToString() + "\r\n");
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_F8=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_F8.ToString() + "\r\n");

                    for (int j = 0; j < _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_I1.Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_I1[" + j.ToString() + "]=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_I1[j].ToString() + "\r\n");
                    }

                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_I2=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_I2.ToString() + "\r\n");
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_I4=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_I4.ToString() + "\r\n");
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_I8=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_I8.ToString() + "\r\n");

                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_U1=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_U1.ToString() + "\r\n");
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_U2=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_U2.ToString() + "\r\n");
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_U4=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_U4.ToString() + "\r\n");
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_U8=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_U8.ToString() + "\r\n");

                    // F_ANY is printed as a whole object through ToString, next to its item type.
                    sb.Append("mSECS.S2F1.L_INFO.L_FIX[" + i.ToString() + "].L_FIX_INFO.F_ANY Type=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_ANY_Type.ToString() + " Value=" + _Msg.L_INFO.L_FIX[i].L_FIX_INFO.F_ANY.ToString() + "\r\n");
                    
                }
                #endregion

                #region Var Item, List 파징 구간
                // Variable part: each L_VAR entry holds arrays whose element counts come from the
                // matching _Length members rather than from the arrays themselves. A length of
                // zero prints nothing for that field.
                for (int i = 0; i < _Msg.L_INFO.L_VAR_Length; i++)
                {
                    sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ASC=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ASC + "\r\n");

                    // In this part F_BIN is an indexed array, unlike the single value printed for
                    // it in the fixed part.
                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_BIN_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_BIN[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_BIN[j].ToString() + "\r\n");
                    }

                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_BOOL_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_BOOL[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_BOOL[j].ToString() + "\r\n");
                    }

                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_F4_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_F4[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_F4[j].ToString() + "\r\n");
                    }
                    
                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_F8_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_F8[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_F8[j].ToString() + "\r\n");
                    }
                    
                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I1_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_I1[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I1[j].ToString() + "\r\n");
                    }
                    
                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I2_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_I2[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I2[j].ToString() + "\r\n");
                    }

                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I4_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_I4[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I4[j].ToString() + "\r\n");
                    }

                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I8_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_I8[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_I8[j].ToString() + "\r\n");
                    }

                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U1_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_U1[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U1[j].ToString() + "\r\n");
                    }
                    
                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U2_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_U2[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U2[j].ToString() + "\r\n");
                    }
                    
                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U4_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_U4[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U4[j].ToString() + "\r\n");
                    }
                    
                    for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U8_Length; j++)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_U8[" + j.ToString() + "]=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_U8[j].ToString() + "\r\n");
                    }

                    // An ASCII F_ANY is a single string, so it is printed whole. Every other type
                    // is treated as an array and printed one element at a time.
                    if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.Ascii)
                    {
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY Type=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type.ToString() +
                                        " Value=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY.ToString() + "\r\n");
                    }
                    else
                    {
                        // The type line is printed first, and the elements follow it on their own
                        // lines.
                        sb.Append("mSECS.S2F1.L_VAR.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY Type=" + _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type.ToString() + "\r\n");

                        // F_ANY is typed as object, so each element needs a cast chosen from
                        // F_ANY_Type. For example, with type I2 and F_ANY_Length 3, it is cast to
                        // Int16[] and prints F_ANY[0] through F_ANY[2].
                        for (int j = 0; j < _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Length; j++)
                        {
                            // Binary and U1 both arrive as byte arrays and share one branch. A
                            // type not matched by any branch prints only the type line and no
                            // elements.
                            if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.Binary ||
                                            _Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.U1)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((Byte[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.Bool)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((Boolean[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.F4)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((float[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.F8)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((double[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.I1)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((sbyte[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.I2)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((Int16[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.I4)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((Int32[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.I8)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((Int64[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.U2)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((UInt16[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.U4)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((UInt32[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                            else if (_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type == Data.Struct.DataEntity.DataItem.eDataType.U8)
                            {
                                sb.Append("mSECS.S2F1.L_INFO.L_VAR[" + i.ToString() + "].L_VAR_INFO.F_ANY[" + j.ToString() + "]=" + ((UInt64[])_Msg.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY)[j].ToString() + "\r\n");
                            }
                        }
                    }
                }
                #endregion

                // Written only after both parts finish. Any exception during parsing skips this
                // entry, and the catch below logs the error instead.
                this.AddLog("[INFO] *** Recv Value Paring ***\r\n" + sb.ToString());
            }
            catch (Exception ex)
            {
                // Also catches a failure of the S2F2 reply above.
                this.AddLog("[ERROR] msg_OnS2F1 DESC=" + ex.Message);
            }
        }

        /// <summary>
        /// Takes the system byte and data block from the engine's IAmHere message object, and takes
        /// only the name from pMsg.
        /// </summary>
        private void mSECS_OnIAmHere(object sender, Data.SECSMessage pMsg)
        {
            this.AddLog("[RECV] " + pMsg.Header.MsgName + " Systembyte=" + mSECS.IAmHere.Header.SystemByte.ToString() + "\r\n" + mSECS.IAmHere.DataBlock.Secs2Data);
        }

        /// <summary>
        /// Logs the request, then answers it with OnLineData.
        /// </summary>
        private void mSECS_OnAreYouThere(object sender, Data.SECSMessage pMsg)
        {
            this.AddLog("[RECV] " + pMsg.Header.MsgName + " Systembyte=" + mSECS.AreYouThere.Header.SystemByte.ToString() + "\r\n" + mSECS.AreYouThere.DataBlock.Secs2Data);

            try
            {
                // Replies using the stored AreYouThere header, so the reply carries that request's
                // system byte.
                this.mSECS.OnLineData.Reply(this.mSECS.AreYouThere.Header);
            }
            catch (Exception ex)
            {
                this.AddLog("[ERROR] mSECS_OnAreYouThere DESC=" + ex.Message);
            }
        }

        /// <summary>
        /// Builds the name from the stream and function numbers; for example, stream 1 and function
        /// 2 give "S1F2".
        /// </summary>
        private void mSECS_OnSendedMessage(object sender, Data.SECSMessage pMsg)
        {
            this.AddLog("[SEND] S" + pMsg.Header.Stream.ToString() + "F" + pMsg.Header.Function.ToString() +
                                    " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
        }

        /// <summary>
        /// T5, T7 and T8 expiries carry no details, so each one logs a fixed warning.
        /// </summary>
        private void mSECS_OnT8Timeout(object sender)
        {
            this.AddLog("[WARN] T8Timeout");
        }

        private void mSECS_OnT7Timeout(object sender)
        {
            this.AddLog("[WARN] T7Timeout");
        }

        /// <summary>
        /// The description comes from the engine and is appended after the timeout name.
        /// </summary>
        private void mSECS_OnT6Timeout(object sender, string pDesc)
        {
            this.AddLog("[WARN] T6Timeout - " + pDesc);
        }

        private void mSECS_OnT5Timeout(object sender)
        {
            this.AddLog("[WARN] T5Timeout");
        }

        /// <summary>
        /// Logged as ERROR rather than WARN and identifies the unanswered message by stream,
        /// function and system byte. In HSMS, T3 is the reply timeout.
        /// </summary>
        private void mSECS_OnT3Timeout(object sender, Data.Struct.Header pHeader)
        {
            this.AddLog("[ERROR] T3Timeout S" + pHeader.Stream.ToString() + "F" + pHeader.Function.ToString() + " Systembyte=" + pHeader.SystemByte.ToString());
        }

        /// <summary>
        /// This handler and the two after it use the same log format and differ only in their tag.
        /// </summary>
        private void mSECS_OnUnrecognizedStream(object sender, Data.SECSMessage pMsg, byte[] pData)
        {
            this.AddLog("[ERROR] UnrecognizedStream S" + pMsg.Header.Stream.ToString() + "F" + pMsg.Header.Function.ToString() +
                                    " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
        }

        private void mSECS_OnUnrecognizedFunction(object sender, Data.SECSMessage pMsg, byte[] pData)
        {
            this.AddLog("[ERROR] UnrecognizedFunction S" + pMsg.Header.Stream.ToString() + "F" + pMsg.Header.Function.ToString() +
                                    " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
        }

        private void mSECS_OnUnrecognizedDeviceID(object sender, Data.SECSMessage pMsg, byte[] pData)
        {
            this.AddLog("[ERROR] UnrecognizedDeviceID S" + pMsg.Header.Stream.ToString() + "F" + pMsg.Header.Function.ToString() +
                                    " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
        }

        /// <summary>
        /// Same format as the unrecognized handlers, but this event carries no raw byte array.
        /// </summary>
        private void mSECS_OnUnKonwnMessage(object sender, Data.SECSMessage pMsg)
        {
            this.AddLog("[ERROR] UnKonwnMessage S" + pMsg.Header.Stream.ToString() + "F" + pMsg.Header.Function.ToString() +
                                    " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
        }

        private void mSECS_OnInvalidMessage(object sender, Data.SECSMessage pMsg, byte[] pData)
        {
            this.AddLog("[ERROR] InvalidMessage S" + pMsg.Header.Stream.ToString() + "F" + pMsg.Header.Function.ToString() +
                                    " Systembyte=" + pMsg.Header.SystemByte.ToString() + "\r\n" + pMsg.DataBlock.Secs2Data);
        }

        /// <summary>
        /// Logs the engine's error description unchanged.
        /// </summary>
        private void mSECS_OnError(object sender, string pErrDesc)
        {
            this.AddLog("[ERROR] " + pErrDesc);
        }

        /// <summary>
        /// Separate request from the peer. Only a log line is written here; no action is taken.
        /// </summary>
        private void mSECS_OnRecvedSeparateRequest(object sender)
        {
            this.AddLog("[RECV] SeparateRequest");
        }

        /// <summary>
        /// The S9 function number is appended directly after "S9", followed by the source data text
        /// on the next line.
        /// </summary>
        private void mSECS_OnRecivedS9Fx(object sender, byte pS9Function, string pSrcData)
        {
            this.AddLog("[RECV] S9" + pS9Function.ToString() + "\r\n" + pSrcData);
        }

        /// <summary>
        /// Fires after the selection step on the connection, following CONNECTED.
        /// </summary>
        private void mSECS_OnSelected(object sender)
        {
            this.AddLog("[INFO] SELECTED");
        }

        private void mSECS_OnDisConnected(object sender)
        {
            this.AddLog("[INFO] DISCONNECTED");
        }

        private void mSECS_OnConnected(object sender)
        {
            this.AddLog("[INFO] CONNECTED");
        }

        /// <summary>
        /// Sends the Are You There (S1F1) request. Its reply is reported through OnIAmHere, and the
        /// send itself through OnSendedMessage.
        /// </summary>
        private void btnS1F1_Click(object sender, EventArgs e)
        {
            try
            {
                // Throws if the engine failed to be created or cannot send; the catch turns that
                // into a log line.
                this.mSECS.AreYouThere.Request();
            }
            catch (Exception ex)
            {
                this.AddLog("[ERROR] btn12F1_Click DESC=" + ex.Message);
            }
        }

        /// <summary>
        /// Ends the application's message loop, which closes the form.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Engine events can be raised off the UI thread, so this method checks which thread it is
        /// on before touching the text box. Every line it writes is prefixed with a millisecond
        /// local timestamp.
        /// </summary>
        private void AddLog(string pLog)
        {
            try
            {
                // Invoke blocks the calling engine thread until the UI thread has appended the
                // text.
                if (this.txtLog.InvokeRequired == true)
                {
                    this.txtLog.Invoke(new MethodInvoker(delegate() 
                    {
                        // Once the text passes 30000 characters, the whole log is cleared rather
                        // than trimmed, so earlier lines are lost.
                        if (this.txtLog.Text.Length > 30000)
                        {
                            this.txtLog.Clear();
                        }

                        // The timestamp has a fixed width with milliseconds, e.g. "2000-01-01
                        // 12:00:00.000", followed by a space and the text.
                        this.txtLog.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + pLog + "\r\n");
                    }));
                }
                else
                {
                    // Same steps as the invoked branch, run directly because the caller is already
                    // on the UI thread.
                    if (this.txtLog.Text.Length > 30000)
                    {
                        this.txtLog.Clear();
                    }

                    this.txtLog.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + pLog + "\r\n");
                }
            }
            catch(Exception)
            { }
        }
    }
}
