/*
 * Routes received frames by the type code in byte 9. Data frames (type 0) are checked against the
 * device ID and a table of message definitions, decoded into SECSMessage objects and raised
 * through events, while select, link-test, state and separate frames go straight to their
 * handlers. LoadMessages must run first: it reads an XML file, fills each definition into the
 * SECSMessage held by the same-named property on the owner object, and groups those objects by
 * stream and function in the shared table. MatchReceivedMessage later decodes incoming bodies into
 * those same owner objects, and FindReplyMessage picks a definition for the reply function.
 * Failures while handling data frames are reported through ErrorOccurred rather than thrown.
 */
using WELVOBEX.Framework.BasisSECSDriver;
using WELVOBEX.Framework.BasisSECSDriver.Data;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity;
using WELVOBEX.Framework.BasisSECSDriver.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace SecsDriver
{
    internal class SecsMessageDispatcher : IDisposable
    {
        /// <summary>
        /// Decodes item bodies starting at byte 14 of a frame; built from the same Config as the
        /// messages.
        /// </summary>
        private SecsDecoding.ItemDecoder itemDecoder;
        /// <summary>
        /// Maps a key formatted from stream and function to an ArrayList of SECSMessage definitions
        /// in file order; filled by LoadMessages and read by the matching and lookup methods.
        /// </summary>
        private Hashtable messageTable;
        /// <summary>
        /// Object whose public properties, looked up by message name through reflection, hold the
        /// SECSMessage instances; also passed as sender to most events.
        /// </summary>
        private object owner;
        private Config config;
        /// <summary>
        /// Compared with bytes 4 and 5 of each data frame; a different value marks the device as
        /// unrecognized.
        /// </summary>
        private ushort deviceId;

        /// <summary>
        /// Control-frame events receive only the raw frame buffer; DispatchMessage raises them for
        /// type codes 1, 2, 5 and 6.
        /// </summary>
        internal event ControlFrameHandler SelectRequestReceived;

        internal event ControlFrameHandler SelectResponseReceived;

        internal event ControlFrameHandler LinkTestRequestReceived;

        internal event ControlFrameHandler LinkTestResponseReceived;

        public event UnrecognizedEventHandler UnrecognizedDevice;

        public event UnrecognizedEventHandler UnrecognizedStream;

        public event UnrecognizedEventHandler UnrecognizedFunction;

        public event InvalidMessageEventHandler InvalidMessage;

        public event MessageEventHandler PrimaryMessageReceived;

        public event MessageEventHandler SecondaryMessageReceived;

        /// <summary>
        /// Raised for every stream 9 data frame with the function number and the body from byte 14
        /// as hyphen-separated hex pairs.
        /// </summary>
        public event RecivedS9FxEventHandler S9FxReceived;

        /// <summary>
        /// Raised with only the owner for type code 8; SeparateRequestReceived does the same for
        /// type code 9.
        /// </summary>
        public event StateChangeEventHandler StateChanged;

        public event StateChangeEventHandler SeparateRequestReceived;

        public event WELVOBEX.Framework.BasisSECSDriver.ErrorEventHandler ErrorOccurred;

        internal SecsMessageDispatcher(object owner, Config config)
        {
            messageTable = new Hashtable();
            this.owner = owner;
            this.config = config;
            itemDecoder = new SecsDecoding.ItemDecoder(config);
        }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose.
        /// </summary>
        ~SecsMessageDispatcher()
        {
            Dispose();
        }

        /// <summary>
        /// Clears and drops the table and the decoder; a second call finds the table null and does
        /// nothing more. Afterwards LoadMessages returns false, and data frames that need the table
        /// or the decoder end in ErrorOccurred.
        /// </summary>
        public void Dispose()
        {
            if (messageTable != null)
            {
                messageTable.Clear();
            }
            messageTable = null;
            itemDecoder = null;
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
            }
        }

        /// <summary>
        /// Reads header fields from fixed offsets: bytes 4-5 are the device ID (big-endian), byte 6
        /// is the stream with its high bit as the reply flag, byte 7 is the function, bytes 10-13
        /// are the system bytes, and items start at byte 14. Checks run in the order device,
        /// stream, function. The first failing check whose event has a subscriber ends handling; a
        /// check with no subscriber is passed over.
        /// </summary>
        private void HandleDataMessage(byte[] data)
        {
            try
            {
                byte stream = 0;
                byte function = 0;
                bool replyExpected = false;
                // Example: 0x83 gives stream 3 with reply expected, and 0x03 gives stream 3
                // without.
                if (data[6] >= 129)
                {
                    stream = Convert.ToByte(data[6] - 128);
                    replyExpected = true;
                }
                else
                {
                    stream = data[6];
                    replyExpected = false;
                }
                function = data[7];
                // Example: bytes 0x01 0x02 give device 258.
                ushort sourceDeviceId = Convert.ToUInt16(data[4] * 256 + data[5]);
                // S9F1 is let through even from another device ID. When UnrecognizedDevice has no
                // subscriber, a mismatched frame is processed like any other.
                if (sourceDeviceId != DeviceID && (stream != 9 || function != 1) && UnrecognizedDevice != null)
                {
                    RaiseUnrecognized(stream, function, sourceDeviceId, data, SECSMessage.eMessageType.UnrecognizedDeviceID, UnrecognizedDevice);
                }
                else
                {
                    bool found = false;
                    // Stream 9 and function 0 skip both table checks, so only definitions with
                    // other streams and functions need to be listed.
                    if (stream != 9 && function != 0)
                    {
                        found = false;
                        // Any key containing this prefix counts as a known stream; this is a
                        // substring test over all keys, not a direct lookup.
                        string streamKey = AppResources.ProtocolStrings.GetString(610) + stream.ToString();
                        IDictionaryEnumerator enumerator = messageTable.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                            if (entry.Key.ToString().IndexOf(streamKey) >= 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found && UnrecognizedStream != null)
                        {
                            RaiseUnrecognized(stream, function, sourceDeviceId, data, SECSMessage.eMessageType.UnrecognizedStream, UnrecognizedStream);
                            return;
                        }
                    }
                    string functionKey;
                    if (stream != 9 && function != 0)
                    {
                        found = false;
                        // Same substring test, now with both the stream and the function in the
                        // prefix.
                        functionKey = AppResources.ProtocolStrings.GetString(610) + stream.ToString() + AppResources.ProtocolStrings.GetString(616) + function.ToString();
                        foreach (DictionaryEntry entry in messageTable)
                        {
                            if (entry.Key.ToString().IndexOf(functionKey) >= 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found && UnrecognizedFunction != null)
                        {
                            RaiseUnrecognized(stream, function, sourceDeviceId, data, SECSMessage.eMessageType.UnrecognizedFunction, UnrecognizedFunction);
                            return;
                        }
                    }
                    // Stream 9 frames never reach the message objects; the subscriber gets the
                    // function and the hex body instead.
                    if (stream == 9)
                    {
                        if (S9FxReceived != null)
                        {
                            S9FxReceived(owner, function, BitConverter.ToString(data, 14));
                        }
                    }
                    else
                    {
                        SECSMessage message = null;
                        // Function 0 has no definition to match, so a fresh header-only message of
                        // type DefineMessage with an empty DataBlock is built, carrying the system
                        // bytes copied from the frame.
                        if (function == 0)
                        {
                            message = new SECSMessage();
                            message.SetEngineConfig(config);
                            message.Header = new Header(string.Format(AppResources.ProtocolStrings.GetString(622), stream.ToString()), stream, function, false);
                            message.Header.DeviceID = sourceDeviceId;
                            try
                            {
                                // Errors from this copy are ignored so the message is still built.
                                Array.Copy(data, 10, message.Header.GetData(), 10, 4);
                            }
                            catch (Exception)
                            {
                            }
                            message.MessageType = SECSMessage.eMessageType.DefineMessage;
                            message.DataBlock = new DataBlock(config);
                        }
                        else
                        {
                            // Returns a definition only when some candidate decodes the whole
                            // body.
                            message = MatchReceivedMessage(data, stream, function, replyExpected);
                        }
                        // No definition decoded the frame, so InvalidMessage gets a generically
                        // decoded copy.
                        if (message == null)
                        {
                            if (InvalidMessage != null)
                            {
                                RaiseInvalidMessage(stream, function, sourceDeviceId, data, InvalidMessage);
                            }
                        }
                        else
                        {
                            message.Header.SetTimestamp(DateTime.Now);
                            // The 8-digit binary forms of the four bytes are joined and parsed in
                            // base 2, so byte 10 is the most significant: bytes 00 00 01 02 give
                            // 258.
                            string systemBits = string.Format(AppResources.ProtocolStrings.GetString(638), Convert.ToString(data[10], 2).PadLeft(8, '0'), Convert.ToString(data[11], 2).PadLeft(8, '0'), Convert.ToString(data[12], 2).PadLeft(8, '0'), Convert.ToString(data[13], 2).PadLeft(8, '0'));
                            message.Header.SystemByte = Convert.ToUInt32(systemBits, 2);
                            // The raw frame replaces whatever bytes the buffer held from an
                            // earlier frame.
                            message.DataBlock.GetSecs1Bytes().Clear();
                            message.DataBlock.GetSecs1Bytes().AddRange(data);
                            // Every nonzero function, odd or even, goes to PrimaryMessageReceived;
                            // only function 0 goes to SecondaryMessageReceived.
                            if (function != 0 && PrimaryMessageReceived != null)
                            {
                                PrimaryMessageReceived(owner, message);
                            }
                            else if (function == 0 && SecondaryMessageReceived != null)
                            {
                                SecondaryMessageReceived(owner, message);
                            }
                            // A message still of the default type is left undisposed; handlers
                            // have already run synchronously before this point.
                            if (message.MessageType != default(SECSMessage.eMessageType))
                            {
                                message.Dispose();
                            }
                            message = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ErrorOccurred != null)
                {
                    ErrorOccurred(this, ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds a throwaway message for a frame the checks rejected. The header comes from the
        /// parsed stream, function and device, the system bytes are copied from bytes 10-13, and
        /// the body is decoded generically from byte 14. The message is disposed when the handler
        /// returns, so a handler must not keep it.
        /// </summary>
        private void RaiseUnrecognized(byte stream, byte function, ushort sourceDeviceId, byte[] data, SECSMessage.eMessageType messageType, UnrecognizedEventHandler handler)
        {
            using (SECSMessage message = new SECSMessage())
            {
                message.SetEngineConfig(config);
                message.Header = new Header(string.Empty, stream, function, false);
                message.Header.SetTimestamp(DateTime.Now);
                message.Header.DeviceID = sourceDeviceId;
                try
                {
                    Array.Copy(data, 10, message.Header.GetData(), 10, 4);
                }
                catch (Exception)
                {
                }
                message.MessageType = messageType;
                message.DataBlock = new DataBlock(config);
                message.DataBlock.ResetBuffers();
                int offset = 14;
                itemDecoder.DecodeMessage(ref message.DataBlock, ref offset, 0, data);
                handler(owner, message, data);
            }
        }

        /// <summary>
        /// Same construction as RaiseUnrecognized, marked InvalidMessage; used when no definition
        /// decoded the body.
        /// </summary>
        private void RaiseInvalidMessage(byte stream, byte function, ushort sourceDeviceId, byte[] data, InvalidMessageEventHandler handler)
        {
            using (SECSMessage message = new SECSMessage())
            {
                message.SetEngineConfig(config);
                message.Header = new Header(string.Empty, stream, function, false);
                message.Header.SetTimestamp(DateTime.Now);
                message.Header.DeviceID = sourceDeviceId;
                try
                {
                    Array.Copy(data, 10, message.Header.GetData(), 10, 4);
                }
                catch (Exception)
                {
                }
                message.MessageType = SECSMessage.eMessageType.InvalidMessage;
                message.DataBlock = new DataBlock(config);
                message.DataBlock.ResetBuffers();
                int offset = 14;
                itemDecoder.DecodeMessage(ref message.DataBlock, ref offset, 0, data);
                handler(owner, message, data);
            }
        }

        /// <summary>
        /// Tries each definition registered for this stream and function in load order, skipping
        /// those whose Direction is the one excluded for the configured Position. Each remaining
        /// candidate is decoded in place into the owner's property object for its name. The first
        /// decode that ends exactly at the end of the frame wins; decode exceptions and leftover or
        /// short bodies move on to the next candidate. Returns null when none fits.
        /// </summary>
        private SECSMessage MatchReceivedMessage(byte[] data, byte stream, byte function, bool replyExpected)
        {
            SECSMessage result = null;
            ArrayList candidates = null;
            try
            {
                // Hashtable returns null for a missing key, so an unknown pair falls into the null
                // branch.
                candidates = (ArrayList)messageTable[string.Format(AppResources.ProtocolStrings.GetString(666), stream.ToString(), function.ToString())];
            }
            catch (Exception)
            {
            }
            if (candidates == null)
            {
                result = null;
            }
            else
            {
                result = null;
                for (ushort index = 0; index < candidates.Count; index++)
                {
                    result = (SECSMessage)candidates[index];
                    if (config.Position == 0 && result.Header.Direction == AppResources.ProtocolStrings.GetString(686))
                    {
                        result = null;
                        continue;
                    }
                    if (config.Position != 0 && result.Header.Direction == AppResources.ProtocolStrings.GetString(698))
                    {
                        result = null;
                        continue;
                    }
                    // The candidate's buffers are cleared before decoding because the object is
                    // shared and may still hold a previous frame.
                    result.DataBlock.ResetBuffers();
                    // The property must exist on the owner; a missing one throws outside the inner
                    // try and ends in ErrorOccurred through the caller.
                    PropertyInfo property = owner.GetType().GetProperty(result.Header.MsgName);
                    object value = property.GetValue(owner, null);
                    try
                    {
                        int offset = 14;
                        itemDecoder.DecodeItems(ref result.DataBlock, value, result.DataBlock.dataItem, ref offset, data);
                        // Example: a 20-byte frame matches only if decoding ends with offset 20;
                        // ending at 18 or throwing rejects this candidate.
                        if (offset == data.Length)
                        {
                            candidates = null;
                            return result;
                        }
                    }
                    catch (InvalidException)
                    {
                    }
                    catch (Exception)
                    {
                    }
                    result = null;
                }
                candidates = null;
            }
            return result;
        }

        /// <summary>
        /// Looks up definitions for the reply function, header.Function + 1 (S1F1 looks under
        /// function 2). Returns the first whose Direction is one of the two values accepted for the
        /// configured Position, without decoding any body. Returns null when the pair is unknown or
        /// nothing matches.
        /// </summary>
        internal SECSMessage FindReplyMessage(Header header)
        {
            SECSMessage result = null;
            ArrayList candidates = null;
            try
            {
                candidates = (ArrayList)messageTable[string.Format(AppResources.ProtocolStrings.GetString(666), header.Stream.ToString(), Convert.ToString(header.Function + 1))];
            }
            catch (Exception)
            {
            }
            if (candidates == null)
            {
                result = null;
            }
            else
            {
                result = null;
                for (ushort index = 0; index < candidates.Count; index++)
                {
                    result = (SECSMessage)candidates[index];
                    if (config.Position == 0)
                    {
                        if (result.Header.Direction == AppResources.ProtocolStrings.GetString(686) || result.Header.Direction == AppResources.ProtocolStrings.GetString(710))
                        {
                            candidates = null;
                            return result;
                        }
                    }
                    else if (result.Header.Direction == AppResources.ProtocolStrings.GetString(698) || result.Header.Direction == AppResources.ProtocolStrings.GetString(710))
                    {
                        candidates = null;
                        return result;
                    }
                }
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Appends a DataItem to parent for each XML child of node. The item's type comes from the
        /// element name, parsed as a DataItem.eDataType member; its name, length and variable flag
        /// come from attributes. Elements whose name equals the list type are recursed into. A
        /// missing attribute throws before the inner try and propagates as is.
        /// </summary>
        private void LoadDataItems(ref DataItem parent, XmlNode node)
        {
            int length = 0;
            bool isVariable = false;
            string itemName = string.Empty;
            foreach (XmlNode item in node)
            {
                itemName = item.Attributes.GetNamedItem(AppResources.ProtocolStrings.GetString(724)).InnerText.Trim();
                length = Convert.ToInt32(item.Attributes.GetNamedItem(AppResources.ProtocolStrings.GetString(744)).InnerText);
                isVariable = Convert.ToBoolean(item.Attributes.GetNamedItem(AppResources.ProtocolStrings.GetString(760)).InnerText);
                try
                {
                    DataItem.eDataType dataType = (DataItem.eDataType)Enum.Parse(typeof(DataItem.eDataType), item.Name);
                    DataItem child = new DataItem(dataType, length, isVariable, itemName);
                    if (item.Name == AppResources.ProtocolStrings.GetString(774))
                    {
                        LoadDataItems(ref child, item);
                        // Fixed-length lists give only one template child in the file, which is
                        // cloned until the list has length children. Example: length 3 loops for
                        // index 1 and 2, adding two clones for three children in all; length 0 or
                        // 1 adds none.
                        if (!isVariable)
                        {
                            for (uint index = 1u; index < length; index++)
                            {
                                child.AddChild(child.GetChildren()[0].Clone());
                            }
                        }
                    }
                    parent.AddChild(child);
                    continue;
                }
                catch (ArgumentException)
                {
                    // Enum.Parse rejects an unknown element name with ArgumentException, which is
                    // rewrapped with that name in the message.
                    throw new Exception(string.Format(AppResources.ProtocolStrings.GetString(786), item.Name));
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Rebuilds the table from an XML file. Returns false when the file is missing or anything
        /// fails; because the table is cleared before parsing, a failure can leave it partly
        /// filled. XmlResolver is set to null so external resources referenced by the document are
        /// not resolved.
        /// </summary>
        internal bool LoadMessages(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.Load(path);
                string messageName = string.Empty;
                string direction = string.Empty;
                string description = string.Empty;
                byte stream = 0;
                byte function = 0;
                bool replyExpected = false;
                bool autoReply = false;
                bool loaded = true;
                messageTable.Clear();
                // Each child of the root node is one message; its element name must match a
                // property on the owner that holds a SECSMessage.
                XmlNodeList childNodes = xmlDocument.SelectSingleNode(AppResources.ProtocolStrings.GetString(840)).ChildNodes;
                foreach (XmlNode item in childNodes)
                {
                    messageName = item.Name;
                    description = item.SelectSingleNode(AppResources.ProtocolStrings.GetString(860)).SelectSingleNode(AppResources.ProtocolStrings.GetString(876)).InnerText;
                    direction = item.SelectSingleNode(AppResources.ProtocolStrings.GetString(860)).SelectSingleNode(AppResources.ProtocolStrings.GetString(902)).InnerText;
                    stream = Convert.ToByte(item.SelectSingleNode(AppResources.ProtocolStrings.GetString(860)).SelectSingleNode(AppResources.ProtocolStrings.GetString(924)).InnerText);
                    function = Convert.ToByte(item.SelectSingleNode(AppResources.ProtocolStrings.GetString(860)).SelectSingleNode(AppResources.ProtocolStrings.GetString(940)).InnerText);
                    // Only odd functions read the reply and auto-reply flags; even functions get
                    // false for both.
                    if (function % 2 != 0)
                    {
                        replyExpected = Convert.ToBoolean(item.SelectSingleNode(AppResources.ProtocolStrings.GetString(860)).SelectSingleNode(AppResources.ProtocolStrings.GetString(960)).InnerText);
                        autoReply = Convert.ToBoolean(item.SelectSingleNode(AppResources.ProtocolStrings.GetString(860)).SelectSingleNode(AppResources.ProtocolStrings.GetString(972)).InnerText);
                    }
                    else
                    {
                        replyExpected = false;
                        autoReply = false;
                    }
                    PropertyInfo property = owner.GetType().GetProperty(messageName);
                    // The owner's existing object is reconfigured and stored in the table, so the
                    // table and the owner share these instances.
                    SECSMessage message = (SECSMessage)property.GetValue(owner, null);
                    message.SetEngineConfig(config);
                    message.Header = new Header(messageName, Convert.ToByte(stream), Convert.ToByte(function), replyExpected);
                    message.Header.AutoReply = autoReply;
                    message.Header.Direction = direction;
                    message.Header.Description = description;
                    message.DataBlock = new DataBlock(config);
                    // The root item is a variable, zero-length list that holds the message's
                    // top-level items.
                    message.DataBlock.dataItem = new DataItem(DataItem.eDataType.List, 0, true, "");
                    LoadDataItems(ref message.DataBlock.dataItem, item.SelectSingleNode(AppResources.ProtocolStrings.GetString(994)));
                    ArrayList messages = null;
                    try
                    {
                        messages = (ArrayList)messageTable[string.Format(AppResources.ProtocolStrings.GetString(666), stream.ToString(), function.ToString())];
                    }
                    catch (Exception)
                    {
                    }
                    // Several definitions for one stream and function share a list and are tried
                    // in file order when matching.
                    if (messages != null)
                    {
                        messages.Add(message);
                        continue;
                    }
                    messages = new ArrayList();
                    messages.Add(message);
                    messageTable.Add(string.Format(AppResources.ProtocolStrings.GetString(666), stream.ToString(), function.ToString()), messages);
                }
                xmlDocument = null;
                return loaded;
            }
            catch (Exception)
            {
                xmlDocument = null;
                return false;
            }
        }

        /// <summary>
        /// Entry point for each received frame; byte 9 selects the path. Only type 0 goes through
        /// HandleDataMessage and its error handling. The other types raise their event directly, so
        /// an exception from those handlers, or from a frame shorter than 10 bytes, reaches the
        /// caller.
        /// </summary>
        internal void DispatchMessage(byte[] data)
        {
            switch (data[9])
            {
                case 0:
                    HandleDataMessage(data);
                    break;
                case 1:
                    if (SelectRequestReceived != null)
                    {
                        SelectRequestReceived(data);
                    }
                    break;
                case 2:
                    if (SelectResponseReceived != null)
                    {
                        SelectResponseReceived(data);
                    }
                    break;
                case 5:
                    if (LinkTestRequestReceived != null)
                    {
                        LinkTestRequestReceived(data);
                    }
                    break;
                case 6:
                    if (LinkTestResponseReceived != null)
                    {
                        LinkTestResponseReceived(data);
                    }
                    break;
                case 8:
                    if (StateChanged != null)
                    {
                        StateChanged(owner);
                    }
                    break;
                case 9:
                    if (SeparateRequestReceived != null)
                    {
                        SeparateRequestReceived(owner);
                    }
                    break;
                // Codes 3, 4 and 7, and any code not listed, are ignored.
                case 3:
                case 4:
                case 7:
                    break;
            }
        }
    }
}
