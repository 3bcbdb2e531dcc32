/*
 * Opens the host sample's main window and answers its start-up error box from a timer. It then
 * drives the auto-send button through its private click handler, once with an empty interval and
 * once with a zero interval. Each attempt must leave the button reading Start and add one error
 * line to the log, so two error lines in all.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void AutoSendWithAnIntervalThatIsNotAPositiveNumberStaysOff()
        {
            Host_Sample.FrmMain host = null;
            // The start-up error box ("Can't start driver." or a missing Config.xml) is answered.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form tBox in Application.OpenForms.Cast<Form>().Where(f => !(f is Host_Sample.FrmMain)).ToArray())
                        tBox.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                };
                timer.Start();
                // The constructor shows the error box modally, and that box's message loop keeps
                // the timer ticking, so the box is answered and construction can return.
                host = new Host_Sample.FrmMain();
            }
            try
            {
                Func<string, Control> control = name => (Control)typeof(Host_Sample.FrmMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host);
                MethodInfo click = typeof(Host_Sample.FrmMain).GetMethod("btnAutoSend_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (string tInterval in new[] { "", "0" })
                {
                    control("txtInterval").Text = tInterval;
                    // The handler has the (sender, EventArgs) signature, and the sender is passed
                    // as null.
                    click.Invoke(host, new object[] { null, EventArgs.Empty });
                    Assert.Equal("Start", control("btnAutoSend").Text);
                }
                Assert.Equal(2, control("txtLog").Text.Split('\n').Count(l => l.Contains("[ERROR] btnAutoSend_Click")));
            }
            finally
            {
                host.Dispose();
            }
        }
    }
}
