/*
 * Encodes SECS-II data items into a growing byte list and, when the owner Config asks for it,
 * mirrors each item into two indented texts: an SML-style log in sLogListBody and an XML text in
 * sLogListHeader. A Config must be set before the first WriteItem. WriteItem is then called once
 * per item in message order: a list header with its child count, each child, then a
 * negative-length call that closes the list in the texts only. The byte list, both text buffers
 * and two byte-sized indent counters are shared across calls. Results are read through
 * GetSecs1Bytes, Secs1Data, Secs2Data and GetXmlText, and ResetBuffers empties everything for
 * reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELVOBEX.Framework.BasisSECSDriver.Data.Struct
{
    /// <summary>
    /// Disposing nulls both text buffers and clears the byte list. A disposed block should
    /// therefore not be logged to, read as text or cloned again, since those paths dereference the
    /// null buffers.
    /// </summary>
    public class DataBlock : IDisposable
    {
        /// <summary>
        /// Item tree kept with this block; only SetDataItem and Clone touch it here, and Clone
        /// assigns the result of its Clone call to the copy instead of sharing this reference.
        /// </summary>
        internal DataEntity.DataItem dataItem;

        /// <summary>
        /// XML rendering built by LogXmlItem: one element per line, each ending in CRLF and
        /// indented by PRE_INDEX_WIDTH spaces; returned by GetXmlText.
        /// </summary>
        private StringBuilder sLogListHeader;
        /// <summary>
        /// SML-style rendering built by LogSecs2Item: items separated by CRLF and indented by
        /// INDEX_WIDTH spaces; returned by Secs2Data.
        /// </summary>
        private StringBuilder sLogListBody;
        /// <summary>
        /// Encoded bytes in wire order: for each item its type byte, one to three big-endian length
        /// bytes, then the payload. The same List instance is handed out by GetSecs1Bytes and
        /// Secs1Data and can be replaced by SetSecs1Bytes, so callers hold a live reference, not a
        /// snapshot.
        /// </summary>
        private List<byte> MsgData;
        /// <summary>
        /// Indent of the XML text in spaces, raised by 2 for each opened list and lowered by 2 for
        /// each close; it starts at 4 from the constructors but is set to 6 by ResetBuffers.
        /// </summary>
        private byte PRE_INDEX_WIDTH;
        /// <summary>
        /// Indent of the SML text, 0 at start and after ResetBuffers, moved by 2 per list level.
        /// Being a byte, a close with no matching open wraps it from 0 to 254, so opens and closes
        /// must balance.
        /// </summary>
        private byte INDEX_WIDTH;

        /// <summary>
        /// Supplies SECS1Logger, SECS2Logger and CreateXmlMessage, which WriteItem and Secs1Data
        /// read on every call, so it must be non-null before either runs.
        /// </summary>
        private Config config;
        /// <summary>
        /// Free-form string carried with the block through MemoryData; it starts empty and is
        /// copied by Clone.
        /// </summary>
        private string memoryData;

        internal Config GetOwnerConfig()
        {
            return config;
        }

        internal void SetOwnerConfig(Config value)
        {
            config = value;
        }

        /// <summary>
        /// Leaves config null, so SetOwnerConfig must run before WriteItem or Secs1Data. isLittle
        /// ends up as the host byte order.
        /// </summary>
        internal DataBlock()
        {
            PRE_INDEX_WIDTH = 4;
            memoryData = string.Empty;
            isLittle = true;
            sLogListHeader = new StringBuilder();
            sLogListBody = new StringBuilder();
            MsgData = new List<byte>();
            isLittle = BitConverter.IsLittleEndian;
        }

        /// <summary>
        /// Same initial state as the parameterless constructor but with the owner Config already
        /// set, so WriteItem can be called at once; Clone uses this overload.
        /// </summary>
        internal DataBlock(Config pConfig)
        {
            PRE_INDEX_WIDTH = 4;
            memoryData = string.Empty;
            isLittle = true;
            this.config = pConfig;
            sLogListHeader = new StringBuilder();
            sLogListBody = new StringBuilder();
            MsgData = new List<byte>();
            isLittle = BitConverter.IsLittleEndian;
        }

        /// <summary>
        /// The finalizer releases the buffers through Dispose. MsgData is dropped first, so a list
        /// that a caller still holds (GetSecs1Bytes, SetSecs1Bytes) is not cleared when this block
        /// is collected.
        /// </summary>
        ~DataBlock()
        {
            MsgData = null;
            Dispose();   
        }

        /// <summary>
        /// MsgData is cleared in place before the field is dropped. A list obtained earlier through
        /// GetSecs1Bytes or Secs1Data, or passed in through SetSecs1Bytes, is emptied as well.
        /// </summary>
        public void Dispose()
        {
            sLogListHeader = null;
            sLogListBody = null;
            if (MsgData != null) MsgData.Clear();
            MsgData = null;
        }


        /// <summary>
        /// True on little-endian hosts. Every multi-byte value from BitConverter is then reversed,
        /// so the payload is written most significant byte first whatever the host order.
        /// </summary>
        private bool isLittle;

        /// <summary>
        /// Appends one item. pDataType picks the format, and pIntLength is the element count (the
        /// child count for a list, the character count for ASCII). pObjValue is a scalar or an
        /// array, and pStrDest names the item in both texts. A scalar must be boxed as the exact
        /// CLR type of its format (byte, sbyte, short, ushort, int, uint, float, long, ulong or
        /// double), because the unboxing casts below do not convert. An array must hold at least
        /// pIntLength elements.
        /// </summary>
        internal void WriteItem(string pStrDest, DataEntity.DataItem.eDataType pDataType, int pIntLength, bool pBoolLogFL, object pObjValue)
        {
            // List close marker. In the bytes a list is delimited by the child count in its
            // header, so nothing is emitted here; the log calls see the negative length, lower
            // their indents and write the closing line or tag.
            if (pIntLength < 0)
            {
                if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                {
                    LogSecs2Item(pStrDest, pDataType, pIntLength, string.Empty);
                }
                if (GetOwnerConfig().CreateXmlMessage == true)
                {
                    LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, string.Empty);
                }
                return;
            }


            // Recreates the list if Dispose or a null SetSecs1Bytes left it null, so encoding can
            // continue after either.
            if (MsgData == null) MsgData = new List<byte>();

            // Turns the element count into the byte count the header must carry: 2 per element for
            // I2/U2, 4 for I4/U4/F4, 8 for I8/U8/F8, and the count itself for every other format.
            // For example, 300 U2 values give 600 bytes.
            int vIntByteLength = pIntLength;
            if (pDataType == DataEntity.DataItem.eDataType.I2 || pDataType == DataEntity.DataItem.eDataType.U2)
                vIntByteLength = pIntLength * 2;
            else if (pDataType == DataEntity.DataItem.eDataType.I4 || pDataType == DataEntity.DataItem.eDataType.U4 || pDataType == DataEntity.DataItem.eDataType.F4)
                vIntByteLength = pIntLength * 4;
            else if (pDataType == DataEntity.DataItem.eDataType.I8 || pDataType == DataEntity.DataItem.eDataType.U8 || pDataType == DataEntity.DataItem.eDataType.F8)
                vIntByteLength = pIntLength * 8;

            // Chooses how many length bytes follow: one up to 255, two up to 65535, three above
            // that. The type byte is raised by 1 or 2 to record the same choice, so 600 bytes take
            // the middle branch and pDataType + 1 is written.
            if (vIntByteLength > 65535)
                MsgData.Add(Convert.ToByte(pDataType + 2));
            else if (vIntByteLength > 255)
                MsgData.Add(Convert.ToByte(pDataType + 1));
            else
                MsgData.Add(Convert.ToByte(pDataType));


            // Three-byte length: the byte count is written as a 24-digit binary string and cut
            // into three 8-bit groups, most significant first. For 70000 bytes that is 0x011170,
            // written as 0x01, 0x11, 0x70. The count must stay below 2^24 so the string keeps
            // exactly 24 digits.
            if (vIntByteLength > 65535)
            {
                string strHeaderLength = string.Empty;
                
                if (pDataType == DataEntity.DataItem.eDataType.I2 || pDataType == DataEntity.DataItem.eDataType.U2)
                    strHeaderLength = Convert.ToString(pIntLength * 2, 2).PadLeft(24, '0');
                else if (pDataType == DataEntity.DataItem.eDataType.I4 || pDataType == DataEntity.DataItem.eDataType.U4 || pDataType == DataEntity.DataItem.eDataType.F4)
                    strHeaderLength = Convert.ToString(pIntLength * 4, 2).PadLeft(24, '0');
                else if (pDataType == DataEntity.DataItem.eDataType.I8 || pDataType == DataEntity.DataItem.eDataType.U8 || pDataType == DataEntity.DataItem.eDataType.F8)
                    strHeaderLength = Convert.ToString(pIntLength * 8, 2).PadLeft(24, '0');
                else
                    strHeaderLength = Convert.ToString(pIntLength, 2).PadLeft(24, '0');
                
                MsgData.Add(Convert.ToByte(strHeaderLength.Substring(0, 8), 2));
                MsgData.Add(Convert.ToByte(strHeaderLength.Substring(8, 8), 2));
                MsgData.Add(Convert.ToByte(strHeaderLength.Substring(16), 2));
            }
            else if (vIntByteLength > 255)
            {
                // Two-byte length works the same way with 16 digits: 600 bytes become
                // 0000001001011000, written as 0x02 then 0x58.
                string strHeaderLength = string.Empty;

                if (pDataType == DataEntity.DataItem.eDataType.I2 || pDataType == DataEntity.DataItem.eDataType.U2)
                    strHeaderLength = Convert.ToString(pIntLength * 2, 2).PadLeft(16, '0');
                else if (pDataType == DataEntity.DataItem.eDataType.I4 || pDataType == DataEntity.DataItem.eDataType.U4 || pDataType == DataEntity.DataItem.eDataType.F4)
                    strHeaderLength = Convert.ToString(pIntLength * 4, 2).PadLeft(16, '0');
                else if (pDataType == DataEntity.DataItem.eDataType.I8 || pDataType == DataEntity.DataItem.eDataType.U8 || pDataType == DataEntity.DataItem.eDataType.F8)
                    strHeaderLength = Convert.ToString(pIntLength * 8, 2).PadLeft(16, '0');
                else
                    strHeaderLength = Convert.ToString(pIntLength, 2).PadLeft(16, '0');

                MsgData.Add(Convert.ToByte(strHeaderLength.Substring(0, 8), 2));
                MsgData.Add(Convert.ToByte(strHeaderLength.Substring(8), 2));
            }
            else
            {

                // One-byte length: the byte count itself, at most 255 on this path; 10 U4 values
                // give 40.
                if (pDataType == DataEntity.DataItem.eDataType.I2 || pDataType == DataEntity.DataItem.eDataType.U2)
                    MsgData.Add(Convert.ToByte(pIntLength * 2));
                else if (pDataType == DataEntity.DataItem.eDataType.I4 || pDataType == DataEntity.DataItem.eDataType.U4 || pDataType == DataEntity.DataItem.eDataType.F4)
                    MsgData.Add(Convert.ToByte(pIntLength * 4));
                else if (pDataType == DataEntity.DataItem.eDataType.I8 || pDataType == DataEntity.DataItem.eDataType.U8 || pDataType == DataEntity.DataItem.eDataType.F8)
                    MsgData.Add(Convert.ToByte(pIntLength * 8));
                else
                    MsgData.Add(Convert.ToByte(pIntLength));
            }

            // Scratch for the 8-digit two's-complement strings built for I1 values.
            string Temp = string.Empty;

            // A zero-length item has its header (length 0) already written, so only logging is
            // left, and an empty list logs as a self-closing entry. Negative lengths returned
            // earlier and never reach this point.
            if (pIntLength <=0)
            {
                if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                {
                    LogSecs2Item(pStrDest, pDataType, pIntLength, string.Empty);
                }
                if (GetOwnerConfig().CreateXmlMessage == true)
                {
                    LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, string.Empty);
                }

                return;
            }

            // Writes the payload. Each branch adds the bytes first, then passes the value text to
            // whichever of the SML log and the XML text the Config enables.
            switch (Convert.ToByte(pDataType))
            {
                // A list has no payload of its own. Its children follow as separate WriteItem
                // calls, and the log call here opens a level that the later negative-length call
                // closes.
                case (byte)DataEntity.DataItem.eDataType.List:
                    {
                        if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                        {
                            LogSecs2Item(pStrDest, pDataType, pIntLength, string.Empty);
                        }
                        if (GetOwnerConfig().CreateXmlMessage == true)
                        {
                            LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, string.Empty);
                        }

                        break;
                    }
                case (byte)DataEntity.DataItem.eDataType.Ascii:
                    {
                        // The header above counts pIntLength, so for the item to read back
                        // correctly the string must encode to exactly pIntLength bytes under
                        // Encoding.Default. The logs receive the original string, and the XML text
                        // escapes it.
                        byte[] vByteDatas = Encoding.Default.GetBytes(Convert.ToString(pObjValue));
                        MsgData.AddRange(vByteDatas);

                        if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                        {
                            LogSecs2Item(pStrDest, pDataType, pIntLength, Convert.ToString(pObjValue));
                        }
                        if (GetOwnerConfig().CreateXmlMessage == true)
                        {
                            LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, Convert.ToString(pObjValue));
                        }
                        break;
                    }
                // BOOLEAN: each value becomes one byte, 1 for true and 0 for false.
                case (byte)DataEntity.DataItem.eDataType.Bool:
                    {
                        // Scalar and array are told apart by the runtime type name: any type whose
                        // name ends in [] counts as an array and is then cast to bool[].
                        if (pObjValue.GetType().ToString().EndsWith("[]") == false)
                        {
                            // Convert.ToBoolean also accepts numbers (nonzero is true) and the
                            // strings True and False, so the boxed scalar need not be a bool here.
                            MsgData.Add(Convert.ToByte(Convert.ToBoolean(pObjValue)));
                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                            {
                                LogSecs2Item(pStrDest, pDataType, pIntLength, Convert.ToBoolean(pObjValue).ToString());
                            }
                            if (GetOwnerConfig().CreateXmlMessage == true)
                            {
                                LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, Convert.ToBoolean(pObjValue).ToString());
                            }
                        }
                        else
                        {
                            // The space-separated value text is built only when at least one
                            // rendering is enabled; otherwise the loop further down writes bytes
                            // alone.
                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None || GetOwnerConfig().CreateXmlMessage == true)
                            {
                                // Initial capacity estimates six characters per value, the length
                                // of "False ".
                                StringBuilder vValues;
                                if ((pIntLength * 6) <= Int32.MaxValue)
                                    vValues = new StringBuilder(pIntLength * 6);
                                else
                                    vValues = new StringBuilder(Int32.MaxValue);

                                for (int i = 0; i < pIntLength; i++)
                                {
                                    // Reads the first pIntLength elements. A shorter array throws
                                    // IndexOutOfRangeException here, outside the try, after the
                                    // bytes of earlier elements are already in MsgData.
                                    MsgData.Add(Convert.ToByte(((bool[])pObjValue)[i]));
                                    try
                                    {
                                        // Only the text append is guarded, so a failure while
                                        // building log text does not stop encoding; Trim later
                                        // drops the trailing space.
                                        vValues.Append(Convert.ToString(((bool[])pObjValue)[i]) + " ");
                                    }
                                    catch (Exception) { }
                                }

                                if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                                {
                                    LogSecs2Item(pStrDest, pDataType, pIntLength, vValues.ToString().Trim());
                                }
                                if (GetOwnerConfig().CreateXmlMessage == true)
                                {
                                    LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, vValues.ToString().Trim());
                                }
                                vValues = null;
                            }
                            else
                            {
                                for (int i = 0; i < pIntLength; i++)
                                {
                                    MsgData.Add(Convert.ToByte(((bool[])pObjValue)[i]));
                                }
                            }
                        }
                        break;
                    }
                // Single-byte formats: each element takes one byte, so the byte count and element
                // count agree.
                case (byte)DataEntity.DataItem.eDataType.Binary:
                case (byte)DataEntity.DataItem.eDataType.I1:
                case (byte)DataEntity.DataItem.eDataType.U1:
                    {
                        if (pObjValue.GetType().ToString().EndsWith("[]") == false)
                        {

                            // An sbyte is mapped to its two's-complement byte. Widening to short
                            // and printing base 2 gives 16 digits for a negative value, and the
                            // last 8 are kept: -2 gives 1111111111111110, then 11111110, byte 254.
                            // A value of 5 gives 101, padded to 00000101.
                            if (pDataType == DataEntity.DataItem.eDataType.I1) //sbyte
                            {
                                Temp = Convert.ToString((short)(sbyte)pObjValue, 2).PadLeft(8, '0');
                                Temp = Temp.Substring(Temp.Length - 8);
                                MsgData.Add(Convert.ToByte(Temp, 2));
                            }
                            else
                            {
                                // Binary and U1 scalars unbox straight to byte, so the value must
                                // be boxed as byte.
                                MsgData.Add((byte)pObjValue);
                            }

                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                            {
                                // A scalar I1 logs its signed value, e.g. -2, while the I1 array
                                // path logs the stored byte, 254.
                                LogSecs2Item(pStrDest, pDataType, pIntLength, pObjValue.ToString());
                            }
                            if (GetOwnerConfig().CreateXmlMessage == true)
                            {
                                LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, pObjValue.ToString());
                            }
                        }
                        else
                        {
                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None || GetOwnerConfig().CreateXmlMessage == true)
                            {
                                StringBuilder vValues;
                                // Capacity estimate of four characters per value, as in "255 ".
                                if ((pIntLength * 4) <= Int32.MaxValue)
                                    vValues = new StringBuilder(pIntLength * 4);
                                else    
                                    vValues = new StringBuilder(Int32.MaxValue);

                                // Binary and U1 arrays are cast to byte[]. I1 arrays are cast to
                                // sbyte[] and converted element by element with the same mapping
                                // as the scalar case.
                                if (pDataType != DataEntity.DataItem.eDataType.I1) //sbyte
                                {
                                    // Only the first pIntLength elements are copied, as many as the
                                    // header counts and the text logs.
                                    MsgData.AddRange(((byte[])pObjValue).Take(pIntLength));

                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        try
                                        {
                                            vValues.Append(Convert.ToString(((byte[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        Temp = Convert.ToString((short)((sbyte[])pObjValue)[i], 2).PadLeft(8, '0');
                                        Temp = Temp.Substring(Temp.Length - 8);
                                        MsgData.Add(Convert.ToByte(Temp, 2));

                                        try
                                        {
                                            vValues.Append(Convert.ToByte(Temp, 2) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                                {
                                    LogSecs2Item(pStrDest, pDataType, pIntLength, vValues.ToString().Trim());
                                }
                                if (GetOwnerConfig().CreateXmlMessage == true)
                                {
                                    LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, vValues.ToString().Trim());
                                }
                                vValues = null;
                            }
                            else
                            {
                                // Same bytes as the logging branch above, without building text.
                                if (pDataType != DataEntity.DataItem.eDataType.I1) //sbyte
                                {
                                    MsgData.AddRange(((byte[])pObjValue).Take(pIntLength));
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        Temp = Convert.ToString((short)((sbyte[])pObjValue)[i], 2).PadLeft(8, '0');
                                        Temp = Temp.Substring(Temp.Length - 8);
                                        MsgData.Add(Convert.ToByte(Temp, 2));
                                    }
                                }
                            }
                        }
                    } break;

                // Two-byte integers: 2 bytes per element, reordered to big-endian through
                // isLittle.
                case (byte)DataEntity.DataItem.eDataType.I2:
                case (byte)DataEntity.DataItem.eDataType.U2:
                    {
                        if (pObjValue.GetType().ToString().EndsWith("[]") == false)
                        {
                            byte[] vByteTemp;
                            // U2 unboxes as ushort and I2 as short. For 0x1234 a little-endian
                            // host yields 34 12, which the reversal turns into 12 34.
                            if (pDataType == DataEntity.DataItem.eDataType.U2)
                                vByteTemp = BitConverter.GetBytes((ushort)pObjValue);
                            else    
                                vByteTemp = BitConverter.GetBytes((short)pObjValue);
                            
                            if(isLittle)
                                Array.Reverse(vByteTemp);

                            MsgData.AddRange(vByteTemp);

                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                            {
                                LogSecs2Item(pStrDest, pDataType, pIntLength, pObjValue.ToString());
                            }
                            if (GetOwnerConfig().CreateXmlMessage == true)
                            {
                                LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, pObjValue.ToString());
                            }

                        }
                        else
                        {
                            // The per-element loops exist twice, with and without text building,
                            // so any change to the byte encoding has to be made in both copies.
                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None || GetOwnerConfig().CreateXmlMessage == true)
                            {
                                StringBuilder vValues;
                                // Capacity estimate of about six characters per value, the width
                                // of -32768 or "65535 ".
                                if ((pIntLength * 6) <= Int32.MaxValue)
                                    vValues = new StringBuilder(pIntLength * 6);
                                else    
                                    vValues = new StringBuilder(Int32.MaxValue);

                                byte[] vByteTemp;
                                if (pDataType == DataEntity.DataItem.eDataType.U2)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((ushort[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((ushort[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }

                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((short[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((short[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                                {
                                    LogSecs2Item(pStrDest, pDataType, pIntLength, vValues.ToString().Trim());
                                }
                                if (GetOwnerConfig().CreateXmlMessage == true)
                                {
                                    LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, vValues.ToString().Trim());
                                }
                                vValues = null;
                            }
                            else
                            {
                                if (pDataType == DataEntity.DataItem.eDataType.U2)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((ushort[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((short[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                            }
                        }

                    } break;

                // Four-byte formats: U4 is unboxed as uint, I4 as int and F4 as float.
                // BitConverter gives two's-complement or IEEE 754 bytes, which are reversed to
                // big-endian on little-endian hosts.
                case (byte)DataEntity.DataItem.eDataType.U4:
                case (byte)DataEntity.DataItem.eDataType.I4:
                case (byte)DataEntity.DataItem.eDataType.F4:
                    {
                        if (pObjValue.GetType().ToString().EndsWith("[]") == false)
                        {
                            byte[] vByteTemp;
                            // The boxed value must match exactly: an int boxed for a U4 item
                            // throws InvalidCastException here.
                            if (pDataType == DataEntity.DataItem.eDataType.U4)
                                vByteTemp = BitConverter.GetBytes((uint)pObjValue);
                            else if (pDataType == DataEntity.DataItem.eDataType.I4)
                                vByteTemp = BitConverter.GetBytes((int)pObjValue);
                            else
                                vByteTemp = BitConverter.GetBytes((float)pObjValue);

                            if(isLittle)
                                Array.Reverse(vByteTemp);

                            MsgData.AddRange(vByteTemp);

                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                            {
                                LogSecs2Item(pStrDest, pDataType, pIntLength, pObjValue.ToString());
                            }
                            if (GetOwnerConfig().CreateXmlMessage == true)
                            {
                                LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, pObjValue.ToString());
                            }
                        }
                        else
                        {
                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None || GetOwnerConfig().CreateXmlMessage == true)
                            {
                                StringBuilder vValues;
                                // Capacity estimate of eleven characters per value, the width of
                                // -2147483648.
                                if ((pIntLength * 11) <= Int32.MaxValue)
                                    vValues = new StringBuilder(pIntLength * 11);
                                else    
                                    vValues = new StringBuilder(Int32.MaxValue);

                                byte[] vByteTemp;
                                if (pDataType == DataEntity.DataItem.eDataType.U4)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((uint[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((uint[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                else if (pDataType == DataEntity.DataItem.eDataType.I4)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((int[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((int[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((float[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((float[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                                {
                                    LogSecs2Item(pStrDest, pDataType, pIntLength, vValues.ToString().Trim());
                                }
                                if (GetOwnerConfig().CreateXmlMessage == true)
                                {
                                    LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, vValues.ToString().Trim());
                                }
                                vValues = null;
                            }
                            else
                            {
                                if (pDataType == DataEntity.DataItem.eDataType.U4)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((uint[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                                else if (pDataType == DataEntity.DataItem.eDataType.I4)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((int[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((float[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                            }
                        }
                    } break;

                // Eight-byte formats follow the same pattern with ulong, long and double; a double
                // 1.0 is written as 3F F0 00 00 00 00 00 00.
                case (byte)DataEntity.DataItem.eDataType.U8:
                case (byte)DataEntity.DataItem.eDataType.I8:
                case (byte)DataEntity.DataItem.eDataType.F8:
                    {
                        if (pObjValue.GetType().ToString().EndsWith("[]") == false)
                        {
                            byte[] vByteTemp;
                            if (pDataType == DataEntity.DataItem.eDataType.U8)
                                vByteTemp = BitConverter.GetBytes((ulong)pObjValue);
                            else if (pDataType == DataEntity.DataItem.eDataType.I8)
                                vByteTemp = BitConverter.GetBytes((long)pObjValue);
                            else
                                vByteTemp = BitConverter.GetBytes((double)pObjValue);

                            if(isLittle)
                                Array.Reverse(vByteTemp);

                            MsgData.AddRange(vByteTemp);

                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                            {
                                LogSecs2Item(pStrDest, pDataType, pIntLength, pObjValue.ToString());
                            }
                            if (GetOwnerConfig().CreateXmlMessage == true)
                            {
                                LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, pObjValue.ToString());
                            }
                        }
                        else
                        {
                            if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None || GetOwnerConfig().CreateXmlMessage == true)
                            {
                                StringBuilder vValues;
                                // Capacity estimate of twenty characters per value, the width of
                                // 18446744073709551615.
                                if ((pIntLength * 20) <= Int32.MaxValue)
                                    vValues = new StringBuilder(pIntLength * 20);
                                else    
                                    vValues = new StringBuilder(Int32.MaxValue);

                                byte[] vByteTemp;
                                if (pDataType == DataEntity.DataItem.eDataType.U8)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((ulong[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((ulong[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                else if (pDataType == DataEntity.DataItem.eDataType.I8)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((long[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((long[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        vByteTemp = BitConverter.GetBytes(((double[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);

                                        try
                                        {
                                            vValues.Append(Convert.ToString(((double[])pObjValue)[i]) + " ");
                                        }
                                        catch (Exception) { }
                                    }
                                }
                                if (GetOwnerConfig().SECS2Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                                {
                                    LogSecs2Item(pStrDest, pDataType, pIntLength, vValues.ToString().Trim());
                                }
                                if (GetOwnerConfig().CreateXmlMessage == true)
                                {
                                    LogXmlItem(pStrDest, pDataType, pIntLength, pBoolLogFL, vValues.ToString().Trim());
                                }

                                vValues = null;
                            }
                            else
                            {
                                if (pDataType == DataEntity.DataItem.eDataType.U8)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((ulong[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                                else if (pDataType == DataEntity.DataItem.eDataType.I8)
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((long[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < pIntLength; i++)
                                    {
                                        byte[] vByteTemp = BitConverter.GetBytes(((double[])pObjValue)[i]);
                                        if (isLittle)
                                            Array.Reverse(vByteTemp);

                                        MsgData.AddRange(vByteTemp);
                                    }
                                }
                            }
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Appends one entry to the SML-style text. A list opens with "&lt; [n" and raises
        /// INDEX_WIDTH by 2, closes with "&gt;" after lowering it, and writes "&lt; [0]/&gt;" when
        /// empty. Every other item becomes &lt;TYPE[n] 'value'&gt;&lt;/dest&gt; at the current
        /// indent, with TYPE taken from the enum name, or BOOLEAN for the boolean formats.
        /// </summary>
        internal void LogSecs2Item(string pStrDest, DataEntity.DataItem.eDataType pDataType, int pIntLength, string pStrMsg)
        {
            // The CRLF separator goes before every entry except the first, so the text never ends
            // with a newline.
            if (sLogListBody.Length > 0) sLogListBody.Append("\r\n");

            // The +1 and +2 cases make type values raised as in WriteItem's header byte log like
            // the base type; WriteItem itself always passes pDataType unraised.
            switch (Convert.ToByte(pDataType))
            {
                case (byte)DataEntity.DataItem.eDataType.List:
                case (byte)DataEntity.DataItem.eDataType.List + 1:
                case (byte)DataEntity.DataItem.eDataType.List + 2:

                    if (pIntLength < 0)
                    {
                        // Outdent before writing, so the ">" lines up with its "< [n". After one
                        // open INDEX_WIDTH is 2, and the close is written at column 0.
                        INDEX_WIDTH -= 2;
                        sLogListBody.Append("".PadLeft(INDEX_WIDTH) + ">");
                        return;
                    }
                    else if (pIntLength == 0)
                    {
                        sLogListBody.Append("".PadLeft(INDEX_WIDTH) + "< [" + pIntLength.ToString() + "]" + "/>");
                        return;
                    }
                    else
                    {
                        // The open line is left without a closing bracket; the children appear on
                        // the following lines two spaces deeper.
                        sLogListBody.Append("".PadLeft(INDEX_WIDTH) + "< [" + pIntLength.ToString());
                        INDEX_WIDTH += 2;
                    }
                    break;

                case (byte)DataEntity.DataItem.eDataType.Bool:
                case (byte)DataEntity.DataItem.eDataType.Bool + 1:
                case (byte)DataEntity.DataItem.eDataType.Bool + 2:
                    sLogListBody.Append("".PadLeft(INDEX_WIDTH) + "<BOOLEAN[" + pIntLength.ToString() + "] '" + pStrMsg + "'" + ">" + "</" + pStrDest + ">");
                    break;

                default:
                    // Convert.ToString of the enum yields its member name, such as U4, which
                    // becomes the tag text.
                    sLogListBody.Append("".PadLeft(INDEX_WIDTH) + "<" + Convert.ToString((DataEntity.DataItem.eDataType)pDataType) +
                    "[" + pIntLength.ToString() + "] '" + pStrMsg + "'" + ">" + "</" + pStrDest + ">");
                    break;
            }
        }

        /// <summary>
        /// Appends one XML line. Lists become an opening tag that raises PRE_INDEX_WIDTH by 2, a
        /// closing tag written after lowering it, or a self-closing tag when empty. Each other item
        /// becomes an element named pStrDest holding the escaped value. pStrDest is used as the
        /// element name unchanged, so it must already be a valid XML name.
        /// </summary>
        internal void LogXmlItem(string pStrDest, DataEntity.DataItem.eDataType pDataType, int pIntLength, bool pBoolLogFL, string pStrMsg)
        {
            switch (Convert.ToByte(pDataType))
            {
                case (byte)DataEntity.DataItem.eDataType.List:
                case (byte)DataEntity.DataItem.eDataType.List + 1:
                case (byte)DataEntity.DataItem.eDataType.List + 2:
                    if (pIntLength < 0)
                    {
                        // Outdent first so the closing tag sits at the same column as its opening
                        // tag.
                        PRE_INDEX_WIDTH -= 2;
                        sLogListHeader.Append("".PadLeft(PRE_INDEX_WIDTH) + "</" + pStrDest + ">" + "\r\n");
                    }
                    else if (pIntLength == 0)
                    {
                        sLogListHeader.Append("".PadLeft(PRE_INDEX_WIDTH) + "<" + pStrDest + "/>" + "\r\n");
                    }
                    else
                    {
                        sLogListHeader.Append("".PadLeft(PRE_INDEX_WIDTH) + "<" + pStrDest + ">" + "\r\n");
                        PRE_INDEX_WIDTH += 2;
                    }
                    break;

                default:
                    // SecurityElement.Escape replaces <, >, &, " and ' with entity references, so
                    // a value a<b is written as a&lt;b.
                    sLogListHeader.Append("".PadLeft(PRE_INDEX_WIDTH) + "<" + pStrDest + ">" + System.Security.SecurityElement.Escape(pStrMsg) + "</" + pStrDest + ">" + "\r\n");
                    break;
            }

        }

        /// <summary>
        /// Empties the byte list in place, so a list a caller holds is emptied too, and clears both
        /// text buffers. Indents are reset to 6 for XML and 0 for SML, so the next WriteItem starts
        /// a new message. Buffers left null by Dispose are skipped, not recreated.
        /// </summary>
        internal void ResetBuffers()
        {
            if (MsgData != null) MsgData.Clear();
            if (sLogListHeader != null) sLogListHeader.Remove(0, sLogListHeader.Length);
            PRE_INDEX_WIDTH = 6;
            if (sLogListBody != null) sLogListBody.Remove(0, sLogListBody.Length);
            INDEX_WIDTH = 0;
        }

        /// <summary>
        /// Returns the live list, not a copy. Later WriteItem or ResetBuffers calls change what the
        /// caller holds, and the result is null after Dispose.
        /// </summary>
        internal List<byte> GetSecs1Bytes()
        {
            return MsgData;
        }

        /// <summary>
        /// Takes the caller's list by reference: later WriteItem calls append to it, and
        /// ResetBuffers or Dispose clear it.
        /// </summary>
        internal void SetSecs1Bytes(List<byte> pbyteData)
        {
            this.MsgData = pbyteData;
        }


        /// <summary>
        /// Returns the XML text as accumulated; it holds lines only if CreateXmlMessage was on
        /// during WriteItem.
        /// </summary>
        internal string GetXmlText()
        {
            return sLogListHeader.ToString();
        }

        /// <summary>
        /// Copies both texts and the bytes into the fresh buffers of a new block sharing this
        /// Config, along with MemoryData and the Clone of dataItem. The indent counters are not
        /// copied: the clone starts at 4 and 0, so items written to it inside an open list indent
        /// as if at top level.
        /// </summary>
        public DataBlock Clone()
        {
            DataBlock clone = new DataBlock(GetOwnerConfig());
            clone.sLogListBody.Append(sLogListBody.ToString());
            clone.sLogListHeader.Append(sLogListHeader.ToString());
            clone.MsgData.AddRange(GetSecs1Bytes());
            clone.dataItem = dataItem.Clone();
            clone.MemoryData = MemoryData;

            return clone;
        }

        /// <summary>
        /// Exposes the live byte list only when SECS-I logging is enabled in the Config and returns
        /// null otherwise, even when bytes exist; GetSecs1Bytes returns the list either way.
        /// </summary>
        public List<byte> Secs1Data
        {
            get
            {
                if(GetOwnerConfig().SECS1Logger.LogApplyMode != SECSLogger.eLogApplyMode.None)
                    return MsgData;


                return null;
            }
        }
        /// <summary>
        /// SML-style text as accumulated; it stays empty if the SECS-II logger mode was None during
        /// every WriteItem.
        /// </summary>
        public string Secs2Data { get { return sLogListBody.ToString(); } }
        public string MemoryData { get { return memoryData; } set { memoryData = value; } }

        /// <summary>
        /// Stores the reference as given; Clone later copies it through its Clone method.
        /// </summary>
        internal void SetDataItem(DataEntity.DataItem value)
        {
            dataItem = value;
        }
    }
}
