/*
 * Converts SECS-II data items between a TreeNode of MessageNode children and their wire bytes, and
 * turns wire bytes into indented SECS-II text. The four parallel tables below are looked up by
 * row. Encoding finds the row from the node's item type, and decoding finds it from the format
 * byte with its low two bits masked off. EncodeItem builds each item's body before its header and
 * recurses into list children. DecodeItem reads a header, recurses for lists and otherwise hands
 * each fixed-size value to ValueText. Numbers travel big-endian and are reversed from
 * BitConverter's order on little-endian machines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using WELVOBEX.Tools.BasisSECSSimulator.Component;

namespace WELVOBEX.Tools.BasisSECSSimulator.Processor
{
    /// <summary>
    /// SECS-II item encoding: a format byte (type code and the count of length bytes), one to
    /// three length bytes, then the value bytes in big-endian order. A list's length is its item
    /// count.
    /// </summary>
    public static class SecsItemCodec
    {
        // Item type, SECS-II name, format code and bytes per value, in one row each.
        private static readonly string[] ItemTypes = { MessageNode.ITEM_TYPE_LIST, MessageNode.ITEM_TYPE_BINARY, MessageNode.ITEM_TYPE_BOOLEAN, MessageNode.ITEM_TYPE_ASCII, MessageNode.ITEM_TYPE_INT8, MessageNode.ITEM_TYPE_INT1, MessageNode.ITEM_TYPE_INT2, MessageNode.ITEM_TYPE_INT4, MessageNode.ITEM_TYPE_FLOAT8, MessageNode.ITEM_TYPE_FLOAT4, MessageNode.ITEM_TYPE_UINT8, MessageNode.ITEM_TYPE_UINT1, MessageNode.ITEM_TYPE_UINT2, MessageNode.ITEM_TYPE_UINT4 };
        /// <summary>
        /// The rows must stay in step across all four tables. EncodeItem and DecodeItem also match
        /// row 0 (list) and row 3 (ASCII) by index, so reordering the rows breaks both directions.
        /// </summary>
        private static readonly string[] SecsNames = { "L", "B", "BOOLEAN", "A", "I8", "I1", "I2", "I4", "F8", "F4", "U8", "U1", "U2", "U4" };
        /// <summary>
        /// Each code has its low two bits clear to hold the length-byte count, and the codes must
        /// be distinct for the decode lookup; U1 with one length byte is 0xA4 | 1 = 0xA5.
        /// </summary>
        private static readonly byte[] Codes = { 0x00, 0x20, 0x24, 0x40, 0x60, 0x64, 0x68, 0x70, 0x80, 0x90, 0xA0, 0xA4, 0xA8, 0xB0 };
        /// <summary>
        /// Used only when decoding: a value's byte length must be a multiple of its size, and
        /// ValueText reads this many bytes per value.
        /// </summary>
        private static readonly int[] Sizes = { 1, 1, 1, 1, 8, 1, 2, 4, 8, 4, 8, 1, 2, 4 };

        /// <summary>
        /// Encodes the data items under a header node, in tree order.
        /// </summary>
        public static byte[] Encode(TreeNode pHeader)
        {
            List<byte> o = new List<byte>();
            // Each child is cast to MessageNode, so any other TreeNode type among the children
            // throws InvalidCastException.
            foreach (MessageNode tNode in pHeader.Nodes)
                EncodeItem(o, tNode);
            return o.ToArray();
        }

        private static void EncodeItem(List<byte> pOut, MessageNode pNode)
        {
            int row = Array.IndexOf(ItemTypes, pNode.ItemType);
            if (row < 0)
                throw new FormatException("Unknown item type '" + pNode.ItemType + "' of " + pNode.ItemName);

            // The body is built first because its length decides how many length bytes the header
            // needs.
            List<byte> body = new List<byte>();
            int length;
            if (row == 0)
            {
                // A list's length is its child count, not its byte count; each child writes its
                // own header into body.
                length = pNode.Nodes.Count;
                foreach (MessageNode tChild in pNode.Nodes)
                    EncodeItem(body, tChild);
            }
            else if (row == 3)
            {
                // The ASCII length is the byte count of the encoded text, so it can differ from
                // the character count.
                body.AddRange(Encoding.Default.GetBytes(pNode.Value));
                length = body.Count;
            }
            else
            {
                // Values are "|"-separated; an empty entry (one that failed its type check) is
                // left out.
                foreach (string tValue in pNode.Value.Split('|'))
                {
                    if (tValue.Trim().Length > 0)
                        body.AddRange(ValueBytes(pNode.ItemType, tValue.Trim()));
                }
                // Length counts bytes, not values: U2 "1|2" gives 4 bytes and length 4.
                length = body.Count;
            }

            // At least one length byte is written, even for length 0. For example, length 300 is
            // over 0xFF, so the two bytes 0x01 0x2C follow the format byte.
            int lengthBytes = length > 0xFFFF ? 3 : (length > 0xFF ? 2 : 1);
            pOut.Add((byte)(Codes[row] | lengthBytes));
            // Length bytes go most significant first; the byte cast keeps the low eight bits of
            // each shift.
            for (int i = lengthBytes - 1; i >= 0; i--)
                pOut.Add((byte)(length >> (8 * i)));
            pOut.AddRange(body);
        }

        private static byte[] ValueBytes(string pItemType, string pValue)
        {
            byte[] bytes;
            switch (pItemType)
            {
                case MessageNode.ITEM_TYPE_BINARY:
                // Binary and U1 text is parsed as a decimal number from 0 to 255; any other text
                // throws from byte.Parse.
                case MessageNode.ITEM_TYPE_UINT1: return new byte[] { byte.Parse(pValue) };
                // Signed bytes keep their bit pattern, so -1 is sent as 0xFF.
                case MessageNode.ITEM_TYPE_INT1: return new byte[] { (byte)sbyte.Parse(pValue) };
                case MessageNode.ITEM_TYPE_BOOLEAN:
                    string tUpper = pValue.ToUpper();
                    // Only TRUE or YES, in any case, gives 1; any other text gives 0 rather than
                    // an error.
                    return new byte[] { (byte)(tUpper == "TRUE" || tUpper == "YES" ? 1 : 0) };
                case MessageNode.ITEM_TYPE_INT2: bytes = BitConverter.GetBytes(short.Parse(pValue)); break;
                case MessageNode.ITEM_TYPE_INT4: bytes = BitConverter.GetBytes(int.Parse(pValue)); break;
                case MessageNode.ITEM_TYPE_INT8: bytes = BitConverter.GetBytes(long.Parse(pValue)); break;
                case MessageNode.ITEM_TYPE_UINT2: bytes = BitConverter.GetBytes(ushort.Parse(pValue)); break;
                case MessageNode.ITEM_TYPE_UINT4: bytes = BitConverter.GetBytes(uint.Parse(pValue)); break;
                case MessageNode.ITEM_TYPE_UINT8: bytes = BitConverter.GetBytes(ulong.Parse(pValue)); break;
                case MessageNode.ITEM_TYPE_FLOAT4: bytes = BitConverter.GetBytes(float.Parse(pValue)); break;
                // Only FLOAT8 reaches the default, since every other non-list, non-ASCII type has
                // a case. Parsing uses the current culture, and out-of-range text throws
                // OverflowException.
                default: bytes = BitConverter.GetBytes(double.Parse(pValue)); break;
            }
            // The single-byte types returned above skip this step; multi-byte values are put in
            // big-endian order.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// Decodes the items from pOffset to the end of pData as SECS-II text, one item a line,
        /// lists indented. A frame that ends inside an item, an unknown format code or a value
        /// count that does not fit its type throws FormatException.
        /// </summary>
        public static string Decode(byte[] pData, int pOffset)
        {
            StringBuilder o = new StringBuilder();
            // pOffset is a copy here. DecodeItem advances it by ref until the data ends, so
            // several top-level items can follow one another.
            while (pOffset < pData.Length)
                DecodeItem(pData, ref pOffset, o, 0);
            // TrimEnd drops the last item's trailing line break.
            return o.ToString().TrimEnd();
        }

        private static void DecodeItem(byte[] pData, ref int pIndex, StringBuilder pOut, int pIndent)
        {
            // Masking with 0xFC leaves the type code; for example, 0xA5 gives 0xA4, the U1 row.
            int row = Array.IndexOf(Codes, (byte)(pData[pIndex] & 0xFC));
            int lengthBytes = pData[pIndex] & 0x03;
            // A count of zero length bytes is invalid, and all the length bytes must lie inside
            // the data.
            if (row < 0 || lengthBytes == 0 || pIndex + 1 + lengthBytes > pData.Length)
                throw new FormatException("Invalid item format at byte " + pIndex);
            int length = 0;
            for (int i = 1; i <= lengthBytes; i++)
                length = (length << 8) | pData[pIndex + i];
            pIndex += 1 + lengthBytes;

            string tIndent = new string(' ', pIndent);
            if (row == 0)
            {
                pOut.Append(tIndent + "<L [" + length + "]\r\n");
                for (int i = 0; i < length; i++)
                {
                    // A list whose data runs out before its counted children throws instead of
                    // reading past the end.
                    if (pIndex >= pData.Length)
                        throw new FormatException("List ends after " + i + " of " + length + " items");
                    DecodeItem(pData, ref pIndex, pOut, pIndent + 2);
                }
                pOut.Append(tIndent + ">\r\n");
                return;
            }
            // Non-list values must fit in the data and fill whole values: an I4 item of length 6
            // throws.
            if (pIndex + length > pData.Length || length % Sizes[row] != 0)
                throw new FormatException("Invalid " + SecsNames[row] + " length " + length);

            string tText;
            if (row == 3)
            {
                // ASCII is shown as one quoted string rather than being split into values.
                tText = "'" + Encoding.Default.GetString(pData, pIndex, length) + "'";
            }
            else
            {
                List<string> tValues = new List<string>();
                // Steps one value size at a time; for example, I2 with length 4 yields two values.
                for (int i = pIndex; i < pIndex + length; i += Sizes[row])
                    tValues.Add(ValueText(row, pData, i));
                tText = string.Join(" ", tValues.ToArray());
            }
            pOut.Append(tIndent + "<" + SecsNames[row] + " " + tText + ">\r\n");
            // Moves past the value bytes, leaving pIndex on the next item's format byte.
            pIndex += length;
        }

        private static string ValueText(int pRow, byte[] pData, int pIndex)
        {
            byte[] bytes = new byte[Sizes[pRow]];
            Array.Copy(pData, pIndex, bytes, 0, bytes.Length);
            // The copy is reversed from big-endian into machine order before BitConverter reads
            // it.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            switch (SecsNames[pRow])
            {
                // Binary bytes are shown as two hex digits; for example, 10 becomes 0x0A.
                case "B": return "0x" + bytes[0].ToString("X2");
                // Any non-zero byte reads as TRUE.
                case "BOOLEAN": return bytes[0] != 0 ? "TRUE" : "FALSE";
                case "U1": return bytes[0].ToString();
                case "I1": return ((sbyte)bytes[0]).ToString();
                case "I2": return BitConverter.ToInt16(bytes, 0).ToString();
                case "I4": return BitConverter.ToInt32(bytes, 0).ToString();
                case "I8": return BitConverter.ToInt64(bytes, 0).ToString();
                case "U2": return BitConverter.ToUInt16(bytes, 0).ToString();
                case "U4": return BitConverter.ToUInt32(bytes, 0).ToString();
                case "U8": return BitConverter.ToUInt64(bytes, 0).ToString();
                case "F4": return BitConverter.ToSingle(bytes, 0).ToString();
                // F8 is the only remaining row, since lists and ASCII never reach ValueText.
                default: return BitConverter.ToDouble(bytes, 0).ToString();
            }
        }
    }
}
