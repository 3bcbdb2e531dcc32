/*
 * Holds the state of SECSEngine's predefined messages: one private field per message object, and
 * inside each message class the nested list classes that mirror its SECS item tree. Each
 * constructor shown hands the engine to its base by ref, keeps it in mEngine and creates the root
 * list object, so a message's item tree can be reached as soon as the message exists. The S2F1
 * tree pairs each record array with a length field and each Any item with a field naming its data
 * type. Leaf fields use CLR types matching the SECS formats, mostly single values in the fixed
 * record and arrays in the variable one.
 */
using System;

using WELVOBEX.Framework.BasisSECSDriver;
using DataItem = WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity.DataItem;

namespace Basis
{
    /// <summary>
    /// SECS Engine : predefined messages and the fields behind their properties
    /// </summary>
    public partial class SECSEngine
    {
        /// <summary>
        /// One field per predefined message; the tests reach the S2F1 message through new
        /// SECSEngine().S2F1.
        /// </summary>
        private clsAreYouThere mAreYouThere;
        private clsOnLineData mOnLineData;
        private clsIAmHere mIAmHere;
        private clsS2F1 mS2F1;
        private clsS2F2 mS2F2;

        public partial class clsOnLineData
        {
            private clsL_ROOT mL_ROOT;

            /// <summary>
            /// On Line Data(Yes) 메시지 생성자
            /// </summary>
            /// <param name="pEngine">BasisSECSDriver의 Engine 객체</param>
            public clsOnLineData(ref Engine pEngine)
                : base(ref pEngine)
            {
                this.mEngine = pEngine;
                // Created here so the message's item fields can be set right after construction.
                this.mL_ROOT = new clsL_ROOT();
            }

            public partial class clsL_ROOT
            {
                private string mMDLN;
                private string mSORTREV;
            }
        }

        public partial class clsIAmHere
        {
            private clsL_ROOT mL_ROOT;

            /// <summary>
            /// Establish Communications Request Acknowledge 메시지 생성자
            /// </summary>
            /// <param name="pEngine">BasisSECSDriver의 Engine 객체</param>
            public clsIAmHere(ref Engine pEngine)
                : base(ref pEngine)
            {
                this.mEngine = pEngine;
                this.mL_ROOT = new clsL_ROOT();
            }
        }

        public partial class clsS2F1
        {
            private clsL_INFO mL_INFO;

            /// <summary>
            /// Even Report Send 메시지 생성자
            /// </summary>
            /// <param name="pEngine">BasisSECSDriver의 Engine 객체</param>
            public clsS2F1(ref Engine pEngine)
                : base(ref pEngine)
            {
                this.mEngine = pEngine;
                // Created eagerly: the tests set L_INFO.L_FIX_Length on a freshly made S2F1 with
                // no other setup.
                this.mL_INFO = new clsL_INFO();
            }

            public partial class clsL_INFO
            {
                /// <summary>
                /// Each length goes with the record array after it. The tests set L_FIX_Length and
                /// L_VAR_Length before indexing L_FIX and L_VAR, and decoding sets both lengths.
                /// </summary>
                private int mL_FIX_Length;
                private clsL_FIX[] mL_FIX;
                private int mL_VAR_Length;
                private clsL_VAR[] mL_VAR;

                public partial class clsL_FIX
                {
                    private clsL_FIX_INFO mL_FIX_INFO;

                    public partial class clsL_FIX_INFO
                    {
                        private string mF_ASC;
                        private byte mF_BIN;
                        private bool[] mF_BOOL;
                        private sbyte[] mF_I1;
                        private short mF_I2;
                        private int mF_I4;
                        private long mF_I8;
                        private byte mF_U1;
                        private ushort mF_U2;
                        private uint mF_U4;
                        private ulong mF_U8;
                        private float mF_F4;
                        private double mF_F8;
                        /// <summary>
                        /// Names the SECS format of the object in mF_ANY; the tests pair Ascii with
                        /// a string and Binary with a byte array.
                        /// </summary>
                        private DataItem.eDataType mF_ANY_Type;
                        private object mF_ANY;
                    }
                }

                public partial class clsL_VAR
                {
                    private clsL_VAR_INFO mL_VAR_INFO;

                    public partial class clsL_VAR_INFO
                    {
                        private string mF_ASC;
                        private byte[] mF_BIN;
                        private bool[] mF_BOOL;
                        private sbyte[] mF_I1;
                        private short[] mF_I2;
                        private int[] mF_I4;
                        private long[] mF_I8;
                        private byte[] mF_U1;
                        private ushort[] mF_U2;
                        private uint[] mF_U4;
                        private ulong[] mF_U8;
                        private float[] mF_F4;
                        private double[] mF_F8;
                        /// <summary>
                        /// As in the fixed record, this type says how to read the object in mF_ANY.
                        /// </summary>
                        private DataItem.eDataType mF_ANY_Type;
                        private object mF_ANY;
                        private int mLength;
                    }
                }
            }
        }

        public partial class clsS2F2
        {
            private byte mACKC;
        }
    }
}
