/*
 * Builds one host engine from a loaded XmlDocument element and one equipment engine from a file
 * path, both from config files copied beside the test assembly, and checks that the two pair up:
 * host active, equipment passive, same port. Starting either engine is expected to throw the
 * driver's own message and leave it disconnected. The second test relies on that failed Start
 * still starting the SECS2 logger, and polls the logger's dated file for an entry.
 */
using System;
using System.IO;
using System.Threading;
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

        private static string NewFolder()
        {
            // Only a random name under the temp folder is made here; the test expects the logger
            // to create the folder when it writes.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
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
                // Two loggers in one process cannot share one file.
                engine.Config.SECS2Logger.LogFolder = NewFolder();
                // Assert.Throws<Exception> matches the exact type, so an exception of a derived
                // type would fail the test.
                Exception error = Assert.Throws<Exception>(() => engine.Start());
                Assert.Equal("Can't start driver.", error.Message);
                Assert.Equal(Engine.eDriverState.DisConnected, engine.DriverState);
            }
        }

        [Fact]
        public void TheShippedSecs2LoggerStartsWithTheEngineAndWritesToItsFile()
        {
            SECSEngine engine = new SECSEngine(Shipped("EqpConfig.xml"));
            string folder = NewFolder();
            engine.Config.SECS2Logger.LogFolder = folder;
            Assert.Throws<Exception>(() => engine.Start());

            engine.Config.SECS2Logger.INFO("[Recv Message]S2F1");
            string file = Path.Combine(folder, "SECS2_" + DateTime.Now.ToString("yyyy-MM-dd") + ".LOG");
            string text = string.Empty;
            // Polls up to 50 times at 100 ms, about 5 s, because the entry may reach the file some
            // time after INFO returns.
            for (int i = 0; i < 50 && !text.Contains("[INFO] [Recv Message]S2F1"); i++)
            {
                Thread.Sleep(100);
                // FileShare.ReadWrite lets the file be read while the logger still holds it open
                // for writing.
                using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    text = reader.ReadToEnd();
                }
            }
            Assert.Contains("[INFO] [Recv Message]S2F1", text);
        }
    }
}
