using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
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
        public class InfoObject
        {
            public bool Flag { get; set; }
            public short[] Values { get; set; }
            public int Values_ItemCount { get; set; }
        }

        public class MessageObject
        {
            public uint Count { get; set; }
            public string Name { get; set; }
            public InfoObject Info { get; set; } = new InfoObject();
        }

        private static Config LoggingConfig()
        {
            return new Config { SECS1Logger = new SECSLogger(), SECS2Logger = new SECSLogger { LogApplyMode = SECSLogger.eLogApplyMode.Create } };
        }

        private static byte[] WriteFrame(Config config)
        {
            DataBlock block = new DataBlock(config);
            block.WriteItem("Count", DataItem.eDataType.U4, 1, true, (uint)7);
            block.WriteItem("Name", DataItem.eDataType.Ascii, 5, false, "LOT01");
            block.WriteItem("Info", DataItem.eDataType.List, 2, true, null);
            block.WriteItem("Flag", DataItem.eDataType.Bool, 1, true, true);
            block.WriteItem("Values", DataItem.eDataType.I2, 3, false, new short[] { -1, 2, 300 });
            block.WriteItem("Info", DataItem.eDataType.List, -1, true, null);
            return new byte[14].Concat(block.GetSecs1Bytes()).ToArray();
        }

        private static DataItem Definition()
        {
            DataItem root = new DataItem(DataItem.eDataType.List, 0, true, "");
            root.AddChild(new DataItem(DataItem.eDataType.U4, 1, true, "Count"));
            root.AddChild(new DataItem(DataItem.eDataType.Ascii, 20, false, "Name"));
            DataItem info = new DataItem(DataItem.eDataType.List, 2, true, "Info");
            info.AddChild(new DataItem(DataItem.eDataType.Bool, 1, true, "Flag"));
            info.AddChild(new DataItem(DataItem.eDataType.I2, 4, false, "Values"));
            root.AddChild(info);
            return root;
        }

        [Fact]
        public void ItemsWrittenByDataBlockDecodeBackIntoTheMessageObject()
        {
            Config config = LoggingConfig();
            byte[] frame = WriteFrame(config);
            Assert.Equal(new byte[] { 0xB1, 4, 0, 0, 0, 7, 0x41, 5 }, frame.Skip(14).Take(8).ToArray());

            MessageObject target = new MessageObject();
            DataBlock received = new DataBlock(config);
            int index = 14;
            new SecsDecoding.ItemDecoder(config).DecodeItems(ref received, target, Definition(), ref index, frame);

            Assert.Equal(frame.Length, index);
            Assert.Equal(7u, target.Count);
            Assert.Equal("LOT01", target.Name);
            Assert.True(target.Info.Flag);
            Assert.Equal(new short[] { -1, 2, 300 }, target.Info.Values);
            Assert.Equal(3, target.Info.Values_ItemCount);
            Assert.Contains("<I2[3] '-1 2 300'></Values>", received.Secs2Data);
        }

        [Fact]
        public void DecoderRejectsAFrameWhoseFormatDoesNotMatchTheDefinition()
        {
            Config config = LoggingConfig();
            byte[] frame = WriteFrame(config);
            frame[14] = (byte)DataItem.eDataType.I4;
            DataBlock received = new DataBlock(config);
            int index = 14;
            Assert.Throws<InvalidException>(() => new SecsDecoding.ItemDecoder(config).DecodeItems(ref received, new MessageObject(), Definition(), ref index, frame));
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
            ManualResetEvent serverGot = new ManualResetEvent(false), clientGot = new ManualResetEvent(false), connected = new ManualResetEvent(false);
            server.ConnectRequest += socket => server.ConnectResponse(socket, true);
            server.RecvBytes += bytes => { atServer = bytes; serverGot.Set(); };
            client.RecvBytes += bytes => { atClient = bytes; clientGot.Set(); };
            client.ConnectedSocket += () => connected.Set();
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
