using System;
using System.IO;
using System.Xml;
using Basis;
using WELVOBEX.Framework.BasisSECSDriver;
using Xunit;

namespace Tests
{
    public class EngineTests
    {
        private static string Shipped(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        [Fact]
        public void EnginesFromTheShippedConfigsStopAtTheDriversOwnError()
        {
            XmlDocument hostDocument = new XmlDocument();
            hostDocument.Load(Shipped("HostConfig.xml"));
            SECSEngine host = new SECSEngine(hostDocument.DocumentElement);
            SECSEngine equipment = new SECSEngine(Shipped("EqpConfig.xml"));

            Assert.Equal(Config.ePosition.HOST, host.Config.Position);
            Assert.Equal(Config.eConnectionType.Active, host.Config.ConnectionType);
            Assert.Equal(Config.ePosition.EQP, equipment.Config.Position);
            Assert.Equal(Config.eConnectionType.Passive, equipment.Config.ConnectionType);
            Assert.Equal(host.Config.Port, equipment.Config.Port);
            foreach (SECSEngine engine in new[] { host, equipment })
            {
                Exception error = Assert.Throws<Exception>(() => engine.Start());
                Assert.Equal("Can't start driver.", error.Message);
                Assert.Equal(Engine.eDriverState.DisConnected, engine.DriverState);
            }
        }
    }
}
