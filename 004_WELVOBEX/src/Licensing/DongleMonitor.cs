/*
 * Tracks, through a native library, whether a hardware dongle holding an expected marker string is
 * attached, and reports the result through IsLicensed. StartMonitoring runs an initial check under
 * a lock, then registers a WMI event watcher and a half-hour timer that re-run the check. The
 * timer path also shows a dialog when the dongle stays missing. Application exit tears all of this
 * down through StopMonitoring. Every piece of state is a static field read and written by the
 * caller thread, timer threads and WMI event threads, and CheckDongle overwrites dongleFound on
 * each call.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Licensing
{
	internal class DongleMonitor
	{
		/// <summary>
		/// Takes a function code and passes results back through the out parameters and the buffer;
		/// the buffer is pinned by passing its first element by reference. The code below treats a
		/// returned status of 0 as success.
		/// </summary>
		[DllImport("Rockey4ND.dll", EntryPoint = "Rockey")]
		private static extern ushort Rockey(ushort function, out ushort handle, out uint lp1, out uint lp2, out ushort p1, out ushort p2, out ushort p3, out ushort p4, ref byte buffer);
		private static System.Timers.Timer checkTimer;
		private static bool skipDongleCheck;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal static bool IsLicensed()
		{
			bool result;
			if (DongleMonitor.skipDongleCheck)
			{
				result = DongleMonitor.licensedWithoutDongle;
			}
			else
			{
				if (DongleMonitor.licensedWithoutDongle)
				{
					result = true;
				}
				else
				{
					if (!DongleMonitor.dongleFound && DongleMonitor.checkTimer != null)
					{
						DongleMonitor.checkTimer.Stop();
						DongleMonitor.Recheck(null, null);
						DongleMonitor.checkTimer.Start();
					}
					result = DongleMonitor.dongleFound;
				}
			}
			return result;
		}
		private static object syncRoot;
		private static System.Management.ManagementEventWatcher deviceWatcher;
		private static bool dongleFound;
		private static bool licensedWithoutDongle;
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool CheckDongle()
		{
			bool result;
			try
			{
				DongleMonitor.dongleFound = false;
				byte[] buffer = new byte[1024];
				ushort[] handles = new ushort[32];
				ushort p1 = 0;
				ushort p2 = 0;
				ushort p3 = 0;
				ushort p4 = 0;
				uint lp1 = 0u;
				uint lp2 = 0u;
				ushort status = 0;
				uint[] hardwareIds = new uint[1];
				p1 = 9720;
				p2 = 55766;
				p3 = 59119;
				p4 = 10790;
				Array.Resize<byte>(ref buffer, 1024);
				// A nonzero status from this first call ends the check with false, and the id list
				// is never filled.
				status = DongleMonitor.Rockey(1, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
				if (status != 0)
				{
					result = false;
				}
				else
				{
					hardwareIds[0] = lp1;
					// Each further successful call appends its lp1 value to the list, and the loop
					// stops at the first nonzero status. For example, two attached devices give a
					// list of two ids.
					while (true)
					{
						try
						{
							status = DongleMonitor.Rockey(2, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
							if (status != 0)
							{
								break;
							}
							Array.Resize<uint>(ref hardwareIds, hardwareIds.Length + 1);
							hardwareIds[hardwareIds.Length - 1] = lp1;
						}
						catch (Exception)
						{
						}
					}
					bool found = false;
					for (int i = 0; i < hardwareIds.Length; i++)
					{
						// The buffer is resized to whatever length the previous native call left
						// in p2 before it is pinned again. p2 is then set to 20 for the next call.
						Array.Resize<byte>(ref buffer, (int)p2);
						status = DongleMonitor.Rockey(3, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
						if (status != 0)
						{
							break;
						}
						Array.Resize<byte>(ref buffer, (int)p2);
						p1 = 0;
						p2 = 20;
						status = DongleMonitor.Rockey(5, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
						Array.Resize<byte>(ref buffer, (int)p2);
						status = DongleMonitor.Rockey(10, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
						// The whole buffer is decoded as ASCII and searched for the marker string.
						// A match counts only when the preceding call returned 0.
						found = (status == 0 && Encoding.ASCII.GetString(buffer).IndexOf(AppResources.ProtocolStrings.aCD0E2bYVi(3462)) >= 0);
						// This call runs for every device, matched or not, before the loop either
						// stops on a match or moves to the next id.
						status = DongleMonitor.Rockey(4, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
						if (found)
						{
							break;
						}
					}
					DongleMonitor.dongleFound = found;
				}
			}
			catch (Exception)
			{
				DongleMonitor.dongleFound = false;
			}
			result = DongleMonitor.dongleFound;
			return result;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StartMonitoring()
		{
			// Monitoring starts only when this resource check passes; otherwise no state changes.
			if (AppResources.ProtocolStrings.W6a0cFvlT4(256))
			{
				object syncObject;
				Monitor.Enter(syncObject = DongleMonitor.syncRoot);
				try
				{
					try
					{
						// A failed first check gets exactly one retry.
						if (!DongleMonitor.CheckDongle())
						{
							DongleMonitor.CheckDongle();
						}
						// The watcher is created at most once, and only when no dongle-free
						// licence applies; later calls reuse it.
						if (!DongleMonitor.licensedWithoutDongle && DongleMonitor.deviceWatcher == null)
						{
							DongleMonitor.deviceWatcher = new System.Management.ManagementEventWatcher();
							WqlEventQuery query = new WqlEventQuery(AppResources.ProtocolStrings.aCD0E2bYVi(3480));
							ManagementEventWatcher watcher = DongleMonitor.deviceWatcher;
							watcher.EventArrived += DongleMonitor.OnDeviceChanged;
							DongleMonitor.deviceWatcher.Query = query;
							DongleMonitor.deviceWatcher.Start();
						}
						if (DongleMonitor.checkTimer == null)
						{
							// The interval is in milliseconds: 1,800,000 ms is 30 minutes. The
							// timer is created once and restarted on every call.
							DongleMonitor.checkTimer = new System.Timers.Timer(1800000.0);
							System.Timers.Timer timer = DongleMonitor.checkTimer;
							timer.Elapsed += DongleMonitor.OnCheckTimerElapsed;
						}
						DongleMonitor.checkTimer.Start();
						Application.ApplicationExit += DongleMonitor.OnApplicationExit;
					}
					catch (Exception ex)
					{
						throw ex;
					}
				}
				finally
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StopMonitoring()
		{
			try
			{
				// Clearing both flags and dropping the timer makes IsLicensed report false
				// afterwards while skipDongleCheck is off. The watcher is disposed, but the timer
				// is only stopped. Errors are swallowed.
				DongleMonitor.dongleFound = false;
				DongleMonitor.licensedWithoutDongle = false;
				if (DongleMonitor.deviceWatcher != null)
				{
					DongleMonitor.deviceWatcher.Stop();
					DongleMonitor.deviceWatcher.Dispose();
					DongleMonitor.deviceWatcher = null;
				}
				if (DongleMonitor.checkTimer != null)
				{
					DongleMonitor.checkTimer.Stop();
				}
				DongleMonitor.checkTimer = null;
			}
			catch
			{
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Recheck(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				DongleMonitor.CheckDongle();
				if (!DongleMonitor.dongleFound)
				{
					DongleMonitor.CheckDongle();
				}
			}
			catch (Exception)
			{
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnDeviceChanged(object sender, EventArrivedEventArgs e)
		{
			try
			{
				// Re-checks only while a dongle is recorded, so a device event can clear the
				// licence but never set it.
				if (DongleMonitor.dongleFound)
				{
					DongleMonitor.CheckDongle();
				}
			}
			catch
			{
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnCheckTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				DongleMonitor.CheckDongle();
				if (!DongleMonitor.dongleFound)
				{
					DongleMonitor.CheckDongle();
				}
				if (!DongleMonitor.dongleFound)
				{
					AboutBox.AboutForm dialog = new AboutBox.AboutForm();
					if (dialog.InvokeRequired)
					{
						dialog.Invoke(new MethodInvoker(delegate
						{
							dialog.ShowDialog();
						}));
					}
					else
					{
						dialog.ShowDialog();
					}
				}
			}
			catch
			{
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnApplicationExit(object sender, EventArgs e)
		{
			DongleMonitor.StopMonitoring();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static DongleMonitor()
		{
			// All flags start false, and no watcher or timer exists until StartMonitoring runs.
			DongleMonitor.checkTimer = null;
			DongleMonitor.skipDongleCheck = false;
			DongleMonitor.syncRoot = new object();
			DongleMonitor.deviceWatcher = null;
			DongleMonitor.dongleFound = false;
			DongleMonitor.licensedWithoutDongle = false;
		}
	}
}
