/*
 * Keeps a SECS message header as a 14-byte big-endian buffer next to plain fields for name,
 * stream, function, wait flag, device id, direction and description. The constructor writes the
 * stream with its wait bit, the function and an empty-body length. The DeviceID and SystemByte
 * setters write into the buffer, while the IsWait setter changes only the field. Callers set the
 * real body size through SetMessageLength. FormatReport renders the fields as text through
 * resource format strings.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using AppResources;

namespace WELVOBEX.Framework.BasisSECSDriver.Data.Struct
{
    public partial class Header : IDisposable
    {
        private string msgName;

        private byte stream;

        private byte function;

        private bool isWait;

        private bool autoReply;

        private ushort deviceId;

        private string direction;

        private string description;

        private bool reverseByteOrder;

        private DateTime timestamp;

        private byte[] data;

        /// <summary>
        /// Builds the 14 header bytes: message length (4), device id (2), stream with the wait bit
        /// (1), function (1), PType and SType (2) and system bytes (4), in HSMS's big-endian order.
        /// </summary>
        public Header(string pMsgName, byte pStream, byte pFunction, bool pIsWait)
        {
            msgName = pMsgName;
            stream = pStream;
            function = pFunction;
            isWait = pIsWait;
            // BitConverter works in host order, so on little-endian machines each multi-byte value
            // is reversed to reach network order.
            reverseByteOrder = BitConverter.IsLittleEndian;
            data = new byte[14];
            // The high bit of byte 6 carries the wait flag, so stream 1 with a wait becomes 0x81.
            data[6] = (byte)(pIsWait ? pStream | 0x80 : pStream);
            data[7] = pFunction;
            SetMessageLength(0);
        }

        ~Header()
        {
            // Dispose only drops references, so running it again from the finalizer is harmless.
            Dispose();
        }

        public void Dispose()
        {
            // After this, GetData returns null and SetMessageLength, DeviceID's setter and
            // SystemByte throw.
            data = null;
            msgName = null;
            direction = null;
            description = null;
        }

        public Header Clone()
        {
            // Name, stream, function and wait flag go through the constructor, which also sets the
            // byte order; the device id is copied below, auto reply and timestamp are not.
            var clone = new Header((string)msgName.Clone(), stream, function, isWait);
            clone.Description = Description;
            clone.Direction = Direction;
            clone.deviceId = deviceId;
            // The copied buffer carries the device id and system bytes, so the clone does not
            // share the original's array.
            clone.SetData((byte[])GetData().Clone());
            return clone;
        }

        internal void SetMessageLength(uint value)
        {
            // The length counts everything after its own 4 bytes: the constructor's 0 gives
            // 14+0-4=10, and a 20-byte body gives 30.
            var length = Convert.ToUInt32(data.Length + value - 4);
            BitConverter.GetBytes(length).CopyTo(data, 0);
            if (reverseByteOrder) Array.Reverse(data, 0, 4);
        }

        internal ushort DeviceID
        {
            get
            {
                return deviceId;
            }
            set
            {
                deviceId = value;
                // Byte 4 takes the high byte and byte 5 the remainder: 258 gives 1 and 258-256=2.
                data.SetValue(Convert.ToByte(deviceId / 256), 4);
                data.SetValue(Convert.ToByte(deviceId - 256 * data[4]), 5);
            }
        }

        public uint SystemByte
        {
            get
            {
                // The system bytes are reversed into host order for the read, then reversed back
                // so the buffer stays big-endian.
                if (reverseByteOrder) Array.Reverse(data, 10, 4);
                var systemByte = BitConverter.ToUInt32(data, 10);
                if (reverseByteOrder) Array.Reverse(data, 10, 4);
                return systemByte;
            }
            set
            {
                BitConverter.GetBytes(value).CopyTo(data, 10);
                if (reverseByteOrder) Array.Reverse(data, 10, 4);
            }
        }

        public bool AutoReply
        {
            get
            {
                return autoReply;
            }
            set
            {
                autoReply = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public string Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        public string MsgName
        {
            get
            {
                return msgName;
            }
            set
            {
                msgName = value;
            }
        }

        public byte Stream
        {
            get
            {
                return stream;
            }
        }

        public byte Function
        {
            get
            {
                return function;
            }
        }

        public bool IsWait
        {
            get
            {
                return isWait;
            }
            set
            {
                isWait = value;
            }
        }

        internal byte[] GetData()
        {
            return data;
        }

        internal void SetData(byte[] value)
        {
            // The array is stored as given with no length check, yet the other members index up to
            // byte 13.
            data = value;
        }

        internal DateTime GetTimestamp()
        {
            return timestamp;
        }

        internal void SetTimestamp(DateTime value)
        {
            timestamp = value;
        }

        internal string FormatReport()
        {
            // The report passes the inverse of IsWait and formats the timestamp with resource
            // 1620.
            return string.Format(
                ProtocolStrings.GetString(1014),
                MsgName,
                Description,
                DeviceID,
                Direction,
                Stream,
                Function,
                SystemByte,
                Convert.ToString(!IsWait),
                GetTimestamp().ToString(ProtocolStrings.GetString(1620))
                );
        }
    }
}
