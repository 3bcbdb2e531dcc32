extern alias Simulator;

using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Component;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Forms;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Processor;
using Xunit;

namespace Tests
{
    [Collection("Simulator")]
    public class SimulatorTests
    {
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
            Assert.Equal(new byte[] { 0x01, 13, 0x41, 6, (byte)'L' }, body.Take(5).ToArray());
            Assert.Equal(new byte[] { 0xA1, 16, 0, 0, 0, 0, 0, 0, 0, 1 }, body.Skip(body.Length - 34).Take(10).ToArray());
            Assert.Equal(string.Join("\r\n",
                "<L [13]", "  <A 'LOT-01'>", "  <B 0x01 0xFF>", "  <BOOLEAN TRUE FALSE>", "  <I1 -1>", "  <I2 -300>", "  <I4 70000>", "  <I8 -5>",
                "  <U1 7>", "  <U2 65535>", "  <U4 4000000000>", "  <U8 1 2>", "  <F4 1.5>", "  <F8 2.25>", ">"), SecsItemCodec.Decode(body, 0));

            Assert.Throws<FormatException>(() => SecsItemCodec.Decode(body.Take(body.Length - 1).ToArray(), 0));
        }

        private static string SecsIILog()
        {
            return ((TextBox)typeof(FrmMain).GetField("txtSECSII", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(BeanFactory.MainForm)).Text;
        }

        private static void WaitFor(Func<bool> pCondition)
        {
            Stopwatch watch = Stopwatch.StartNew();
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
            FrmOpenParameters.Info.PortList = new[] { new FrmOpenParameters.PortItem(port) };
            Comunicator equipment = new Comunicator(), host = new Comunicator();
            try
            {
                FrmOpenParameters.Info.ConnectionType = FrmOpenParameters.Config.eConnectionType.HSMS_Passive;
                equipment.Start();
                FrmOpenParameters.Info.ConnectionType = FrmOpenParameters.Config.eConnectionType.HSMS_Active;
                host.Start();
                WaitFor(() => equipment.DriverState == Comunicator.eDriverState.Selected && host.DriverState == Comunicator.eDriverState.Selected);

                TreeNode areYouThere = BeanFactory.MainForm.trvMessages.Nodes[0].Nodes[0].Nodes[0];
                host.SendRequest(areYouThere);
                WaitFor(() => SecsIILog().Contains("[RECV] S1F2"));
                string log = SecsIILog();
                Assert.Contains("[RECV] S1F1 W SystemBytes=2", log);
                Assert.Contains("[SEND] S1F2 SystemBytes=2 OnLineData\r\n<L [2]\r\n  <A 'SIMEQP'>\r\n  <A 'V01R01'>\r\n>", log);

                host.Stop();
                WaitFor(() => equipment.DriverState == Comunicator.eDriverState.DisConnected);
            }
            finally
            {
                host.Stop();
                equipment.Stop();
                BeanFactory.MainForm.Dispose();
            }
        }
    }
}
