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
        private static Config LoggingConfig()
        {
            return new Config { SECS1Logger = new SECSLogger(), SECS2Logger = new SECSLogger { LogApplyMode = SECSLogger.eLogApplyMode.Create } };
        }

        /// <summary>
        /// The item definitions of Basis's S2F1, which the driver would read from its (hidden)
        /// message library: lists of fixed and of variable items, with an Any item in each.
        /// </summary>
        private static DataItem S2F1Definition()
        {
            DataItem fixInfo = new DataItem(DataItem.eDataType.List, 2, true, "L_FIX_INFO");
            fixInfo.AddChild(new DataItem(DataItem.eDataType.Ascii, 10, true, "F_ASC"));
            fixInfo.AddChild(new DataItem(DataItem.eDataType.Any, 1, true, "F_ANY"));
            DataItem fix = new DataItem(DataItem.eDataType.List, 10, false, "L_FIX");
            fix.AddChild(fixInfo);
            DataItem varInfo = new DataItem(DataItem.eDataType.List, 2, true, "L_VAR_INFO");
            varInfo.AddChild(new DataItem(DataItem.eDataType.I2, 10, false, "F_I2"));
            varInfo.AddChild(new DataItem(DataItem.eDataType.Any, 10, false, "F_ANY"));
            DataItem variable = new DataItem(DataItem.eDataType.List, 10, false, "L_VAR");
            variable.AddChild(varInfo);
            DataItem info = new DataItem(DataItem.eDataType.List, 2, true, "L_INFO");
            info.AddChild(fix);
            info.AddChild(variable);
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
            SECSEngine.clsS2F1 message = new SECSEngine().S2F1;
            message.Header = new Header("S2F1", 2, 1, true);
            message.DataBlock = new DataBlock(config);
            message.DataBlock.dataItem = S2F1Definition();
            message.L_INFO.L_FIX_Length = 1;
            message.L_INFO.L_FIX[0].L_FIX_INFO.F_ASC = "BASISSECS";
            message.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY_Type = DataItem.eDataType.Ascii;
            message.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY = "A";
            message.L_INFO.L_VAR_Length = 1;
            message.L_INFO.L_VAR[0].L_VAR_INFO.F_I2 = new short[] { -1, 300 };
            message.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY_Type = DataItem.eDataType.Binary;
            message.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY = new byte[] { 10, 20 };
            message.CreateMessage(message);
            return new byte[14].Concat(message.DataBlock.GetSecs1Bytes()).ToArray();
        }

        [Fact]
        public void AnS2F1BuiltByCreateMessageDecodesBackIntoAFreshS2F1()
        {
            Config config = LoggingConfig();
            byte[] frame = S2F1Frame(config);
            Assert.Equal(new byte[] { 0x01, 2, 0x01, 1, 0x01, 2, 0x41, 10 }, frame.Skip(14).Take(8).ToArray());

            SECSEngine.clsS2F1 received = new SECSEngine().S2F1;
            DataBlock block = new DataBlock(config);
            int index = 14;
            new SecsDecoding.ItemDecoder(config).DecodeItems(ref block, received, S2F1Definition(), ref index, frame);

            Assert.Equal(frame.Length, index);
            Assert.Equal(1, received.L_INFO.L_FIX_Length);
            Assert.Equal("BASISSECS ", received.L_INFO.L_FIX[0].L_FIX_INFO.F_ASC);
            Assert.Equal(DataItem.eDataType.Ascii, received.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY_Type);
            Assert.Equal("A", received.L_INFO.L_FIX[0].L_FIX_INFO.F_ANY);
            Assert.Equal(1, received.L_INFO.L_VAR_Length);
            Assert.Equal(new short[] { -1, 300 }, received.L_INFO.L_VAR[0].L_VAR_INFO.F_I2);
            Assert.Equal(DataItem.eDataType.Binary, received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY_Type);
            Assert.Equal(new byte[] { 10, 20 }, received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY);
            Assert.Equal(2, received.L_INFO.L_VAR[0].L_VAR_INFO.F_ANY_Length);
            Assert.Contains("<I2[2] '-1 300'></F_I2>", block.Secs2Data);
        }

        [Fact]
        public void DecoderRejectsAFrameWhoseFormatDoesNotMatchTheDefinition()
        {
            Config config = LoggingConfig();
            byte[] frame = S2F1Frame(config);
            frame[20] = (byte)DataItem.eDataType.I4;
            DataBlock received = new DataBlock(config);
            int index = 14;
            Assert.Throws<InvalidException>(() => new SecsDecoding.ItemDecoder(config).DecodeItems(ref received, new SECSEngine().S2F1, S2F1Definition(), ref index, frame));
        }

        [Fact]
        public void ConfigReadsBackWhatSaveWrote()
        {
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
                    Assert.Null(loaded.SECS1Logger);
                }
            }
            finally
            {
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
            Assert.Equal(new byte[] { 0, 0, 0, 15, 1, 44, 0x81, 1, 0, 0, 1, 2, 3, 4 }, header.GetData());
            Assert.Equal(0x01020304u, header.SystemByte);

            Header reply = new Header("S1F2", 1, 2, false);
            Assert.Equal(new byte[] { 0, 0, 0, 10, 0, 0, 1, 2 }, reply.GetData().Take(8).ToArray());
        }

        [Fact]
        public void ClientAndServerExchangeBytesOnLoopback()
        {
            int port = FreePort();
            Server server = new Server(1024);
            Client client = new Client(1024);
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
                for (int i = 0; i < 50 && !connected.WaitOne(0); i++)
                {
                    Thread.Sleep(100);
                    client.Connect("127.0.0.1", port);
                }
                Assert.True(connected.WaitOne(0));
                Assert.Equal(3, client.SendMsg(new byte[] { 1, 2, 3 }));
                Assert.True(serverGot.WaitOne(5000));
                Assert.Equal(new byte[] { 1, 2, 3 }, atServer);
                Assert.Equal(2, server.SendMsg(0, new byte[] { 9, 8 }));
                Assert.True(clientGot.WaitOne(5000));
                Assert.Equal(new byte[] { 9, 8 }, atClient);
                client.Disconnect();
                closed.Set();
                Assert.True(disconnected.WaitOne(5000));
            }
            finally
            {
                client.Disconnect();
                server.Stop();
            }
        }

        internal static int FreePort()
        {
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
