/*
 * Exercises the driver end to end with xUnit. The S2F1 tests build a message through Basis's S2F1
 * class and CreateMessage, then decode it with ItemDecoder against an item definition built in
 * code. They check the fields, the length consumed and the SECS-II log text. Other tests decode a
 * message that has no definition, reject a format mismatch, round-trip Config through a saved XML
 * file, check Header's byte layout and pass bytes between Client and Server over loopback.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Basis;
using WELVOBEX.Framework.BasisSECSDriver;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct;
using WELVOBEX.Framework.BasisSECSDriver.Exceptions;
using WELVOBEX.Framework.Socket;
using Xunit;
using DataItem = WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity.DataItem;

namespace Tests
{
    public class DriverTests
    {
        /// <summary>
        /// Every decoding test starts from this config, and the decoded text it checks is read back
        /// from DataBlock.Secs2Data.
        /// </summary>
        private static Config LoggingConfig()
        {
            return new Config { SECS1Logger = new SECSLogger(), SECS2Logger = new SECSLogger { LogApplyMode = SECSLogger.eLogApplyMode.Create } };
        }

        /// <summary>
        /// The item definitions of Basis's S2F1, which the driver would read from its (hidden)
        /// message library: lists of fixed and of variable items, with an Any item in each, and a
        /// definition for each record of L_VAR. A fixed L_VAR holds one record, which decoding then
        /// fills in place.
        /// </summary>
        private static DataItem S2F1Definition(bool pFixedVar = false, int pVarRecords = 1)
        {
            // The constructor arguments are type, count, fixed flag and name; L_FIX_INFO is a
            // fixed list of two items.
            DataItem fixInfo = new DataItem(DataItem.eDataType.List, 2, true, "L_FIX_INFO");
            // A fixed ASCII of 10: the 9-character "BASISSECS" comes back padded to "BASISSECS "
            // in the first test.
            fixInfo.AddChild(new DataItem(DataItem.eDataType.Ascii, 10, true, "F_ASC"));
            fixInfo.AddChild(new DataItem(DataItem.eDataType.Any, 1, true, "F_ANY"));
            DataItem fix = new DataItem(DataItem.eDataType.List, 10, false, "L_FIX");
            fix.AddChild(fixInfo);
            DataItem varInfo = new DataItem(DataItem.eDataType.List, 2, true, "L_VAR_INFO");
            varInfo.AddChild(new DataItem(DataItem.eDataType.I2, 10, false, "F_I2"));
            varInfo.AddChild(new DataItem(DataItem.eDataType.Any, 10, false, "F_ANY"));
            // Fixed with one record when pFixedVar is set, otherwise variable with count 10.
            DataItem variable = new DataItem(DataItem.eDataType.List, pFixedVar ? 1 : 10, pFixedVar, "L_VAR");
            // Each record gets its own clone, so no two records share one definition object.
            for (int i = 0; i < pVarRecords; i++) variable.AddChild(varInfo.Clone());
            DataItem info = new DataItem(DataItem.eDataType.List, 2, true, "L_INFO");
            info.AddChild(fix);
            info.AddChild(variable);
            // The root list has count 0 and an empty name; its single child L_INFO supplies the
            // first list header in the frame.
            DataItem root = new DataItem(DataItem.eDataType.List, 0, true, "");
            root.AddChild(info);
            return root;
        }

        /// <summary>
        /// Builds the host's S2F1 as its Request does and returns the frame as received: 4 length
        /// bytes and the 10-byte header, then the body.
        /// </summary>
        private static byte[] S2F1Frame(Config config)
        {
            return S2F1Frame(config, message =>
            {
                // One fixed record: a 9-character text and an Any item holding the ASCII text "A".
                message.L_INFO.L_FIX_Length = 1;
                message.L_INFO.L_FIX[0].L_FIX_INFO.F_ASC = "BASISSECS";
                message.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY_Type = DataItem.eDataType.Ascii;
                message.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY = "A";
                message.L_INFO.L_VAR_Length = 1;
                // Two I2 values: -1 checks sign handling, and 300 needs both bytes.
                message.L_INFO.L_VAR[0].L_VAR_INFO.F_I2 = new short[] { -1, 300 };
                message.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY_Type = DataItem.eDataType.Binary;
                message.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY = new byte[] { 10, 20 };
            });
        }

        private static byte[] S2F1Frame(Config config, Action<SECSEngine.clsS2F1> pFill)
        {
            SECSEngine.clsS2F1 message = new SECSEngine().S2F1;
            // The last argument sets the wait bit; compare 0x81 with 0x01 in the header test.
            message.Header = new Header("S2F1", 2, 1, true);
            message.DataBlock = new DataBlock(config);
            pFill(message);
            // The definition is set after pFill because its record count follows L_VAR_Length.
            message.DataBlock.dataItem = S2F1Definition(false, message.L_INFO.L_VAR_Length);
            message.CreateMessage(message);
            // Only the body is built here; prefixing 14 zero bytes puts it at offset 14, where
            // decoding starts.
            return new byte[14].Concat(message.DataBlock.GetSecs1Bytes()).ToArray();
        }

        private static void Decode(Config config, SECSEngine.clsS2F1 pInto, DataItem pDefinition, byte[] pFrame)
        {
            DataBlock block = new DataBlock(config);
            int index = 14;
            new SecsDecoding.ItemDecoder(config).DecodeItems(ref block, pInto, pDefinition, ref index, pFrame);
            // Decoding must consume the whole frame, neither stopping early nor overrunning.
            Assert.Equal(pFrame.Length, index);
        }

        [Fact]
        public void AnS2F1BuiltByCreateMessageDecodesBackIntoAFreshS2F1()
        {
            Config config = LoggingConfig();
            byte[] frame = S2F1Frame(config);
            // 0x01 2 is L_INFO's list of two, 0x01 1 is L_FIX with one record, 0x01 2 is
            // L_FIX_INFO, and 0x41 10 is an ASCII of 10 bytes. Each is a list or ASCII format code
            // plus one length byte.
            Assert.Equal(new byte[] { 0x01, 2, 0x01, 1, 0x01, 2, 0x41, 10 }, frame.Skip(14).Take(8).ToArray());

            SECSEngine.clsS2F1 received = new SECSEngine().S2F1;
            DataBlock block = new DataBlock(config);
            int index = 14;
            new SecsDecoding.ItemDecoder(config).DecodeItems(ref block, received, S2F1Definition(), ref index, frame);

            Assert.Equal(frame.Length, index);
            Assert.Equal(1, received.L_INFO.L_FIX_Length);
            // The fixed ASCII count of 10 pads the 9 sent characters with one space.
            Assert.Equal("BASISSECS ", received.L_INFO.L_FIX[0].L_FIX_INFO.F_ASC);
            Assert.Equal(DataItem.eDataType.Ascii, received.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY_Type);
            Assert.Equal("A", received.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY);
            Assert.Equal(1, received.L_INFO.L_VAR_Length);
            Assert.Equal(new short[] { -1, 300 }, received.L_INFO.L_VAR[0].L_VAR_INFO.F_I2);
            Assert.Equal(DataItem.eDataType.Binary, received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY_Type);
            Assert.Equal(new byte[] { 10, 20 }, received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY);
            Assert.Equal(2, received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY_Length);
            // The log line gives the format, the value count, the values in quotes and the item
            // name in the closing tag.
            Assert.Contains("<I2[2] '-1 300'></F_I2>", block.Secs2Data);

            // Decoding again into the same record (a fixed L_VAR keeps it) replaces its array.
            received.L_INFO.L_VAR_Length = 1;
            received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY_Type = DataItem.eDataType.Binary;
            received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY = new byte[] { 1, 2, 3 };
            // The fixed definition keeps L_VAR's single record instead of replacing it.
            Decode(config, received, S2F1Definition(true), frame);
            // The result is exactly the frame's two bytes, not the old three-byte array partly
            // overwritten.
            Assert.Equal(new byte[] { 10, 20 }, received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY);
        }

        [Fact]
        public void AnyItemsOfEveryFormatAndUnsetTextAreWrittenAsTheirHeadersCount()
        {
            Config config = LoggingConfig();
            // Each pair is an Any type and its value: F4, F8, a two-byte U1 array, and ASCII with
            // no value.
            object[][] anys = { new object[] { DataItem.eDataType.F4, new float[] { 1.5f } }, new object[] { DataItem.eDataType.F8, new double[] { 2.25 } },
                new object[] { DataItem.eDataType.U1, new byte[] { 7, 8 } }, new object[] { DataItem.eDataType.Ascii, null } };
            byte[] frame = S2F1Frame(config, message =>
            {
                // The fixed record's F_ANY and the last variable record's F_ANY are text left unset.
                message.L_INFO.L_FIX_Length = 1;
                message.L_INFO.L_VAR_Length = anys.Length;
                for (int i = 0; i < anys.Length; i++)
                {
                    message.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type = (DataItem.eDataType)anys[i][0];
                    // A null entry leaves F_ANY untouched, so that record's text is sent unset.
                    if (anys[i][1] != null) message.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY = anys[i][1];
                }
            });

            SECSEngine.clsS2F1 received = new SECSEngine().S2F1;
            Decode(config, received, S2F1Definition(false, anys.Length), frame);
            // The fixed F_ANY, which has count 1 in the definition, comes back as a single space.
            Assert.Equal(" ", received.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY);
            Assert.Equal(anys.Length, received.L_INFO.L_VAR_Length);
            for (int i = 0; i < anys.Length; i++)
            {
                Assert.Equal(anys[i][0], received.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY_Type);
                // The unset variable ASCII comes back as an empty string, and the others come back
                // as the values sent.
                Assert.Equal(anys[i][1] ?? string.Empty, received.L_INFO.L_VAR[i].L_VAR_INFO.F_ANY);
            }

            // A binary array longer than its count sends only the counted bytes.
            DataBlock block = new DataBlock(config);
            // The arguments are name, type, count, fixed flag and data: a count of 2 over a 3-byte
            // array.
            block.WriteItem("F_BIN", DataItem.eDataType.Binary, 2, true, new byte[] { 1, 2, 3 });
            // 0x21 is binary 0x20 plus one length byte, followed by length 2 and only bytes 1 and
            // 2.
            Assert.Equal(new byte[] { 0x21, 2, 1, 2 }, block.GetSecs1Bytes());
        }

        [Fact]
        public void AMessageOutsideTheLibraryIsLoggedItemByItem()
        {
            Config config = LoggingConfig();
            // A list of two (an empty list, and U1 7 in format 0xA5), followed by a top-level
            // BOOLEAN 1 in format 0x25.
            byte[] body = { 0x01, 2, 0x01, 0, 0xA5, 1, 7, 0x25, 1, 1 };
            DataBlock block = new DataBlock(config);
            int index = 0;
            new SecsDecoding.ItemDecoder(config).DecodeMessage(ref block, ref index, 0, body);
            // Line breaks become '|' for a single comparison. With no definition the items have
            // empty names, so closing tags read </>, and an empty list closes in one tag.
            Assert.Equal("< [2|  < [0]/>|  <U1[1] '7'></>|>|<BOOLEAN[1] 'True'></>", block.Secs2Data.Replace("\r\n", "|"));
            Assert.Equal(body.Length, index);
        }

        [Fact]
        public void DecoderRejectsAFrameWhoseFormatDoesNotMatchTheDefinition()
        {
            Config config = LoggingConfig();
            byte[] frame = S2F1Frame(config);
            // Byte 20 is body offset 6, the F_ASC format byte after three two-byte list headers.
            // Writing the I4 type's value there no longer matches the ASCII definition.
            frame[20] = (byte)DataItem.eDataType.I4;
            DataBlock received = new DataBlock(config);
            int index = 14;
            Assert.Throws<InvalidException>(() => new SecsDecoding.ItemDecoder(config).DecodeItems(ref received, new SECSEngine().S2F1, S2F1Definition(), ref index, frame));
        }

        [Fact]
        public void ConfigReadsBackWhatSaveWrote()
        {
            // Every setting gets a non-default value, so a field that is not saved or not read
            // back fails the check.
            Config saved = new Config
            {
                Position = Config.ePosition.EQP,
                ConnectionType = Config.eConnectionType.Passive,
                LocalIP = "127.0.0.1",
                Port = 5123,
                DeviceID = 300,
                T3Timeout = 30,
                LibraryPath = "Library.xml",
                SECS2Logger = new SECSLogger { LogApplyMode = SECSLogger.eLogApplyMode.CreateAndWrite, LogTitle = "SECS2" }
            };
            string path = Path.GetTempFileName();
            try
            {
                saved.Save(path);
                XmlDocument document = new XmlDocument();
                document.Load(path);
                // Both constructors, one from a path and one from a loaded XmlDocument, must give
                // the same result.
                foreach (Config loaded in new[] { new Config(path), new Config(document) })
                {
                    Assert.Equal(Config.ePosition.EQP, loaded.Position);
                    Assert.Equal(Config.eConnectionType.Passive, loaded.ConnectionType);
                    Assert.Equal("127.0.0.1", loaded.LocalIP);
                    Assert.Equal(5123, loaded.Port);
                    Assert.Equal((ushort)300, loaded.DeviceID);
                    Assert.Equal((byte)30, loaded.T3Timeout);
                    Assert.Equal("Library.xml", loaded.LibraryPath);
                    Assert.Equal(SECSLogger.eLogApplyMode.CreateAndWrite, loaded.SECS2Logger.LogApplyMode);
                    Assert.Equal("SECS2", loaded.SECS2Logger.LogTitle);
                    // No SECS1 logger was set, and loading leaves it null.
                    Assert.Null(loaded.SECS1Logger);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the temp file is removed.
                File.Delete(path);
            }
        }

        [Fact]
        public void HeaderHoldsItsFieldsInHsmsByteOrder()
        {
            Header header = new Header("S1F1", 1, 1, true);
            header.DeviceID = 300;
            header.SystemByte = 0x01020304;
            header.SetMessageLength(5);
            // Length 15 is the 10 header bytes plus the 5 set. The bytes 1, 44 are device 300
            // big-endian, and 0x81 is stream 1 with the wait bit. Then come function 1, two zero
            // type bytes and the system bytes, most significant first.
            Assert.Equal(new byte[] { 0, 0, 0, 15, 1, 44, 0x81, 1, 0, 0, 1, 2, 3, 4 }, header.GetData());
            Assert.Equal(0x01020304u, header.SystemByte);
            Assert.Equal((ushort)300, header.Clone().DeviceID);
            Assert.Equal(header.GetData(), header.Clone().GetData());

            Header reply = new Header("S1F2", 1, 2, false);
            // With no length set, the length field is 10, the header alone; the device is 0 and
            // stream 1 has no wait bit.
            Assert.Equal(new byte[] { 0, 0, 0, 10, 0, 0, 1, 2 }, reply.GetData().Take(8).ToArray());
        }

        [Fact]
        public void ClientAndServerExchangeBytesOnLoopback()
        {
            int port = FreePort();
            Server server = new Server(1024);
            Client client = new Client(1024), quiet = new Client(1024);
            byte[] atServer = null, atClient = null;
            ManualResetEvent serverGot = new ManualResetEvent(false), clientGot = new ManualResetEvent(false), connected = new ManualResetEvent(false), disconnected = new ManualResetEvent(false), closed = new ManualResetEvent(false);
            server.ConnectRequest += socket => server.ConnectResponse(socket, true);
            server.RecvBytes += bytes => { atServer = bytes; serverGot.Set(); };
            // The client's handler is still running when Disconnect closes the socket.
            client.RecvBytes += bytes => { atClient = bytes; clientGot.Set(); closed.WaitOne(5000); };
            client.ConnectedSocket += () => connected.Set();
            client.DisConnectedSocket += socket => disconnected.Set();
            try
            {
                server.Start("127.0.0.1", port);
                // Retries the connect every 100 ms until ConnectedSocket fires, giving up after 50
                // tries.
                for (int i = 0; i < 50 && !connected.WaitOne(0); i++)
                {
                    Thread.Sleep(100);
                    client.Connect("127.0.0.1", port);
                }
                Assert.True(connected.WaitOne(0));
                Assert.Equal(3, client.SendMsg(new byte[] { 1, 2, 3 }));
                Assert.True(serverGot.WaitOne(5000));
                Assert.Equal(new byte[] { 1, 2, 3 }, atServer);
                // The first argument picks the connected user: 0 reaches client, and 1 later
                // reaches quiet.
                Assert.Equal(2, server.SendMsg(0, new byte[] { 9, 8 }));
                Assert.True(clientGot.WaitOne(5000));
                Assert.Equal(new byte[] { 9, 8 }, atClient);

                // A client with no receive handler yet drops what it gets and keeps receiving.
                quiet.Connect("127.0.0.1", port);
                // Waits until quiet is registered as the second user.
                for (int i = 0; i < 50 && server.ArrayConnUser.Count < 2; i++) Thread.Sleep(100);
                // Sent before quiet has a receive handler, so this byte is dropped.
                Assert.Equal(1, server.SendMsg(1, new byte[] { 7 }));
                // Lets the dropped byte arrive before the handler is attached.
                Thread.Sleep(200);
                ManualResetEvent quietGot = new ManualResetEvent(false);
                quiet.RecvBytes += bytes => quietGot.Set();
                Assert.Equal(1, server.SendMsg(1, new byte[] { 4 }));
                // The second message arrives, which shows that quiet kept receiving after the
                // drop.
                Assert.True(quietGot.WaitOne(5000));
                // Its user leaves the server before Stop, which would abort a live receive thread.
                quiet.Disconnect();
                // Waits until the server has removed quiet's user.
                for (int i = 0; i < 50 && server.ArrayConnUser.Count > 1; i++) Thread.Sleep(100);

                client.Disconnect();
                // Releases client's blocked receive handler after its socket is closed.
                closed.Set();
                Assert.True(disconnected.WaitOne(5000));
            }
            finally
            {
                // Cleanup repeats Disconnect and stops the server whether or not the test passed.
                client.Disconnect();
                quiet.Disconnect();
                server.Stop();
            }
        }

        internal static int FreePort()
        {
            // Binding to port 0 lets the operating system pick a free port, which is read back and
            // then released.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
