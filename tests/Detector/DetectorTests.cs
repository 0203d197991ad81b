/*
 * Starts the built ServerDetector.exe under mono and checks how it ends: with exit code 0 when
 * nothing answers, and still running while a .NET remoting TCP channel offers an object on port
 * 9451.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Xunit;

namespace Tests.Detector
{
	/// <summary>
	/// Runs the built detector as the uninstaller does.
	/// </summary>
	public class DetectorTests
	{
		public class DetectorHelper : MarshalByRefObject {}

		static Process StartDetector()
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerDetector.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"");
			info.UseShellExecute = false;
			return Process.Start(info);
		}

		[Fact]
		public void NoServerExitsZero()
		{
			using (Process detector = StartDetector())
			{
				Assert.True(detector.WaitForExit(60000));
				Assert.Equal(0, detector.ExitCode);
			}
		}

		[Fact]
		public void RunningServerKeepsNoticeOpen()
		{
			// A channel on port 9451 with an object published as DetectorHelper is what the
			// detector finds as a running server.
			TcpServerChannel channel = new TcpServerChannel("detector-test", 9451);
			ChannelServices.RegisterChannel(channel, false);
			DetectorHelper helper = new DetectorHelper();
			RemotingServices.Marshal(helper, "DetectorHelper");
			try
			{
				using (Process detector = StartDetector())
				{
					// The notice is modal: the detector waits on it instead of exiting.
					Assert.False(detector.WaitForExit(15000));
					// Kill ends the waiting detector so the channel can be released.
					detector.Kill();
				}
			}
			finally
			{
				// Disconnect and unregister run even when an assertion fails, freeing the port for
				// later tests.
				RemotingServices.Disconnect(helper);
				ChannelServices.UnregisterChannel(channel);
			}
		}
	}
}
