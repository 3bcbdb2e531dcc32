/*
 * Builds, sends and answers SECS messages through a driver Engine, with each nested class modeling
 * one message and the list structure of its body. Every Request or Reply follows the same path:
 * the base CreateMessage is called with the message object itself, any exception from it goes back
 * to the caller, and then the object is passed to the Engine. Requests go to SendMessage; replies
 * go to ReplyMessage along with the primary header being answered. The bool the Engine returns is
 * the result. Body values sit in nested list classes whose setters cut or pad strings to fixed
 * widths and rebuild element arrays when a length changes, so lengths must be set before elements
 * are filled.
 */
using System;
using System.Text;

using WELVOBEX.Framework.BasisSECSDriver;
using WELVOBEX.Framework.BasisSECSDriver.Data;
using Data = WELVOBEX.Framework.BasisSECSDriver.Data;
using DataItem = WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity.DataItem;

namespace Basis
{
    /// <summary>
    /// SECS Engine
    /// </summary>
    public partial class SECSEngine
    {
        /// <summary>
        /// S1F1 : Are You There Request과 S1F2 : On Line Data(Yes)
        /// </summary>
        public class clsAreYouThere : SECSMessage
        {
            /// <summary>
            /// Are You There Request 메시지 생성자
            /// </summary>
            /// <param name="pEngine">BasisSECSDriver의 Engine 객체</param>
            public clsAreYouThere(ref Engine pEngine)
                : base(ref pEngine)
            {
                // Keeps the passed Engine in mEngine, which Request uses to hand the built message
                // to SendMessage.
                this.mEngine = pEngine;
            }

            /// <summary>
            /// Are You There Request 메시지 요청
            /// </summary>
            /// <returns>성공 여부</returns>
            public bool Request()
            {
                // Building and sending are separate steps, and building must succeed first,
                // because the Engine is given this object only after CreateMessage returns.
                try
                {
                    // Passes this object so the base can build the outgoing message from this
                    // instance.
                    base.CreateMessage(this);
                }
                catch (Exception ex)
                {
                    // The exception is thrown on to the caller rather than turned into a false
                    // return, so false only ever comes from SendMessage.
                    throw ex;
                }
                // The result is whatever SendMessage reports for this message; nothing here
                // retries or checks it further.
                return this.mEngine.SendMessage(this);
            }
        }



        /// <summary>
        /// S1F2 : On Line Data(Yes) 메시지
        /// </summary>
        public partial class clsOnLineData : SECSMessage
        {
            /// <summary>
            /// On Line Data(Yes) 메시지 응답
            /// </summary>
            /// <param name="pPrimary">받은 메시지의 Primary Header</param>
            /// <returns>성공 여부</returns>
            public bool Reply(Data.Struct.Header pPrimary)
            {
                // Same order as Request: build the message first, and do not reach the Engine if
                // building throws.
                try
                {
                    // Builds from this object, so the L_ROOT values must be set before Reply is
                    // called.
                    base.CreateMessage(this);
                }
                catch (Exception ex)
                {
                    // Rethrows the build failure to the caller, so ReplyMessage is not called when
                    // building fails.
                    throw ex;
                }
                // Passes the received primary header along with the message so the Engine can send
                // it as the reply to that primary; the bool it returns is the result.
                return this.mEngine.ReplyMessage(this, pPrimary);
            }

            /// <summary>
            /// On Line Data(Yes) 메시지의 L_ROOT
            /// </summary>
            public clsL_ROOT L_ROOT
            {
                // Has a getter only, so callers change the values inside the existing root object
                // rather than replacing it.
                get { return this.mL_ROOT; }
            }

            /// <summary>
            /// On Line Data(Yes) 메시지의 L_ROOT
            /// </summary>
            public partial class clsL_ROOT : IDisposable
            {
                public void Dispose()
                {

                }

                #region Value Setting using Properites on Format Type of SECS-II

                /// <summary>
                /// 모델명 (최대 6 Char 설정 가능)
                /// </summary>
                public string MDLN
                {
                    get { return this.mMDLN; }
                    // Keeps the stored value exactly six characters long. For example, "AB"
                    // becomes "AB" followed by four spaces, and "ABCDEFGH" becomes "ABCDEF". A
                    // null value throws NullReferenceException when its Length is read.
                    set
                    {
                        // Longer input is cut silently with no error, so callers get no signal
                        // that characters were dropped.
                        if (value.Length > 6)
                        {
                            this.mMDLN = value.Substring(0, 6);
                        }
                        else
                        {
                            this.mMDLN = value.PadRight(6);
                        }
                    }
                }

                /// <summary>
                /// Master 버전 (최대 6 Char 설정 가능)
                /// </summary>
                public string SORTREV
                {
                    get { return this.mSORTREV; }
                    // Uses the same six-character rule as MDLN: longer values keep their first six
                    // characters, and shorter ones are padded on the right with spaces. A null
                    // value throws NullReferenceException.
                    set
                    {
                        if (value.Length > 6)
                        {
                            this.mSORTREV = value.Substring(0, 6);
                        }
                        else
                        {
                            this.mSORTREV = value.PadRight(6);
                        }
                    }
                }

                #endregion

                #region Constructor/Destructor

                /// <summary>
                /// Gives both fields six-character defaults so that a reply sent without setting
                /// anything still carries fixed-width values.
                /// </summary>
                public clsL_ROOT()
                {
                    // The default literal is already six characters long, so PadRight leaves it
                    // unchanged; the call only matters if the literal is edited.
                    this.mMDLN = "DOBSKT".PadRight(6);
                    // As with MDLN, this six-character literal is left unchanged by PadRight(6).
                    this.mSORTREV = "V01R01".PadRight(6);
                }

                #endregion
            }
        }



        /// <summary>
        /// S1F13 : Establish Communications Request과 S1F14 : Establish Communications Request Acknowledge
        /// </summary>
        public partial class clsIAmHere : SECSMessage
        {
            /// <summary>
            /// Establish Communications Request Acknowledge 메시지 응답
            /// </summary>
            /// <param name="pPrimary">받은 메시지의 Primary Header</param>
            /// <returns>성공 여부</returns>
            public bool Reply(Data.Struct.Header pPrimary)
            {
                // Builds first, then replies, the same way as the other messages; a build failure
                // propagates and stops the reply.
                try
                {
                    // Builds the message from this object before it goes to the Engine.
                    base.CreateMessage(this);
                }
                catch (Exception ex)
                {
                    // The caught exception is thrown on, so callers see build failures as
                    // exceptions rather than as false.
                    throw ex;
                }
                // Sends this message as the reply to the given primary header and returns the
                // Engine's result.
                return this.mEngine.ReplyMessage(this, pPrimary);
            }

            /// <summary>
            /// Establish Communications Request Acknowledge 메시지의 L_ROOT
            /// </summary>
            public clsL_ROOT L_ROOT
            {
                // Has a getter only; the root object itself cannot be swapped from outside.
                get { return this.mL_ROOT; }
            }

            /// <summary>
            /// Establish Communications Request Acknowledge 메시지의 L_ROOT
            /// </summary>
            public class clsL_ROOT : IDisposable
            {
                public void Dispose()
                {

                }

                #region Constructor/Destructor

                /// <summary>
                /// This root list defines no values, so nothing has to be set on it before Reply.
                /// </summary>
                public clsL_ROOT()
                {

                }

                #endregion
            }
        }



        /// <summary>
        /// S2F1 : Even Report Send과 S2F2 : Event Report Acknowledge
        /// </summary>
        public partial class clsS2F1 : SECSMessage
        {
            /// <summary>
            /// Even Report Send 메시지 요청
            /// </summary>
            /// <returns>성공 여부</returns>
            public bool Request()
            {
                // Builds the message and then sends it. Both list lengths and element values
                // should be set beforehand, because CreateMessage reads this object.
                try
                {
                    // Passes this instance to the base so the outgoing message is built from its
                    // current L_INFO contents.
                    base.CreateMessage(this);
                }
                catch (Exception ex)
                {
                    // Rethrows the build failure, so SendMessage is not reached.
                    throw ex;
                }
                // Returns the Engine's send result for this message.
                return this.mEngine.SendMessage(this);
            }

            /// <summary>
            /// Even Report Send 메시지의 L_INFO
            /// </summary>
            public clsL_INFO L_INFO
            {
                // Has a getter only; callers fill the existing L_INFO by setting its lengths and
                // then its elements.
                get { return this.mL_INFO; }
            }

            /// <summary>
            /// Even Report Send 메시지의 L_INFO
            /// </summary>
            public partial class clsL_INFO : IDisposable
            {
                public void Dispose()
                {

                }

                #region Length Setting

                #region FIX

                /// <summary>
                /// L_FIX Length 값 (최대 10 Length 설정 가능)
                /// </summary>
                public int L_FIX_Length
                {
                    get { return this.mL_FIX_Length; }
                    // Clears the old elements, caps the length at 10, and then allocates a new
                    // array of fresh elements. Any data in earlier elements is therefore lost each
                    // time this is set, even if the new length is the same. For example, setting
                    // 15 stores 10 and creates ten empty clsL_FIX objects; setting 0 leaves an
                    // empty array.
                    set
                    {
                        // Cleanup runs only when an array already exists, so the first assignment
                        // goes straight to allocation.
                        if (mL_FIX != null)
                        {
                            // Any exception during cleanup is swallowed. If one slot is null, its
                            // Dispose call throws and the remaining slots are not visited, but the
                            // array is still replaced below.
                            try
                            {
                                // Walks every existing slot, disposing each element and clearing
                                // the slot before the array is discarded.
                                for (ushort i = 0 ; i < mL_FIX.Length ; i++)
                                {
                                    mL_FIX[i].Dispose();
                                    mL_FIX[i] = null;
                                }
                                mL_FIX.Initialize();
                            }
                            catch (Exception ex)
                            {
                                // 예외 발생시 무시함.
                            }
                        }

                        // Array 제한
                        if (value > 10)
                            this.mL_FIX_Length = 10;
                        else
                            this.mL_FIX_Length = value;

                        // Allocates with the capped value. A negative value passes the cap
                        // unchanged, gets stored, and then makes this allocation throw
                        // OverflowException after the old elements have already been cleared.
                        mL_FIX = new clsL_FIX[mL_FIX_Length];

                        // Fills every slot with a new element, so after a successful set no entry
                        // of L_FIX is null and each one has its own L_FIX_INFO.
                        for (ushort i = 0 ; i < mL_FIX_Length ; i++)
                        {
                            mL_FIX[i] = new clsL_FIX();
                        }
                    }
                }

                /// <summary>
                /// Returns the live array, so writes to an element's fields change this message
                /// directly. A reference taken before a later L_FIX_Length change still points to
                /// the discarded array.
                /// </summary>
                public clsL_FIX[] L_FIX { get { return this.mL_FIX; } }

                #endregion

                #region VAR

                /// <summary>
                /// L_VAR Length 값 (최대 10 Length 설정 가능)
                /// </summary>
                public int L_VAR_Length
                {
                    get { return this.mL_VAR_Length; }
                    // Works the same way as L_FIX_Length. Old elements are disposed and dropped,
                    // values above 10 become 10, and a new array of fresh clsL_VAR objects is
                    // built, so earlier element data does not survive a length change.
                    set
                    {
                        // Cleanup is skipped when no array exists yet.
                        if (mL_VAR != null)
                        {
                            // Cleanup errors are ignored. A null slot stops the loop early, but
                            // the replacement below still runs.
                            try
                            {
                                for (ushort i = 0 ; i < mL_VAR.Length ; i++)
                                {
                                    mL_VAR[i].Dispose();
                                    mL_VAR[i] = null;
                                }
                                // Runs after every slot has been set to null, just before the
                                // array is replaced.
                                mL_VAR.Initialize();
                            }
                            catch (Exception ex)
                            {
                                // 예외 발생시 무시함.
                            }
                        }

                        // Array 제한
                        if (value > 10)
                            this.mL_VAR_Length = 10;
                        else
                            this.mL_VAR_Length = value;

                        // A negative length is stored and then makes this allocation throw
                        // OverflowException, leaving the previous elements already cleared.
                        mL_VAR = new clsL_VAR[mL_VAR_Length];

                        // Gives every slot its own clsL_VAR, which in turn creates its own
                        // L_VAR_INFO.
                        for (ushort i = 0 ; i < mL_VAR_Length ; i++)
                        {
                            mL_VAR[i] = new clsL_VAR();
                        }
                    }
                }

                /// <summary>
                /// Exposes the current array itself. Keep references short-lived, because changing
                /// L_VAR_Length swaps the array.
                /// </summary>
                public clsL_VAR[] L_VAR { get { return this.mL_VAR; } }

                #endregion

                #endregion

                #region Constructor/Destructor

                /// <summary>
                /// Creates no elements itself; the L_FIX and L_VAR entries come from setting
                /// L_FIX_Length and L_VAR_Length.
                /// </summary>
                public clsL_INFO()
                {

                }

                #endregion

                /// <summary>
                /// Even Report Send 메시지의 L_FIX
                /// </summary>
                public partial class clsL_FIX : IDisposable
                {
                    public void Dispose()
                    {

                    }

                    /// <summary>
                    /// Even Report Send 메시지의 L_FIX의 L_INFO
                    /// </summary>
                    public clsL_FIX_INFO L_FIX_INFO
                    {
                        // Has a getter only, and the constructor fills it, so each element's info
                        // object is available right away.
                        get { return this.mL_FIX_INFO; }
                    }

                    #region Constructor/Destructor

                    public clsL_FIX()
                    {
                        // Creating the info object here means callers can set values through
                        // L_FIX[i].L_FIX_INFO without a null check.
                        this.mL_FIX_INFO = new clsL_FIX_INFO();
                    }

                    #endregion

                    /// <summary>
                    /// Even Report Send 메시지의 L_FIX의 L_INFO
                    /// </summary>
                    public partial class clsL_FIX_INFO : IDisposable
                    {
                        public void Dispose()
                        {

                        }

                        #region Value Setting using Properites on Format Type of SECS-II

                        /// <summary>
                        /// SECS-II의 ASCII 형식 (최대 10 Char 설정 가능)
                        /// </summary>
                        public string F_ASC
                        {
                            get { return this.mF_ASC; }
                            // Keeps the value exactly ten characters long. "LOT1" is stored as
                            // "LOT1" plus six spaces, and a twelve-character value keeps its first
                            // ten. A null value throws NullReferenceException.
                            set
                            {
                                if (value.Length > 10)
                                {
                                    this.mF_ASC = value.Substring(0, 10);
                                }
                                else
                                {
                                    this.mF_ASC = value.PadRight(10);
                                }
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Binary 형식
                        /// </summary>
                        public byte F_BIN
                        {
                            get { return this.mF_BIN; }
                            // A single byte, unlike the byte array of the same name in the
                            // variable-length info.
                            set { this.mF_BIN = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Boolean 형식 (최대 2 Length 설정 가능)
                        /// </summary>
                        public bool[] F_BOOL
                        {
                            get { return this.mF_BOOL; }
                            // Stores the given array reference as it is, with no length check; the
                            // constructor starts it at two elements.
                            set { this.mF_BOOL = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 1 Byte 형식 (최대 2 Length 설정 가능)
                        /// </summary>
                        public sbyte[] F_I1
                        {
                            get { return this.mF_I1; }
                            // Stores the array as given without checking its length; the
                            // two-element default comes from the constructor.
                            set { this.mF_I1 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 2 Byte 형식
                        /// </summary>
                        public short F_I2
                        {
                            get { return this.mF_I2; }
                            // The scalar numeric properties from here on store their values
                            // without range checks or conversion.
                            set { this.mF_I2 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 4 Byte 형식
                        /// </summary>
                        public int F_I4
                        {
                            get { return this.mF_I4; }
                            set { this.mF_I4 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 8 Byte 형식
                        /// </summary>
                        public long F_I8
                        {
                            get { return this.mF_I8; }
                            set { this.mF_I8 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 1 Byte 형식
                        /// </summary>
                        public byte F_U1
                        {
                            get { return this.mF_U1; }
                            set { this.mF_U1 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 2 Byte 형식
                        /// </summary>
                        public ushort F_U2
                        {
                            get { return this.mF_U2; }
                            set { this.mF_U2 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 4 Byte 형식
                        /// </summary>
                        public uint F_U4
                        {
                            get { return this.mF_U4; }
                            set { this.mF_U4 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 8 Byte 형식
                        /// </summary>
                        public ulong F_U8
                        {
                            get { return this.mF_U8; }
                            set { this.mF_U8 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Flating 4 Byte 형식
                        /// </summary>
                        public float F_F4
                        {
                            get { return this.mF_F4; }
                            set { this.mF_F4 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Flating 8 Byte 형식
                        /// </summary>
                        public double F_F8
                        {
                            get { return this.mF_F8; }
                            set { this.mF_F8 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 ANY 형식의 경우 데이터 형식을 설정
                        /// </summary>
                        public DataItem.eDataType F_ANY_Type
                        {
                            get { return this.mF_ANY_Type; }
                            // Set this before F_ANY, because the F_ANY setter reads the type at
                            // the moment of assignment and decides from it how to store the value.
                            set { this.mF_ANY_Type = value; }
                        }

                        /// <summary>
                        /// SECS-II의 ANY 형식 (ASCII 형식인 경우 1 Char 설정 가능)
                        /// </summary>
                        public object F_ANY
                        {
                            get { return this.mF_ANY; }
                            // With the type Ascii, the value must be a string: a non-string throws
                            // InvalidCastException, and null throws NullReferenceException when
                            // its Length is read. The stored text is always one character, so "XY"
                            // becomes "X" and "" becomes a single space. Any other type stores the
                            // object unchanged. Changing F_ANY_Type later does not re-check a
                            // value already stored.
                            set
                            {
                                if (this.F_ANY_Type == DataItem.eDataType.Ascii)
                                {
                                    if (((string)value).Length > 1)
                                    {
                                        this.mF_ANY = ((string)value).Substring(0, 1);
                                    }
                                    else
                                    {
                                        this.mF_ANY = ((string)value).PadRight(1);
                                    }
                                }
                                else
                                {
                                    // Non-Ascii values are kept as the same object, with no check
                                    // that the object matches F_ANY_Type.
                                    this.mF_ANY = value;
                                }
                            }
                        }

                        public clsL_FIX_INFO()
                        {
                            // The literal is already ten spaces, so PadRight(10) changes nothing;
                            // F_ASC starts as a blank ten-character field.
                            this.mF_ASC = "          ".PadRight(10);
                            // Two-element arrays start as false and zero values, so a message
                            // built without setting them still has two entries in each.
                            this.mF_BOOL = new bool[2];
                            this.mF_I1 = new sbyte[2];
                            // Ascii is the default, so a non-string F_ANY assignment throws unless
                            // F_ANY_Type is changed first.
                            this.mF_ANY_Type = DataItem.eDataType.Ascii;
                        }
                        #endregion
                    }
                }

                public partial class clsL_VAR : IDisposable
                {
                    public void Dispose()
                    {

                    }

                    public clsL_VAR_INFO L_VAR_INFO
                    {
                        // Has a getter only; the instance comes from the constructor, so it is
                        // never null on a newly created element.
                        get { return this.mL_VAR_INFO; }
                    }

                    #region Constructor/Destructor

                    public clsL_VAR()
                    {
                        // Each clsL_VAR creates its own info object, so elements never share value
                        // arrays.
                        this.mL_VAR_INFO = new clsL_VAR_INFO();
                    }

                    #endregion

                    public partial class clsL_VAR_INFO : IDisposable
                    {
                        public void Dispose()
                        {

                        }

                        #region Length Setting

                        /// <summary>
                        /// SECSII의 ASCII 형식 (최대 10 Char 설정 가능)
                        /// </summary>
                        public string F_ASC
                        {
                            get { return this.mF_ASC; }
                            // Unlike the fixed-length F_ASC, shorter values are kept as they are,
                            // without padding. Values over ten characters keep their first ten, so
                            // "AB" stays two characters and a fifteen-character value becomes ten.
                            // A null value throws NullReferenceException.
                            set
                            {
                                if (value.Length > 10)
                                {
                                    this.mF_ASC = value.Substring(0, 10);
                                }
                                else
                                {
                                    this.mF_ASC = value;
                                }
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Binary 형식 Length 값
                        /// </summary>
                        public int F_BIN_Length
                        {
                            // Reports the current array's length; it throws NullReferenceException
                            // only if F_BIN has been set to null.
                            get { return this.mF_BIN.Length; }
                            set
                            {
                                // Array.Resize copies the first values up to the smaller of the
                                // old and new lengths into a new array and fills any added slots
                                // with zero. A negative value throws ArgumentOutOfRangeException.
                                Array.Resize<byte>(ref this.mF_BIN, value);
                                this.mF_BIN.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Boolean 형식 Length 값
                        /// </summary>
                        public int F_BOOL_Length
                        {
                            // Reads the length of the array F_BOOL currently holds, so assigning
                            // F_BOOL directly changes this value too.
                            get { return this.mF_BOOL.Length; }
                            set
                            {
                                // Resizing gives a new array when the size changes. A reference
                                // obtained from F_BOOL before the resize still points to the old
                                // array.
                                Array.Resize<bool>(ref this.mF_BOOL, value);
                                this.mF_BOOL.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 1 Byte 형식 Length 값
                        /// </summary>
                        public int F_I1_Length
                        {
                            get { return this.mF_I1.Length; }
                            set
                            {
                                // Keeps existing values up to the new length, fills added slots
                                // with zero, and throws on a negative length.
                                Array.Resize<sbyte>(ref this.mF_I1, value);
                                this.mF_I1.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 2 Byte 형식 Length 값
                        /// </summary>
                        public int F_I2_Length
                        {
                            get { return this.mF_I2.Length; }
                            set
                            {
                                // Follows the same resize rule as the other length setters. For
                                // example, going from three values to five keeps the first three
                                // and adds two zeros.
                                Array.Resize<short>(ref this.mF_I2, value);
                                this.mF_I2.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 4 Byte 형식 Length 값
                        /// </summary>
                        public int F_I4_Length
                        {
                            get { return this.mF_I4.Length; }
                            set
                            {
                                // Shrinking drops the values at the end. Resizing from four to two
                                // keeps only indices 0 and 1.
                                Array.Resize<int>(ref this.mF_I4, value);
                                this.mF_I4.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 8 Byte 형식 Length 값
                        /// </summary>
                        public int F_I8_Length
                        {
                            get { return this.mF_I8.Length; }
                            set
                            {
                                // Resizes the array held by F_I8, so F_I8 returns the new array
                                // afterward.
                                Array.Resize<long>(ref this.mF_I8, value);
                                this.mF_I8.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 1 Byte 형식 Length 값
                        /// </summary>
                        public int F_U1_Length
                        {
                            get { return this.mF_U1.Length; }
                            set
                            {
                                // F_U1 is resized in place in the field; callers then fill the
                                // array that F_U1 returns.
                                Array.Resize<byte>(ref this.mF_U1, value);
                                this.mF_U1.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 2 Byte 형식 Length 값
                        /// </summary>
                        public int F_U2_Length
                        {
                            get { return this.mF_U2.Length; }
                            set
                            {
                                // A negative length throws ArgumentOutOfRangeException from
                                // Array.Resize, and the field keeps its old array.
                                Array.Resize<ushort>(ref this.mF_U2, value);
                                this.mF_U2.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 4 Byte 형식 Length 값
                        /// </summary>
                        public int F_U4_Length
                        {
                            get { return this.mF_U4.Length; }
                            set
                            {
                                // Values already present survive the resize wherever they fit
                                // within the new length.
                                Array.Resize<uint>(ref this.mF_U4, value);
                                this.mF_U4.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 8 Byte 형식 Length 값
                        /// </summary>
                        public int F_U8_Length
                        {
                            get { return this.mF_U8.Length; }
                            set
                            {
                                // Added slots start at zero until they are written through F_U8.
                                Array.Resize<ulong>(ref this.mF_U8, value);
                                this.mF_U8.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Flating 4 Byte 형식 Length 값
                        /// </summary>
                        public int F_F4_Length
                        {
                            get { return this.mF_F4.Length; }
                            set
                            {
                                // Added float slots start at 0.
                                Array.Resize<float>(ref this.mF_F4, value);
                                this.mF_F4.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 Flating 8 Byte 형식 Length 값
                        /// </summary>
                        public int F_F8_Length
                        {
                            get { return this.mF_F8.Length; }
                            set
                            {
                                // Added double slots start at 0.
                                Array.Resize<double>(ref this.mF_F8, value);
                                this.mF_F8.Initialize();
                            }
                        }

                        /// <summary>
                        /// SECS-II의 ANY 형식 Length 값
                        /// </summary>
                        public int F_ANY_Length
                        {
                            // Only stores a number; it neither resizes nor checks F_ANY. Keeping
                            // it consistent with the F_ANY value is up to the caller.
                            get { return this.mLength; }
                            set { this.mLength = value; }
                        }

                        #endregion

                        #region Value Setting using Properites on Format Type of SECS-II

                        /// <summary>
                        /// SECS-II의 Binary 형식
                        /// </summary>
                        public byte[] F_BIN
                        {
                            get { return this.mF_BIN; }
                            // Replaces the whole array, so F_BIN_Length then reports the new
                            // array's length. Setting null makes the length getter and later
                            // resizing depend on a null field.
                            set { this.mF_BIN = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Boolean 형식
                        /// </summary>
                        public bool[] F_BOOL
                        {
                            get { return this.mF_BOOL; }
                            // Assigning here sets the element count directly, which is an
                            // alternative to setting F_BOOL_Length and then filling the slots.
                            set { this.mF_BOOL = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 1 Byte 형식
                        /// </summary>
                        public sbyte[] F_I1
                        {
                            get { return this.mF_I1; }
                            // The array is stored by reference, so later edits to the caller's
                            // array also change this message.
                            set { this.mF_I1 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 2 Byte 형식
                        /// </summary>
                        public short[] F_I2
                        {
                            get { return this.mF_I2; }
                            // The array is stored as given; its length becomes the value that
                            // F_I2_Length returns.
                            set { this.mF_I2 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 4 Byte 형식
                        /// </summary>
                        public int[] F_I4
                        {
                            get { return this.mF_I4; }
                            // The array is stored by reference, with no copy made.
                            set { this.mF_I4 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Signed 8 Byte 형식
                        /// </summary>
                        public long[] F_I8
                        {
                            get { return this.mF_I8; }
                            set { this.mF_I8 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 1 Byte 형식
                        /// </summary>
                        public byte[] F_U1
                        {
                            get { return this.mF_U1; }
                            set { this.mF_U1 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 2 Byte 형식
                        /// </summary>
                        public ushort[] F_U2
                        {
                            get { return this.mF_U2; }
                            set { this.mF_U2 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 4 Byte 형식
                        /// </summary>
                        public uint[] F_U4
                        {
                            get { return this.mF_U4; }
                            set { this.mF_U4 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Unsigned 8 Byte 형식
                        /// </summary>
                        public ulong[] F_U8
                        {
                            get { return this.mF_U8; }
                            set { this.mF_U8 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Flating 4 Byte 형식
                        /// </summary>
                        public float[] F_F4
                        {
                            get { return this.mF_F4; }
                            set { this.mF_F4 = value; }
                        }

                        /// <summary>
                        /// SECS-II의 Flating 8 Byte 형식
                        /// </summary>
                        public double[] F_F8
                        {
                            get { return this.mF_F8; }
                            set { this.mF_F8 = value; }
                        }

                        #region Type

                        /// <summary>
                        /// SECS-II의 ANY 형식의 경우 데이터 형식을 설정
                        /// </summary>
                        public DataItem.eDataType F_ANY_Type
                        {
                            get { return this.mF_ANY_Type; }
                            // Set this before F_ANY, because the F_ANY setter checks it when a
                            // value is assigned.
                            set { this.mF_ANY_Type = value; }
                        }

                        #endregion

                        /// <summary>
                        /// SECS-II의 ANY 형식 (지정한 Array의 갯수만큼 설정 가능하며, 또한 Type 설정도 필요함)
                        /// </summary>
                        public object F_ANY
                        {
                            get { return this.mF_ANY; }
                            // With the type Ascii, the value is cast to string, so a non-string
                            // throws InvalidCastException, while null is accepted and stored.
                            // Unlike the fixed-length F_ANY, the text is neither cut nor padded.
                            // For any other type, the object is stored unchanged and is not
                            // checked against F_ANY_Length.
                            set
                            {
                                // 문자열인 경우 ToString() 메서드가 Override 되었으므로 우선 이것부터 검사한다.
                                if (this.F_ANY_Type == DataItem.eDataType.Ascii)
                                {
                                    this.mF_ANY = (string)value;
                                }
                                else
                                {
                                    this.mF_ANY = value;
                                }
                            }
                        }

                        #endregion

                        #region Constructor/Destructor

                        /// <summary>
                        /// Starts every array empty, so each _Length getter returns 0, and a resize
                        /// grows from nothing. F_ASC is set through its setter, so it starts as an
                        /// empty string rather than padded text.
                        /// </summary>
                        public clsL_VAR_INFO()
                        {
                            // Goes through the property setter; an empty string passes the
                            // ten-character check unchanged.
                            this.F_ASC = string.Empty;
                            this.F_BIN = new byte[0];
                            this.F_BOOL = new bool[0];
                            this.F_I1 = new sbyte[0];
                            this.F_I2 = new short[0];
                            this.F_I4 = new int[0];
                            this.F_I8 = new long[0];
                            this.F_U1 = new byte[0];
                            this.F_U2 = new ushort[0];
                            this.F_U4 = new uint[0];
                            this.F_U8 = new ulong[0];
                            this.F_F4 = new float[0];
                            this.F_F8 = new double[0];
                            // Ascii is the default, so F_ANY accepts only strings or null until
                            // the type is changed.
                            this.F_ANY_Type = DataItem.eDataType.Ascii;
                        }
                        #endregion
                    }
                }
            }
        }



        /// <summary>
        /// S2F1 : Even Report Send과 S2F2 : Event Report Acknowledge
        /// </summary>
        public partial class clsS2F2 : SECSMessage
        {
            /// <summary>
            /// Event Report Acknowledge 메시지 생성자
            /// </summary>
            /// <param name="pEngine">BasisSECSDriver의 Engine 객체</param>
            public clsS2F2(ref Engine pEngine)
                : base(ref pEngine)
            {
                // Keeps the Engine reference that Reply uses to call ReplyMessage.
                this.mEngine = pEngine;
            }

            /// <summary>
            /// Event Report Acknowledge 메시지 응답
            /// </summary>
            /// <param name="pPrimary">받은 메시지의 Primary Header</param>
            /// <returns>성공 여부</returns>
            public bool Reply(Data.Struct.Header pPrimary)
            {
                // Builds before replying, as in the other messages; ACKC should be set first.
                try
                {
                    // Builds the reply from this object, including its ACKC value.
                    base.CreateMessage(this);
                }
                catch (Exception ex)
                {
                    // Rethrows the build failure, so the caller gets the exception and no reply is
                    // sent.
                    throw ex;
                }
                // Sends this object as the reply to the given primary header and returns whether
                // the Engine reports success.
                return this.mEngine.ReplyMessage(this, pPrimary);
            }

            #region Value Setting using Properites on Format Type of SECS-II

            /// <summary>
            /// SECSII의 Binary 형식
            /// </summary>
            public byte ACKC
            {
                get { return this.mACKC; }
                // Stores any byte value as given, with no range check.
                set { this.mACKC = value; }
            }

            #endregion
        }
    }
}
