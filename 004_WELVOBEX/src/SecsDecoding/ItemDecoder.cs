/*
 * Decodes SECS-II message bodies held in a byte array, either into schema-described data objects
 * or, with no schema, into log entries only. DecodeItems walks a DataItem tree alongside the
 * bytes. For each child it reads a format byte and a one- to three-byte length, checks both
 * through CheckDataFormat and CheckDataCount, then recurses for a list or hands the payload to a
 * per-type Parse method that writes values into same-named properties by reflection. DecodeMessage
 * walks the same layout with null object and item, so the Parse methods only log. Both share a ref
 * index that every step moves forward.
 */
using System;
using System.Text;
using System.Reflection;

using WELVOBEX.Framework.BasisSECSDriver;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity;
using DataEntity = WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity;


namespace SecsDecoding
{
    /// <summary>
    /// Item 정보 Parsing Class
    /// </summary>
    internal class ItemDecoder
    {
        #region Field

        /// <summary>
        /// Byte Order
        /// </summary>
        /// <remarks>
        /// true : Little Endian<br /> / false : Big Endian
        /// </remarks>
        private bool _IsLittleEndian = true;

        /// <summary>
        /// Driver Config
        /// </summary>
        private Config _Config;
        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        internal ItemDecoder(Config config)
        {

            // Every decode and parse step reads its logging switches (SECS2Logger.LogApplyMode and
            // CreateXmlMessage) from this config, so it must be set before any decode call. No
            // method reassigns it.
            _Config = config;

            // Replaces the field's initial true with the host's real byte order. Each multi-byte
            // parser reverses a value's bytes before conversion only when this is true, because
            // the code reads every wire value most significant byte first.
            _IsLittleEndian = BitConverter.IsLittleEndian;

        }

        /// <summary>
        /// Item 정보 Parsing
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="dataObject">Data Object</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="index">Index</param>
        /// <param name="msgBytes">Message</param>
        internal void DecodeItems(ref DataBlock dataBlock, object dataObject, DataEntity.DataItem dataItem, ref int index, byte[] msgBytes)
        {
            // Reads one child of dataItem per loop pass, starting at index, and leaves index on
            // the first byte after the last child. A mismatch between wire and schema, in format
            // or in count, throws InvalidException at once. Index is then left inside the failing
            // item, and properties already written for earlier children stay as written. For a
            // list child it calls itself with that list's schema node and nested object, so the
            // call depth follows the nesting of the message.
            byte bDataFormat = 0;

            // Holds the value of the length field. For scalar types that is a byte count; for a
            // list it is the number of child items.
            int _DataCount = 0;

            string _ByteData = "";

            // Reused for every reflective lookup below. Each property name comes from the child's
            // DataName, sometimes with a _Length or _Type suffix appended.
            System.Reflection.PropertyInfo pi_Data = null;
            // _tmpDataObject is the object that receives child i in this pass; _DataObject is not
            // read below.
            object _DataObject = null, _tmpDataObject = null;

            // dataItem.Length is taken as the number of children to read. Each pass consumes one
            // complete item, header and payload, from msgBytes.
            for (int i = 0; i < dataItem.Length; i++)
            {
                // When the target is an array, detected from its type name ending in [], schema
                // child i is written into element i. The array therefore needs at least
                // dataItem.Length elements. Otherwise every child writes into the same object.
                if (dataObject.GetType().ToString().EndsWith("[]"))
                {
                    _tmpDataObject = ((object[])dataObject)[i];
                }
                else
                {
                    _tmpDataObject = dataObject;
                }

                // The post-increment leaves index on the first length byte, which the branches
                // below read next.
                bDataFormat = msgBytes[index++];

                // The format check runs before any length byte is read, so a rejected item throws
                // with index just past its format byte.
                if (!CheckDataFormat(bDataFormat, dataItem.GetChildren()[i].GetDataType()))
                {
                    throw new WELVOBEX.Framework.BasisSECSDriver.Exceptions.InvalidException();
                }

                // A child declared Any accepts whatever format arrives. Its number of length bytes
                // therefore comes from the low two bits of the format byte, not from the declared
                // type.
                if (dataItem.GetChildren()[i].GetDataType() == DataEntity.DataItem.eDataType.Any)
                {
                    //1Byte인지 체크진행
                    if (Convert.ToString(bDataFormat, 2).PadLeft(8, '0').EndsWith("01"))
                    {
                        // Example: format byte 65 is 01000001 in binary and ends in 01, so one
                        // length byte follows and its value is the count.
                        _DataCount = Convert.ToInt32(msgBytes[index++]);
                    }
                    //2Byte인지 체크진행
                    else if (Convert.ToString(bDataFormat, 2).PadLeft(8, '0').EndsWith("10"))
                    {
                        // Two length bytes are joined as a big-endian number by concatenating
                        // their 8-bit binary strings. Bytes 0x01 and 0x2C give 0000000100101100,
                        // which parses to 300.
                        _ByteData = Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') + Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0');
                        _DataCount = Convert.ToInt32(_ByteData, 2);
                    }
                    //3Byte인지 체크진행
                    else if (Convert.ToString(bDataFormat, 2).PadLeft(8, '0').EndsWith("11"))
                    {
                        // Three length bytes combine the same way into a 24-bit count. The largest
                        // is 16777215, well inside Int32.
                        _ByteData = Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') + Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') +
                             Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0');
                        _DataCount = Convert.ToInt32(_ByteData, 2);
                    }
                }
                else
                {
                    //1Byte인지 체크진행
                    if (bDataFormat == (byte)dataItem.GetChildren()[i].GetDataType())
                    {
                        _DataCount = msgBytes[index++];
                    }

                    //2Byte인지 체크진행
                    if (bDataFormat == ((byte)dataItem.GetChildren()[i].GetDataType() + 1))
                    {
                        _ByteData = Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') + Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0');
                        _DataCount = Convert.ToInt32(_ByteData, 2);
                    }
                    //3Byte인지 체크진행
                    else if (bDataFormat == ((byte)dataItem.GetChildren()[i].GetDataType() + 2))
                    {
                        // Same 24-bit big-endian join as in the Any branch, used for a declared
                        // type sent with three length bytes.
                        _ByteData = Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') + Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') +
                        Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0');
                        _DataCount = Convert.ToInt32(_ByteData, 2);
                    }
                }

                // Records the received count on the schema child. It is set before the count check
                // below, so it is updated even when that check then throws.
                dataItem.GetChildren()[i].SetLength(_DataCount);

                // Any items are validated against the type carried by the format byte itself, cast
                // to eDataType; declared items are validated against their declared type. Either
                // way CheckDataCount compares the length field with GetDefineLength scaled by the
                // element size.
                if (dataItem.GetChildren()[i].GetDataType() == DataEntity.DataItem.eDataType.Any)
                {
                    // Example: a fixed child declared with define length 3 whose arriving format
                    // casts to U4 must carry exactly 12 bytes, or this throws.
                    if (!CheckDataCount(_DataCount, (DataEntity.DataItem.eDataType)bDataFormat, dataItem.GetChildren()[i].GetDefineLength(), dataItem.GetChildren()[i].Fixed))
                    {
                        throw new WELVOBEX.Framework.BasisSECSDriver.Exceptions.InvalidException();
                    }
                }
                else
                {
                    if (!CheckDataCount(_DataCount, dataItem.GetChildren()[i].GetDataType(), dataItem.GetChildren()[i].GetDefineLength(), dataItem.GetChildren()[i].Fixed))
                    {
                        throw new WELVOBEX.Framework.BasisSECSDriver.Exceptions.InvalidException();
                    }
                }

                // For Any items, the received type is stored in a companion property named
                // DataName plus _Type, so the data object records what came over the wire. The
                // value stored is the whole format byte cast to eDataType, length bits included.
                if (dataItem.GetChildren()[i].GetDataType() == DataEntity.DataItem.eDataType.Any)
                {
                    pi_Data = _tmpDataObject.GetType().GetProperty(dataItem.GetChildren()[i].DataName + "_Type");
                    pi_Data.SetValue(_tmpDataObject, (DataEntity.DataItem.eDataType)bDataFormat, null);
                }

                // The switch is on the raw format byte, so one type can appear under up to three
                // values that differ only in their length bits. List, ASCII, boolean and binary
                // list three each; the numeric types list one. A numeric item with a longer length
                // field therefore reaches the default and throws.
                switch (bDataFormat)
                {
                    //List
                    case 1:
                    case 2:
                    case 3:
                        // Only variable-length lists get their received item count written into
                        // DataName_Length. Fixed lists keep the count given by their schema.
                        if (!dataItem.GetChildren()[i].Fixed)
                        {
                            pi_Data = _tmpDataObject.GetType().GetProperty(dataItem.GetChildren()[i].DataName + "_Length");
                            pi_Data.SetValue(_tmpDataObject, (DataEntity.DataItem.eDataType)_DataCount, null);
                        }
                        // The list's own property holds the nested object, or array of objects,
                        // that the recursive call fills in. It must already exist, because the
                        // recursion reads its runtime type.
                        pi_Data = _tmpDataObject.GetType().GetProperty(dataItem.GetChildren()[i].DataName);
                        object _SubData = pi_Data.GetValue(_tmpDataObject, null);

                        // A nonzero LogApplyMode turns on SECS-II logging. The opening entry
                        // carries the item count and no value. It is written before the children
                        // so that their entries appear nested under it.
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.GetChildren()[i].DataName, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount, string.Empty);
                        }
                        // The XML log gets the same opening entry plus the schema's Fixed flag,
                        // again before any child.
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.GetChildren()[i].DataName, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount, dataItem.GetChildren()[i].Fixed, string.Empty);
                        }

                        // The recursion moves index past every child of this list. On return,
                        // index sits on the next sibling's format byte, ready for the next pass of
                        // this loop.
                        DecodeItems(ref dataBlock, _SubData, dataItem.GetChildren()[i], ref index, msgBytes);
                        // A closing entry, marked by count -1, is written only for a non-empty
                        // list. An empty list appears as a single entry with count 0, in both
                        // logs.
                        if (_DataCount > 0)
                        {
                            if (_Config.CreateXmlMessage)
                            {
                                dataBlock.LogXmlItem(dataItem.GetChildren()[i].DataName, (DataEntity.DataItem.eDataType)bDataFormat, -1, dataItem.GetChildren()[i].Fixed, string.Empty);
                            }

                            if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                            {
                                dataBlock.LogSecs2Item(dataItem.GetChildren()[i].DataName, (DataEntity.DataItem.eDataType)bDataFormat, -1, string.Empty);
                            }
                        }
                        break;

                    //ASCII
                    case 65:
                    case 66:
                    case 67:
                        // Parse methods receive index by value and never move it. The caller adds
                        // the byte count afterwards, so index lands on the next item's format
                        // byte. Example: a 5-character ASCII item whose data starts at byte 20
                        // leaves index at 25.
                        ParseAscii(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //Boolean
                    case 37:
                    case 38:
                    case 39:
                        // Each boolean takes one byte, so _DataCount is both the byte count and
                        // the value count. A length of 0 still calls the parser, which only logs.
                        ParseBoolean(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //Binary
                    case 33:
                    case 34:
                    case 35:
                    //U1
                    case 165:
                        // Binary and U1 both carry one byte per value and share one parser. The
                        // format cast passed along keeps each log entry labelled with the type
                        // that actually arrived.
                        ParseBinary(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;
                    //I1
                    case 101:
                        // One signed byte per value; the parser turns each raw byte into a
                        // two's-complement sbyte.
                        ParseI1(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //I2
                    case 105:
                        // _DataCount is a byte count here. ParseI2 divides it by two to get the
                        // number of values, while index still advances by bytes; 6 bytes are 3
                        // values and index moves 6.
                        ParseI2(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //I8
                    case 97:
                        // Eight bytes per value; index advances by the full byte count, for
                        // example 16 bytes for two values.
                        ParseI8(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //U2
                    case 169:
                        // Two bytes per unsigned value. Only a one-byte length field reaches this
                        // case, so the payload is at most 255 bytes.
                        ParseU2(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //U4
                    case 177:
                        // Four bytes per unsigned value; a 12-byte payload is three UInt32 values,
                        // and index moves 12.
                        ParseU4(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //I4
                    case 113:
                        // Four bytes per signed value, decoded by ParseI4 in the same big-endian
                        // way as U4.
                        ParseI4(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //U8
                    case 161:
                        // Eight bytes per unsigned value, decoded by ParseU8.
                        ParseU8(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //F4
                    case 145:
                        // Four bytes per single-precision value, converted with
                        // BitConverter.ToSingle after byte-order handling.
                        ParseF4(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    //F8
                    case 129:
                        ParseF8(ref dataBlock, msgBytes, index, _tmpDataObject, dataItem.GetChildren()[i], (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                        index = index + _DataCount;
                        break;

                    // Any format byte not listed, including one that passed the Any check, throws
                    // InvalidException and ends the whole decode.
                    default:
                        throw new WELVOBEX.Framework.BasisSECSDriver.Exceptions.InvalidException();
                }
            }
        }

        /// <summary>
        /// Secs Meg Data Format Check
        /// </summary>
        /// <param name="formatByte">Data Format[Byte]</param>
        /// <param name="dataType">eSecs2Data DataType</param>
        /// <returns>Check Result</returns>
        private bool CheckDataFormat(byte formatByte, DataEntity.DataItem.eDataType dataType)
        {
            //2Byte, 3Byte인지 체크진행
            if (formatByte == ((byte)dataType + 1) || formatByte == ((byte)dataType + 2))
            {
                // Reached when the format byte is the declared value plus one or two, the same
                // type with a two- or three-byte length field. Only list, ASCII, binary and
                // boolean may use a longer length field; every other declared type is rejected
                // here. An I4 item must therefore arrive with a one-byte length.
                switch (dataType)
                {
                    case DataEntity.DataItem.eDataType.List:
                    case DataEntity.DataItem.eDataType.Ascii:
                    case DataEntity.DataItem.eDataType.Binary:
                    case DataEntity.DataItem.eDataType.Bool:
                        break;

                    default:
                        return false;
                }
            }
            else if (formatByte == (byte)dataType)
            {
            }
            else if (dataType == DataEntity.DataItem.eDataType.Any)
            {
            }
            else
            {
                // The format byte is neither the declared type nor an allowed longer-length form,
                // and the item is not Any. The wire type disagrees with the schema, and
                // DecodeItems throws.
                return false;
            }

            // True for an exact match, for an allowed longer-length variant of list, ASCII, binary
            // or boolean, and for any format byte when the declared type is Any.
            return true;
        }

        /// <summary>
        /// Secs Meg Data Count Check
        /// </summary>
        /// <param name="dataCount">Data Count</param>
        /// <param name="dataType">eSecs2Data DataType</param>
        /// <param name="count">Count</param>
        /// <param name="isFixed">Fix</param>
        /// <returns>Check Result</returns>
        private bool CheckDataCount(int dataCount, DataEntity.DataItem.eDataType dataType, int count, bool isFixed)
        {
            // Converts the schema's element count into bytes and compares it with the length field
            // dataCount. Types not named below, such as list, ASCII, binary, boolean, I1 and U1,
            // keep size 1. A list's child count is therefore compared directly with its define
            // length.
            int _SecsTypeSize;

            _SecsTypeSize = 1;

            // Two bytes per value for I2 and U2; a define length of 4 allows up to 8 bytes.
            if (dataType == DataEntity.DataItem.eDataType.I2 || dataType == DataEntity.DataItem.eDataType.U2)
            {
                _SecsTypeSize = 2;
            }
            else if (dataType == DataEntity.DataItem.eDataType.I4 || dataType == DataEntity.DataItem.eDataType.U4 || dataType == DataEntity.DataItem.eDataType.F4)
            {
                // Four bytes per value for I4, U4 and F4.
                _SecsTypeSize = 4;
            }
            else if (dataType == DataEntity.DataItem.eDataType.I8 || dataType == DataEntity.DataItem.eDataType.U8 || dataType == DataEntity.DataItem.eDataType.F8)
            {
                // Eight bytes per value for I8, U8 and F8.
                _SecsTypeSize = 8;
            }

            // Fixed items need exactly count times size bytes. A fixed U4 of 3 values must send
            // 12; 8 or 16 fails.
            if (isFixed)
            {
                if ((count * _SecsTypeSize) != dataCount)
                {
                    return false;
                }
            }
            else
            {
                // Variable items may send fewer bytes but not more. A variable U2 with define
                // length 4 accepts 0 to 8 bytes and rejects 10. Zero always passes this branch.
                if ((count * _SecsTypeSize) < dataCount)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Item 정보 Parsing
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="index">Index</param>
        /// <param name="itemCount">Item Count</param>
        /// <param name="msgBytes">Message</param>
        internal void DecodeMessage(ref DataBlock dataBlock, ref int index, int itemCount, byte[] msgBytes)
        {
            // Decodes without a schema and only produces log entries. itemCount 0 means read to
            // the end of msgBytes; a positive value stops after that many items, as used for a
            // list's children. Unlike DecodeItems, each step leaves index on the last byte of its
            // item, and the loop's trailing increment moves it onto the next header.
            byte bDataFormat;

            int _DataCount;
            string _ByteData;

            // Counts only the items started at this nesting level; each recursive call keeps its
            // own count.
            int _ReadItemCount = 0;

            try
            {
                // Throws when the thread stack is nearly used up, which deeply nested lists could
                // otherwise cause. The catch below turns that into a console message and stops
                // only this level.
                System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

                bDataFormat = 0;
                _DataCount = 0;
                _ByteData = "";

                // Running out of bytes also ends the loop. A list whose stated count exceeds the
                // remaining data simply stops at the end of the buffer.
                while (index < msgBytes.Length)
                {
                    // A positive itemCount bounds the loop. The top-level call passes 0 and reads
                    // every item up to the end of the array.
                    if (itemCount > 0)
                    {
                        if (_ReadItemCount >= itemCount)
                        {
                            // The previous pass already moved index onto the next header with its
                            // trailing increment, and the caller's own trailing increment will
                            // move it again, so one is taken back here. Example: children end at
                            // byte 8 and index is 9 here; it becomes 8, and the list case's
                            // index++ returns it to 9.
                            index -= 1;
                            break;
                        }
                    }
                    _ReadItemCount += 1;
                    // The count is raised before the header is read, so an item cut short by the
                    // end of the buffer still counts as started.
                    bDataFormat = msgBytes[index++];


                    //1Byte인지 체크진행
                    if (Convert.ToString(bDataFormat, 2).PadLeft(8, '0').EndsWith("01"))
                    {
                        // With no schema, the low two bits of the format byte alone decide how
                        // many length bytes follow; 01 means one.
                        _DataCount = Convert.ToInt32(msgBytes[index++]);
                    }
                    //2Byte인지 체크진행
                    else if (Convert.ToString(bDataFormat, 2).PadLeft(8, '0').EndsWith("10"))
                    {
                        // Two length bytes form a big-endian count through the same binary-string
                        // join used in DecodeItems.
                        _ByteData = Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') + Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0');
                        _DataCount = Convert.ToInt32(_ByteData, 2);
                    }
                    //3Byte인지 체크진행
                    else if (Convert.ToString(bDataFormat, 2).PadLeft(8, '0').EndsWith("11"))
                    {
                        _ByteData = Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') + Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0') + Convert.ToString(msgBytes[index++], 2).PadLeft(8, '0');
                        _DataCount = Convert.ToInt32(_ByteData, 2);
                    }

                    // Non-list cases call the parsers with a null object and item, so the parsers
                    // only log. Index is then set to the item's last byte, one short of the next
                    // header. Example: a 4-byte U4 whose data starts at 10 sets index to 13, and
                    // the loop's increment gives 14.
                    switch (bDataFormat)
                    {
                        //List
                        case 1:
                        case 2:
                        case 3:
                            // List entries here carry an empty name, because there is no schema to
                            // name them.
                            if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                            {
                                dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount, string.Empty);
                            }
                            if (_Config.CreateXmlMessage)
                            {
                                // With no schema the XML entry is always marked fixed.
                                dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount, true, string.Empty);
                            }

                            // A count of 0 would read on without limit, so an empty list reads
                            // no children and the next item starts where its header ended.
                            if (_DataCount > 0)
                                DecodeMessage(ref dataBlock, ref index, _DataCount, msgBytes);
                            else
                                index -= 1;

                            // As in DecodeItems, a closing entry with count -1 follows only a
                            // non-empty list.
                            if (_DataCount > 0)
                            {
                                if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                                {
                                    dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)bDataFormat, -1, string.Empty);
                                }
                                if (_Config.CreateXmlMessage)
                                {
                                    dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)bDataFormat, -1, true, string.Empty);
                                }
                            }
                            break;

                        //ASCII
                        case 65:
                        case 66:
                        case 67:
                            ParseAscii(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            // Subtracting one matches the loop's trailing increment. For an empty
                            // ASCII item, index goes back to the last length byte and the
                            // increment returns it to the next header.
                            index = index + (_DataCount - 1);
                            break;

                        //Boolean
                        case 37:
                        case 38:
                        case 39:
                            ParseBoolean(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            // Same position rule for booleans: one byte per value, and index ends
                            // on the last one.
                            index = index + (_DataCount - 1);
                            break;

                        //Binary
                        case 33:
                        case 34:
                        case 35:
                        //U1
                        case 165:
                            ParseBinary(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            // Binary and U1 share one parser; index ends on the last data byte.
                            index = index + (_DataCount - 1);
                            break;
                        //I1
                        case 101:
                            ParseI1(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            index = index + (_DataCount - 1);
                            break;

                        //I2
                        case 105:
                            ParseI2(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            // For I2 the byte count is still what moves index; 4 bytes of data
                            // move it 3, then the loop adds 1.
                            index = index + (_DataCount - 1);
                            break;

                        //I8
                        case 97:
                            ParseI8(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            // For I8, a 16-byte payload moves index 15 before the loop's
                            // increment.
                            index = index + (_DataCount - 1);
                            break;

                        //U2
                        case 169:
                            ParseU2(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            index = index + (_DataCount - 1);
                            break;

                        //U4
                        case 177:
                            ParseU4(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            // U4 follows the same rule, with the byte count rather than the value
                            // count deciding the move.
                            index = index + (_DataCount - 1);
                            break;

                        //I4
                        case 113:
                            ParseI4(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            index = index + (_DataCount - 1);
                            break;

                        //U8
                        case 161:
                            ParseU8(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            index = index + (_DataCount - 1);
                            break;

                        //F4
                        case 145:
                            ParseF4(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            index = index + (_DataCount - 1);
                            break;

                        //F8
                        case 129:
                            ParseF8(ref dataBlock, msgBytes, index, null, null, (DataEntity.DataItem.eDataType)bDataFormat, _DataCount);
                            // F8 likewise; the parser turns the bytes into doubles for the log
                            // only.
                            index = index + (_DataCount - 1);
                            break;


                        // An unlisted format byte produces no log entry. Its length bytes have
                        // already been consumed, and the loop's increment then moves one byte
                        // further.
                        default:
                            break;
                    }

                    // Shared trailing step. Each case leaves index on its item's last byte, or,
                    // for an empty item, on its last header byte, so this moves onto the next
                    // format byte.
                    index++;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as reading past the end of a truncated buffer, is written to
                // the console and ends only this call. Index keeps the position reached, and an
                // enclosing call continues its own loop from there.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 U4 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseU4(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes from startIndex as big-endian 32-bit unsigned values,
            // dataLength / 4 of them. With a schema item, it stores them in dataObject's DataName
            // property, as an array or a single value, and logs them. With a null item, as called
            // from DecodeMessage, it only logs, and only when a log is enabled. It never moves the
            // caller's index.
            UInt32 _DataValue = 0;

            UInt32[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;


            System.Text.StringBuilder _FinalMessage = null;

            // Schema-bound path: dataObject must expose properties named after dataItem.DataName,
            // since every lookup below uses that name.
            if (dataItem != null)
            {
                // Variable-length items record how many values arrived, counted in values rather
                // than bytes: 12 bytes store 3.
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    pi_Data.SetValue(dataObject, dataLength / 4, null);
                }

                // Array storage is used when more than one value arrived, or when the schema lets
                // the item vary and defines more than one. A variable item with room for 3 that
                // receives one value still gets a one-element array.
                if (dataLength / 4 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (UInt32[])pi_Data.GetValue(dataObject, null);

                    // A missing array is created at the received size. An existing array is
                    // resized for variable items; for fixed items it is reused as is, DecodeItems
                    // having already checked the count against the schema.
                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new UInt32[dataLength / 4], null);
                        o_DataObject = (UInt32[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        // Array.Resize allocates a new array, so it is written back through the
                        // setter; otherwise the property would keep the old one.
                        Array.Resize<UInt32>(ref o_DataObject, dataLength / 4);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    // Values are formatted into a delimited string only when one of the two logs
                    // will use it. Otherwise the plain loop below fills the array without building
                    // text.
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // The capacity allows eleven characters per value, enough for the ten
                        // digits of UInt32.MaxValue plus one more. It is only a starting size; the
                        // builder grows if needed.
                        if (dataLength / 4 * 11 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 4 * 11);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            // On a little-endian host the four bytes are reversed in msgBytes,
                            // converted, and reversed back, so the shared buffer is unchanged for
                            // later reads. Example: bytes 00 00 01 02 give 258.
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToUInt32(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt32(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            // A failure while appending only loses that value's text; the value is
                            // already in the array and decoding continues.
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        //Message Log
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            // The joined values, with surrounding whitespace trimmed, go out as
                            // one entry whose count is the number of values, not bytes.
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            // The XML entry carries the schema's Fixed flag, unlike the log-only
                            // path, which always passes true.
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToUInt32(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt32(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }
                    o_DataObject = null;
                }
                else if (dataLength / 4 > 0)
                {
                    // Exactly one value and no array required: it is stored directly, so the
                    // property must accept a UInt32.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 4);
                        _DataValue = BitConverter.ToUInt32(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 4);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToUInt32(msgBytes, startIndex);
                    }
                    // The property is looked up again here because pi_Data may still point at the
                    // _Length property.
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, _DataValue.ToString());
                    }
                }
                else
                {
                    // No values: the property is left unchanged, and only an entry with count 0
                    // and an empty value is logged.
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path for DecodeMessage. Nothing is read unless a log is enabled,
                    // and every entry has an empty name and fixed set to true.
                    if (dataLength / 4 > 1)
                    {
                        // Same capacity estimate as the schema path. The values are only formatted
                        // and logged, never stored.
                        if (dataLength / 4 * 11 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 4 * 11);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }
                        j = 0;
                        // Same reverse, convert, restore sequence as above, so msgBytes is left as
                        // it was.
                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToUInt32(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt32(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength / 4 > 0)
                    {
                        // A single value is logged as plain text with no delimiter added.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 4);
                            _DataValue = BitConverter.ToUInt32(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 4);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToUInt32(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        // An empty U4 item is logged with count 0 and no value.
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 I1 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseI1(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes from startIndex as signed bytes, one per value, storing and
            // logging them for a schema item or only logging for a null item. Each byte is
            // reinterpreted as two's complement through a binary string. The caller's index is
            // untouched.
            sbyte _DataValue = 0;

            sbyte[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _TempData = string.Empty;
            string _LogDataFormat = string.Empty;

            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                // For I1 the byte count and the value count are the same, so dataLength is stored
                // unchanged.
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    pi_Data.SetValue(dataObject, dataLength, null);
                }

                // Same rule as the other parsers: an array when more than one value arrived, or
                // when a variable item may hold more than one.
                if (dataLength > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (sbyte[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        // A missing array is created with dataLength elements, one per received
                        // byte.
                        pi_Data.SetValue(dataObject, new byte[dataLength], null);
                        o_DataObject = (sbyte[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<sbyte>(ref o_DataObject, dataLength);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Four characters per value cover the widest sbyte text, -128, before the
                        // delimiter.
                        if (dataLength * 4 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength * 4);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            // The byte becomes an 8-character binary string. The Substring keeps
                            // the last eight characters, which for a padded byte is the whole
                            // string.
                            _TempData = Convert.ToString(msgBytes[i], 2).PadLeft(8, '0');
                            _TempData = _TempData.Substring(_TempData.Length - 8);

                            // With base 2, Convert.ToSByte reads the eight bits as two's
                            // complement: 11111111 gives -1, 10000000 gives -128, 01111111 gives
                            // 127.
                            _DataValue = Convert.ToSByte(_TempData, 2);
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, _FinalMessage.ToString().Trim()); ;
                        }

                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            _TempData = Convert.ToString(msgBytes[i], 2).PadLeft(8, '0');
                            _TempData = _TempData.Substring(_TempData.Length - 8);

                            _DataValue = Convert.ToSByte(_TempData, 2);
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength > 0)
                {
                    // Single value: the same two's-complement conversion, stored directly, so the
                    // property must accept an sbyte.
                    _TempData = Convert.ToString(msgBytes[startIndex], 2).PadLeft(8, '0');
                    _TempData = _TempData.Substring(_TempData.Length - 8);

                    _DataValue = Convert.ToSByte(_TempData, 2);
                    // The property is fetched again by DataName, because pi_Data may still refer
                    // to DataName_Length.
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, _DataValue.ToString());
                    }
                }
                else
                {
                    // Zero bytes: no property is written, and the logs get an entry with count 0.
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    //Message Log
                    if (dataLength > 1)
                    {
                        // Log-only path with several values: each byte is converted and joined;
                        // nothing is stored.
                        if (dataLength * 4 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength * 4);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            _TempData = Convert.ToString(msgBytes[i], 2).PadLeft(8, '0');
                            _TempData = _TempData.Substring(_TempData.Length - 8);

                            _DataValue = Convert.ToSByte(_TempData, 2);
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, _FinalMessage.ToString().Trim());
                        }

                        _FinalMessage = null;
                    }
                    else if (dataLength > 0)
                    {
                        // Log-only single value: converted the same way and logged without a
                        // delimiter.
                        _TempData = Convert.ToString(msgBytes[startIndex], 2).PadLeft(8, '0');
                        _TempData = _TempData.Substring(_TempData.Length - 8);

                        _DataValue = Convert.ToSByte(_TempData, 2);
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 Binary, U1 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseBinary(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes Binary and U1 payloads, one byte per value with no conversion. With a schema
            // item, it copies the bytes into a byte array or a single byte property and logs them;
            // with a null item, it only logs. The caller's index is untouched.
            byte[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;

            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    pi_Data.SetValue(dataObject, dataLength, null);
                }

                // Array storage follows the shared rule: more than one byte arrived, or a variable
                // item defines room for more than one.
                if (dataLength > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (byte[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        // A new array gets one element per received byte; an existing variable
                        // array is resized to the same count below.
                        pi_Data.SetValue(dataObject, new byte[dataLength], null);
                        o_DataObject = (byte[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<byte>(ref o_DataObject, dataLength);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Four characters per value cover 255 plus one more; this is a starting
                        // capacity only.
                        if (dataLength * 4 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength * 4);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            // Bytes are copied as they are, and logged as decimal numbers, so 0xFF
                            // appears as 255.
                            o_DataObject[j++] = msgBytes[i];
                            try
                            {
                                _FinalMessage.Append(msgBytes[i].ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            o_DataObject[j++] = msgBytes[i];
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength > 0)
                {
                    // Single byte: stored directly, so the property must accept a byte.
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, msgBytes[startIndex], null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, Convert.ToString(msgBytes[startIndex]));
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, Convert.ToString(msgBytes[startIndex]));
                    }
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path: several bytes are joined as decimal text; nothing is stored.
                    if (dataLength > 1)
                    {
                        if (dataLength * 4 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength * 4);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            try
                            {
                                // Each byte is appended as its decimal value followed by the
                                // delimiter.
                                _FinalMessage.Append(msgBytes[i].ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength > 0)
                    {
                        // A single byte is logged as its decimal value.
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, Convert.ToString(msgBytes[startIndex]));
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, Convert.ToString(msgBytes[startIndex]));
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 U2 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseU2(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as big-endian 16-bit unsigned values, dataLength / 2 of
            // them. With a schema item, it stores them in an array or a single UInt16 property and
            // logs them; with a null item, it only logs. The caller's index is untouched.
            UInt16 _DataValue = 0;

            UInt16[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;

            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    // Counts in values: a 6-byte payload records 3.
                    pi_Data.SetValue(dataObject, dataLength / 2, null);
                }

                // An array is used when more than one value arrived, or when a variable item
                // defines more than one.
                if (dataLength / 2 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (UInt16[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new UInt16[dataLength / 2], null);
                        o_DataObject = (UInt16[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<UInt16>(ref o_DataObject, dataLength / 2);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }


                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Six characters per value cover 65535 plus one more; the builder grows if
                        // the delimiter needs more room.
                        if (dataLength / 2 * 6 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 2 * 6);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 2)
                        {
                            // Two bytes are swapped, converted and swapped back on a little-endian
                            // host. Example: 01 00 gives 256, and msgBytes ends unchanged.
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 2);
                                _DataValue = BitConverter.ToUInt16(msgBytes, i);
                                Array.Reverse(msgBytes, i, 2);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt16(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 2)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 2);
                                _DataValue = BitConverter.ToUInt16(msgBytes, i);
                                Array.Reverse(msgBytes, i, 2);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt16(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength / 2 > 0)
                {
                    // Exactly two bytes, one value: stored directly as a UInt16.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 2);
                        _DataValue = BitConverter.ToUInt16(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 2);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToUInt16(msgBytes, startIndex);
                    }
                    // Looks the property up again by DataName; pi_Data may hold the _Length
                    // property from above.
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, dataItem.Fixed, _DataValue.ToString());
                    }
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path with more than one value: decode, join and log, without
                    // storing anything.
                    if (dataLength / 2 > 1)
                    {
                        if (dataLength / 2 * 6 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 2 * 6);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 2)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 2);
                                _DataValue = BitConverter.ToUInt16(msgBytes, i);
                                Array.Reverse(msgBytes, i, 2);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt16(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength / 2 > 0)
                    {
                        // Log-only single value, decoded with the same swap and restore.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 2);
                            _DataValue = BitConverter.ToUInt16(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 2);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToUInt16(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 Boolean Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseBoolean(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes one byte per boolean, where any nonzero byte is true. With a schema item, it
            // stores the results in a bool array or a single bool property and logs them; with a
            // null item, it only logs. The caller's index is untouched.
            bool[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;


            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    pi_Data.SetValue(dataObject, dataLength, null);
                }

                // Array storage when more than one byte arrived, or when a variable item defines
                // more than one.
                if (dataLength > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (bool[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new bool[dataLength], null);
                        o_DataObject = (bool[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<bool>(ref o_DataObject, dataLength);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Six characters per value cover False plus one more.
                        if ((dataLength * 6) <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength * 6);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            // Convert.ToBoolean turns 0 into false and any other byte into true,
                            // so 0x01 and 0xFF both store true.
                            o_DataObject[j++] = Convert.ToBoolean(msgBytes[i]);
                            try
                            {
                                _FinalMessage.Append(Convert.ToBoolean(msgBytes[i]).ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            o_DataObject[j++] = Convert.ToBoolean(msgBytes[i]);
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength > 0)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    // A single byte is stored directly as a bool, and logged as True or False.
                    pi_Data.SetValue(dataObject, Convert.ToBoolean(msgBytes[startIndex]), null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, Convert.ToBoolean(msgBytes[startIndex]).ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, Convert.ToBoolean(msgBytes[startIndex]).ToString());
                    }
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path: each byte is logged as True or False, joined by the
                    // delimiter.
                    if (dataLength > 1)
                    {
                        if (dataLength * 6 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength * 6);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i++)
                        {
                            try
                            {
                                // The conversion is repeated here because nothing else holds the
                                // value on this path.
                                _FinalMessage.Append(Convert.ToBoolean(msgBytes[i]).ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength > 0)
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, Convert.ToBoolean(msgBytes[startIndex]).ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, Convert.ToBoolean(msgBytes[startIndex]).ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 A Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseAscii(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as a single string, with no element splitting and no
            // _Length property. The schema path stores the string and logs it; the null-item path
            // only logs. The string is produced even when no log is enabled.
            string _DataValue = string.Empty;

            // Uses the runtime's default encoding for the conversion. A zero length yields an
            // empty string, which is stored and logged as such.
            _DataValue = Encoding.Default.GetString(msgBytes, startIndex, dataLength);

            if (dataItem != null)
            {
                // The target property must accept a string; one string is written whatever the
                // item's Fixed setting.
                System.Reflection.PropertyInfo pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                pi_Data.SetValue(dataObject, _DataValue, null);
                pi_Data = null;

                // The logged count is the byte count, which for single-byte text equals the number
                // of characters.
                if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                {
                    dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, _DataValue);
                }
                if (_Config.CreateXmlMessage)
                {
                    dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength, dataItem.Fixed, _DataValue);
                }
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                {
                    // Log-only entry with an empty name and fixed set to true.
                    dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, _DataValue);
                }
                if (_Config.CreateXmlMessage)
                {
                    dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength, true, _DataValue);
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 I4 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseI4(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as big-endian 32-bit signed values, dataLength / 4 of them.
            // With a schema item, it stores them in an Int32 array or a single property and logs
            // them; with a null item, it only logs. The caller's index is untouched.
            Int32 _DataValue = 0;
            Int32[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;
            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    // The stored count is in values: 8 bytes record 2.
                    pi_Data.SetValue(dataObject, dataLength / 4, null);
                }

                // An array is used for more than one value, or for a variable item whose schema
                // allows more than one.
                if (dataLength / 4 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (Int32[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new Int32[dataLength / 4], null);
                        o_DataObject = (Int32[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<Int32>(ref o_DataObject, dataLength / 4);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Eleven characters per value cover -2147483648 with no extra; it is only
                        // the initial capacity.
                        if ((dataLength / 4 * 11) <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 4 * 11);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            // Byte order is handled as for U4. Example: FF FF FF FE gives -2 once
                            // read most significant byte first.
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToInt32(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt32(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }

                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToInt32(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt32(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength / 4 > 0)
                {
                    // One value: reversed, converted and restored, then stored directly as an
                    // Int32.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 4);
                        _DataValue = BitConverter.ToInt32(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 4);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToInt32(msgBytes, startIndex);
                    }
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, _DataValue.ToString());
                    }
                    _FinalMessage = null;
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    //Message Log
                    if (dataLength / 4 > 1)
                    {
                        // Log-only path with several values: decoded and joined, never stored.
                        if (dataLength / 4 * 11 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 4 * 11);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToInt32(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt32(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, _FinalMessage.ToString().Trim());
                        }

                        _FinalMessage = null;
                    }
                    else if (dataLength / 4 > 0)
                    {
                        // Log-only single value, logged without a delimiter.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 4);
                            _DataValue = BitConverter.ToInt32(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 4);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToInt32(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 I2 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseI2(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as big-endian 16-bit signed values, dataLength / 2 of them.
            // With a schema item, it stores them in an Int16 array or a single property and logs
            // them; with a null item, it only logs. The caller's index is untouched.
            Int16 _DataValue = 0;
            Int16[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;

            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    // The stored count is in values: 4 bytes record 2.
                    pi_Data.SetValue(dataObject, dataLength / 2, null);
                }

                // Array storage for more than one value, or for a variable item that may hold more
                // than one.
                if (dataLength / 2 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (Int16[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new Int16[dataLength / 2], null);
                        o_DataObject = (Int16[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<Int16>(ref o_DataObject, dataLength / 2);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Six characters per value cover -32768; a starting capacity only.
                        if ((dataLength / 2 * 6) <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 2 * 6);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 2)
                        {
                            // Two bytes swapped, converted and swapped back. Example: FF 9C gives
                            // -100.
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 2);
                                _DataValue = BitConverter.ToInt16(msgBytes, i);
                                Array.Reverse(msgBytes, i, 2);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt16(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }

                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 2)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 2);
                                _DataValue = BitConverter.ToInt16(msgBytes, i);
                                Array.Reverse(msgBytes, i, 2);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt16(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength / 2 > 0)
                {
                    // A single value is stored directly as an Int16.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 2);
                        _DataValue = BitConverter.ToInt16(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 2);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToInt16(msgBytes, startIndex);
                    }
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, dataItem.Fixed, _DataValue.ToString());
                    }
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path for several I2 values; nothing is stored.
                    if (dataLength / 2 > 1)
                    {
                        if (dataLength / 2 * 6 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 2 * 6);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 2)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 2);
                                _DataValue = BitConverter.ToInt16(msgBytes, i);
                                Array.Reverse(msgBytes, i, 2);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt16(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, true, _FinalMessage.ToString().Trim());
                        }

                        _FinalMessage = null;
                    }
                    else if (dataLength / 2 > 0)
                    {
                        // Log-only single value, using the same swap and restore.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 2);
                            _DataValue = BitConverter.ToInt16(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 2);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToInt16(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 2, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 I8 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseI8(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as big-endian 64-bit signed values, dataLength / 8 of them.
            // With a schema item, it stores them in an Int64 array or a single property and logs
            // them; with a null item, it only logs. The caller's index is untouched.
            Int64 _DataValue = 0;

            Int64[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;

            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    // The stored count is in values: 16 bytes record 2.
                    pi_Data.SetValue(dataObject, dataLength / 8, null);
                }

                // Array storage for more than one value, or for a variable item that may hold more
                // than one.
                if (dataLength / 8 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (Int64[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new Int64[dataLength / 8], null);
                        o_DataObject = (Int64[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        // The resized array replaces the old one through the setter, so the
                        // property holds exactly the received count.
                        Array.Resize<Int64>(ref o_DataObject, dataLength / 8);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Twenty characters per value cover -9223372036854775808; a starting
                        // capacity only.
                        if (dataLength / 8 * 20 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 8 * 20);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            // All eight bytes are reversed in msgBytes, converted and reversed
                            // back. Example: 00 00 00 00 00 00 01 00 gives 256.
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToInt64(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt64(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToInt64(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt64(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength / 8 > 0)
                {
                    // One value: stored directly as an Int64.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 8);
                        _DataValue = BitConverter.ToInt64(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 8);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToInt64(msgBytes, startIndex);
                    }
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, _DataValue.ToString());
                    }
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path for several I8 values; decoded and joined, never stored.
                    if (dataLength / 8 > 1)
                    {
                        if (dataLength / 8 * 20 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 8 * 20);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToInt64(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToInt64(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength / 8 > 0)
                    {
                        // Log-only single value, logged without a delimiter.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 8);
                            _DataValue = BitConverter.ToInt64(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 8);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToInt64(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 U8 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseU8(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as big-endian 64-bit unsigned values, dataLength / 8 of
            // them. With a schema item, it stores them in a UInt64 array or a single property and
            // logs them; with a null item, it only logs. The caller's index is untouched.
            UInt64 _DataValue = 0;

            UInt64[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;

            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    // The stored count is in values: 24 bytes record 3.
                    pi_Data.SetValue(dataObject, dataLength / 8, null);
                }

                if (dataLength / 8 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (UInt64[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new UInt64[dataLength / 8], null);
                        o_DataObject = (UInt64[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<UInt64>(ref o_DataObject, dataLength / 8);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Twenty characters per value exceed the twenty digits of UInt64.MaxValue
                        // by none; the builder grows for delimiters.
                        if (dataLength / 8 * 20 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 8 * 20);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            // Same eight-byte reverse, convert and restore as I8, read as
                            // unsigned, so FF repeated eight times gives 18446744073709551615.
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToUInt64(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt64(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToUInt64(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt64(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength / 8 > 0)
                {
                    // One value: stored directly as a UInt64.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 8);
                        _DataValue = BitConverter.ToUInt64(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 8);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToUInt64(msgBytes, startIndex);
                    }
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, _DataValue.ToString());
                    }
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path for several U8 values; nothing is stored.
                    if (dataLength / 8 > 1)
                    {
                        if (dataLength / 8 * 20 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 8 * 20);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToUInt64(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToUInt64(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength / 8 > 0)
                    {
                        // Log-only single value, decoded the same way.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 8);
                            _DataValue = BitConverter.ToUInt64(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 8);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToUInt64(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 F4 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseF4(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as big-endian single-precision floats, dataLength / 4 of
            // them. With a schema item, it stores them in a Single array or a single property and
            // logs them; with a null item, it only logs. Values are logged with the current
            // culture's formatting.
            Single _DataValue = 0;
            Single[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;
            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    pi_Data.SetValue(dataObject, dataLength / 4, null);
                }

                // Array storage for more than one value, or for a variable item that may hold more
                // than one.
                if (dataLength / 4 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (Single[])pi_Data.GetValue(dataObject, null);
                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new Single[dataLength / 4], null);
                        o_DataObject = (Single[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<Single>(ref o_DataObject, dataLength / 4);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Eleven characters per value is a starting size; longer float text makes
                        // the builder grow.
                        if (dataLength / 4 * 11 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 4 * 11);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            // The four bytes are reversed, converted with ToSingle and restored.
                            // Example: 3F 80 00 00 gives 1.
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToSingle(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToSingle(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                // ToString uses the current culture, so the decimal separator in
                                // the logs can differ between machines.
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToSingle(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToSingle(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength / 4 > 0)
                {
                    // One value: stored directly as a Single.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 4);
                        _DataValue = BitConverter.ToSingle(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 4);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToSingle(msgBytes, startIndex);
                    }
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, _DataValue.ToString());
                    }
                    _FinalMessage = null;
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path for several F4 values; decoded and joined, never stored.
                    if (dataLength / 4 > 1)
                    {
                        if (dataLength / 4 * 11 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 4 * 11);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 4)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 4);
                                _DataValue = BitConverter.ToSingle(msgBytes, i);
                                Array.Reverse(msgBytes, i, 4);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToSingle(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength / 4 > 0)
                    {
                        // Log-only single value, decoded with the same reverse and restore.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 4);
                            _DataValue = BitConverter.ToSingle(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 4);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToSingle(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 4, true, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item 정보 Parsing(Item Data 중 F8 Data Type인 경우)
        /// </summary>
        /// <param name="dataBlock">DataBlock</param>
        /// <param name="msgBytes">Message</param>
        /// <param name="startIndex">Index</param>
        /// <param name="dataObject">Item Class Instance</param>
        /// <param name="dataItem">Item 정의</param>
        /// <param name="dataType">Data Type</param>
        /// <param name="dataLength">Data Byte 수</param>
        private void ParseF8(ref DataBlock dataBlock, byte[] msgBytes, int startIndex, object dataObject, DataEntity.DataItem dataItem, DataEntity.DataItem.eDataType dataType, int dataLength)
        {
            // Decodes dataLength bytes as big-endian double-precision floats, dataLength / 8 of
            // them. With a schema item, it stores them in a double array or a single property and
            // logs them; with a null item, it only logs. Values are logged with the current
            // culture's formatting.
            double _DataValue = 0.0;
            double[] o_DataObject = null;
            int j = 0;

            System.Reflection.PropertyInfo pi_Data = null;
            string _LogDataFormat = string.Empty;
            System.Text.StringBuilder _FinalMessage = null;

            if (dataItem != null)
            {
                if (!dataItem.Fixed)
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName + "_Length");
                    pi_Data.SetValue(dataObject, dataLength / 8, null);
                }

                // Array storage for more than one value, or for a variable item that may hold more
                // than one.
                if (dataLength / 8 > 1 || (!dataItem.Fixed && dataItem.GetDefineLength() > 1))
                {
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    o_DataObject = (double[])pi_Data.GetValue(dataObject, null);

                    if (o_DataObject == null)
                    {
                        pi_Data.SetValue(dataObject, new double[dataLength / 8], null);
                        o_DataObject = (double[])pi_Data.GetValue(dataObject, null);
                    }
                    else if (!dataItem.Fixed)
                    {
                        Array.Resize<double>(ref o_DataObject, dataLength / 8);
                        pi_Data.SetValue(dataObject, o_DataObject, null);
                    }

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                    {
                        // Twenty characters per value is a starting size; longer double text makes
                        // the builder grow.
                        if (dataLength / 8 * 20 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 8 * 20);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToDouble(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToDouble(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                            try
                            {
                                // As with F4, the logged text follows the current culture.
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, _FinalMessage.ToString().Trim());
                        }

                        _FinalMessage = null;
                    }
                    else
                    {
                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToDouble(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToDouble(msgBytes, i);
                            }
                            o_DataObject[j++] = _DataValue;
                        }
                    }

                    o_DataObject = null;
                }
                else if (dataLength / 8 > 0)
                {
                    // One value: stored directly as a double.
                    if (_IsLittleEndian)
                    {
                        Array.Reverse(msgBytes, startIndex, 8);
                        _DataValue = BitConverter.ToDouble(msgBytes, startIndex);
                        Array.Reverse(msgBytes, startIndex, 8);
                    }
                    else
                    {
                        _DataValue = BitConverter.ToDouble(msgBytes, startIndex);
                    }
                    pi_Data = dataObject.GetType().GetProperty(dataItem.DataName);
                    pi_Data.SetValue(dataObject, _DataValue, null);

                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _DataValue.ToString());
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, _DataValue.ToString());
                    }
                }
                else
                {
                    if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                    {
                        dataBlock.LogSecs2Item(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, string.Empty);
                    }
                    if (_Config.CreateXmlMessage)
                    {
                        dataBlock.LogXmlItem(dataItem.DataName, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, dataItem.Fixed, string.Empty);
                    }
                }
                pi_Data = null;
                return;
            }
            else
            {
                //Message Log
                if ((int)_Config.SECS2Logger.LogApplyMode != 0 || _Config.CreateXmlMessage)
                {
                    // Log-only path for several F8 values; nothing is stored.
                    if (dataLength / 8 > 1)
                    {
                        if (dataLength / 8 * 20 <= System.Int32.MaxValue)
                        {
                            _FinalMessage = new StringBuilder(dataLength / 8 * 20);
                        }
                        else
                        {
                            _FinalMessage = new StringBuilder(System.Int32.MaxValue);
                        }

                        for (int i = startIndex; i < (startIndex + dataLength); i += 8)
                        {
                            if (_IsLittleEndian)
                            {
                                Array.Reverse(msgBytes, i, 8);
                                _DataValue = BitConverter.ToDouble(msgBytes, i);
                                Array.Reverse(msgBytes, i, 8);
                            }
                            else
                            {
                                _DataValue = BitConverter.ToDouble(msgBytes, i);
                            }
                            try
                            {
                                _FinalMessage.Append(_DataValue.ToString() + CI_Data.cs_Delimiter);
                            }
                            catch (Exception ex)
                            {
                                //Message Log 생략
                            }
                        }

                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _FinalMessage.ToString().Trim());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, _FinalMessage.ToString().Trim());
                        }
                        _FinalMessage = null;
                    }
                    else if (dataLength / 8 > 0)
                    {
                        // Log-only single value, logged without a delimiter.
                        if (_IsLittleEndian)
                        {
                            Array.Reverse(msgBytes, startIndex, 8);
                            _DataValue = BitConverter.ToDouble(msgBytes, startIndex);
                            Array.Reverse(msgBytes, startIndex, 8);
                        }
                        else
                        {
                            _DataValue = BitConverter.ToDouble(msgBytes, startIndex);
                        }
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, _DataValue.ToString());
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, _DataValue.ToString());
                        }
                    }
                    else
                    {
                        if ((int)_Config.SECS2Logger.LogApplyMode != 0)
                        {
                            dataBlock.LogSecs2Item(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, string.Empty);
                        }
                        if (_Config.CreateXmlMessage)
                        {
                            dataBlock.LogXmlItem(string.Empty, (DataEntity.DataItem.eDataType)dataType, dataLength / 8, true, string.Empty);
                        }
                    }
                }
            }
        }
    }
}
