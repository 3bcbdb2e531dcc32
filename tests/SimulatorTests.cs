/*
 * Exercises the simulator's lower layers in four tests. The first runs the SECS-II item codec on a
 * nested list of every item type. The second connects two communicators over HSMS on loopback,
 * lets them select each other and has them answer a primary from the library. The third checks
 * that the socket server and client keep their user and thread lists in step, and the fourth
 * disposes two loggers while entries are still queued. The communicator test needs a shown main
 * window in BeanFactory.MainForm, whose tree supplies the message and whose SECS-II box receives
 * the log. WaitFor pumps that window's messages while it polls.
 */
extern alias Simulator;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Component;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Forms;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Processor;
using Xunit;
using SimSocket = Simulator::WELVOBEX.Framework.Socket;

// The classes run one after another: run beside the socket and logger tests, the first window
// sometimes failed to open its display under Mono.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    [Collection("Simulator")]
    public class SimulatorTests
    {
        /// <summary>
        /// A data item named after its own item type.
        /// </summary>
        private static MessageNode Item(string pItemType, string pValue)
        {
            return new MessageNode { Type = MessageNode.eType.eDataItem, ItemType = pItemType, ItemName = pItemType, Value = pValue };
        }

        [Fact]
        public void ItemsEncodeAsSecsIIAndDecodeBack()
        {
            MessageNode header = new MessageNode { Type = MessageNode.eType.eHeader, Stream = "6", Function = "11" };
            MessageNode list = Item(MessageNode.ITEM_TYPE_LIST, string.Empty);
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_ASCII, "LOT-01"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_BINARY, "1|255"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_BOOLEAN, "TRUE|FALSE"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_INT1, "-1"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_INT2, "-300"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_INT4, "70000"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_INT8, "-5"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_UINT1, "7"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_UINT2, "65535"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_UINT4, "4000000000"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_UINT8, "1|2"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_FLOAT4, "1.5"));
            list.Nodes.Add(Item(MessageNode.ITEM_TYPE_FLOAT8, "2.25"));
            header.Nodes.Add(list);

            byte[] body = SecsItemCodec.Encode(header);
            // Each format byte holds the SECS-II type code shifted left two bits, with the number
            // of length bytes in the low bits. So 0x01 is a list with one length byte saying 13
            // items, and 0x41 is an ASCII item of 6 bytes starting with 'L'.
            Assert.Equal(new byte[] { 0x01, 13, 0x41, 6, (byte)'L' }, body.Take(5).ToArray());
            // The last 34 bytes are U8 (2+16), F4 (2+4) and F8 (2+8). 0xA1 is U8 with one length
            // byte, 16 bytes for two values, the first being 1 in big-endian order.
            Assert.Equal(new byte[] { 0xA1, 16, 0, 0, 0, 0, 0, 0, 0, 1 }, body.Skip(body.Length - 34).Take(10).ToArray());
            Assert.Equal(string.Join("\r\n",
                "<L [13]", "  <A 'LOT-01'>", "  <B 0x01 0xFF>", "  <BOOLEAN TRUE FALSE>", "  <I1 -1>", "  <I2 -300>", "  <I4 70000>", "  <I8 -5>",
                "  <U1 7>", "  <U2 65535>", "  <U4 4000000000>", "  <U8 1 2>", "  <F4 1.5>", "  <F8 2.25>", ">"), SecsItemCodec.Decode(body, 0));

            // Dropping the last byte cuts the F8 value short, and Decode is expected to throw a
            // FormatException.
            Assert.Throws<FormatException>(() => SecsItemCodec.Decode(body.Take(body.Length - 1).ToArray(), 0));
        }

        private static string SecsIILog()
        {
            return ((TextBox)typeof(FrmMain).GetField("txtSECSII", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(BeanFactory.MainForm)).Text;
        }

        private static void WaitFor(Func<bool> pCondition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // DoEvents lets queued window work run while the test waits, for up to 10 s. The final
            // assert checks the condition once more, so a timeout fails the test.
            while (!pCondition() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(pCondition());
        }

        [Fact]
        public void TwoComunicatorsSelectAndAnswerAPrimaryFromTheLibrary()
        {
            BeanFactory.MainForm = new FrmMain();
            BeanFactory.MainForm.Show();
            int port = DriverTests.FreePort();
            // Both sides use this one port: the passive side listens on it and the active side
            // connects to it.
            FrmOpenParameters.Info.PortList = new[] { new FrmOpenParameters.PortItem(port) };
            Comunicator equipment = new Comunicator(), host = new Comunicator();
            try
            {
                // The connection type is set before each Start, so the equipment starts passive
                // and the host starts active.
                FrmOpenParameters.Info.ConnectionType = FrmOpenParameters.Config.eConnectionType.HSMS_Passive;
                equipment.Start();
                FrmOpenParameters.Info.ConnectionType = FrmOpenParameters.Config.eConnectionType.HSMS_Active;
                host.Start();
                WaitFor(() => equipment.DriverState == Comunicator.eDriverState.Selected && host.DriverState == Comunicator.eDriverState.Selected);

                // The primary of the first transaction in the default library, which the log shows
                // as S1F1 W.
                TreeNode areYouThere = BeanFactory.MainForm.trvMessages.Nodes[0].Nodes[0].Nodes[0];
                host.SendRequest(areYouThere);
                WaitFor(() => SecsIILog().Contains("[RECV] S1F2"));
                string log = SecsIILog();
                Assert.Contains("[RECV] S1F1 W SystemBytes=2", log);
                Assert.Contains("[SEND] S1F2 SystemBytes=2 OnLineData\r\n<L [2]\r\n  <A 'SIMEQP'>\r\n  <A 'V01R01'>\r\n>", log);

                // Stopping the host is expected to appear as a disconnect on the equipment side.
                host.Stop();
                WaitFor(() => equipment.DriverState == Comunicator.eDriverState.DisConnected);
            }
            finally
            {
                // The finally block stops both communicators and disposes the window even when an
                // assertion above fails.
                host.Stop();
                equipment.Stop();
                BeanFactory.MainForm.Dispose();
            }
        }
    
        [Fact]
        public void SimulatorSocketsKeepTheirLinksAndTheirListsInStep()
        {
            int port = DriverTests.FreePort();
            SimSocket.Server server = new SimSocket.Server(1024);
            SimSocket.Client a = new SimSocket.Client(1024), b = new SimSocket.Client(1024);
            AutoResetEvent got = new AutoResetEvent(false), left = new AutoResetEvent(false), aUp = new AutoResetEvent(false), aGot = new AutoResetEvent(false);
            server.ConnectRequest += socket => server.ConnectResponse(socket, true);
            server.RecvBytes += bytes => got.Set();
            server.DisConnectedSocket += user => left.Set();
            a.ConnectedSocket += () => aUp.Set();
            try
            {
                server.Start("127.0.0.1", port);
                // Connect is retried every 100 ms, up to 50 times, until a reports that it is
                // connected, in case the listener is not ready yet.
                for (int i = 0; i < 50 && !aUp.WaitOne(0); i++)
                {
                    Thread.Sleep(100);
                    a.Connect("127.0.0.1", port);
                }
                b.Connect("127.0.0.1", port);
                // Waits up to 5 s for both users to appear in the server's list; a connected
                // first, so it is index 0.
                for (int i = 0; i < 50 && server.ArrayConnUser.Count < 2; i++) Thread.Sleep(100);

                // a has no receive handler yet: what it gets is dropped and it keeps receiving.
                Assert.Equal(1, server.SendMsg(0, new byte[] { 1 }));
                Thread.Sleep(200);
                a.RecvBytes += bytes => aGot.Set();
                Assert.Equal(1, server.SendMsg(0, new byte[] { 2 }));
                Assert.True(aGot.WaitOne(5000));

                // a leaves, and its receive thread leaves the server's list with it.
                a.Disconnect();
                Assert.True(left.WaitOne(5000));
                // Only b's receive thread is left, and it is still running.
                Assert.Single(server.ArrayThd);
                Assert.True(((Thread)server.ArrayThd[0]).IsAlive);
                // Closing b by its index also empties the thread list.
                server.CloseSocket(0);
                Assert.Empty(server.ArrayThd);
            }
            finally
            {
                a.Disconnect();
                b.Disconnect();
                server.Stop();
            }

            // A handler that closes its user while a block is handled ends the receive loop.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            using (System.Net.Sockets.TcpClient peer = new System.Net.Sockets.TcpClient("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port))
            {
                // Wraps the accepted socket directly, without a server.
                SimSocket.AcceptUser user = new SimSocket.AcceptUser(listener.AcceptSocket());
                user.RecvBytes += bytes => user.Close();
                // Data is already waiting when AcceptConnect is called, and once it returns
                // mSocket is expected to be null.
                peer.GetStream().Write(new byte[] { 1 }, 0, 1);
                user.AcceptConnect();
                Assert.Null(user.mSocket);
            }
            listener.Stop();
        }

        [Fact]
        public void LoggersWriteEveryQueuedEntryWhenDisposed()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), date = DateTime.Now.ToString("yyyy-MM-dd");
            Simulator::WELVOBEX.Framework.Logger simulatorLogger = new Simulator::WELVOBEX.Framework.Logger { LogFolder = folder, LogTitle = "SIM" };
            WELVOBEX.Framework.Logger driverLogger = new WELVOBEX.Framework.Logger { LogFolder = folder, LogTitle = "DRV", Name = "DRV" };
            simulatorLogger.Start();
            driverLogger.Start();
            // The file names differ: the simulator's file ends in .txt and the driver's file ends
            // in .LOG.
            string[] files = { folder + @"\SIM_" + date + ".txt", Path.Combine(folder, "DRV_" + date + ".LOG") };
            // Both writers are running (the first entry is in each file) before the rest is queued.
            simulatorLogger.INFO("entry 0");
            driverLogger.INFO("entry 0");
            foreach (string file in files) Assert.Equal(1, Entries(file, 1));
            for (int i = 1; i < 200; i++)
            {
                simulatorLogger.INFO("entry " + i);
                driverLogger.INFO("entry " + i);
            }
            // Dispose comes right after the last INFO, while entries may still be queued, and all
            // 200 are then expected in each file.
            simulatorLogger.Dispose();
            driverLogger.Dispose();

            foreach (string file in files) Assert.Equal(200, Entries(file, 200));
        }

        /// <summary>
        /// Waits up to 5 s for the file to hold the given number of entries and returns how many it
        /// holds. The simulator's logger joins its folder and file name with a backslash.
        /// </summary>
        private static int Entries(string pFile, int pCount)
        {
            int lines = 0;
            // Counts the lines containing 'entry' every 100 ms, for up to 50 reads, and stops
            // early once pCount is reached.
            for (int i = 0; i < 50 && lines < pCount; i++)
            {
                Thread.Sleep(100);
                using (StreamReader reader = new StreamReader(new FileStream(pFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    lines = reader.ReadToEnd().Split('\n').Count(l => l.Contains("entry"));
            }
            return lines;
        }
    }
}
