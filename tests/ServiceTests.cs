/*
 * Starts a fresh Service for each test and drives it through three endpoints: WCF over net.tcp on
 * 8007, WSDL over HTTP on 8008, and a socket on 8000 that takes UTF-16 XML packets and answers
 * every message with one byte, 0 when refused and 1 when accepted. File checks rely on the 5 s
 * a.wav that Service places in MEDIA.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using BelraRia;
using Xunit;
using ZalraTro;

namespace Tests
{
    /// <summary>
    /// The service on the settings' default ports, 8000, 8007 and 8008: one at a time.
    /// </summary>
    public class ServiceTests
    {
        static readonly Guid device = AudioPlayer.getDevices()[0].guid;

        /// <summary>
        /// Abort in finally drops the channel without a graceful close, so cleanup does not throw
        /// over the call's own result.
        /// </summary>
        static T WithProxy<T>(Func<IAudioPlayerWS, T> call)
        {
            var factory = new ChannelFactory<IAudioPlayerWS>(new NetTcpBinding(), "net.tcp://localhost:8007/netTCPBinding");
            try { return call(factory.CreateChannel()); }
            finally { factory.Abort(); }
        }

        /// <summary>
        /// Exactly one answer byte is expected per message; the client's 20 s receive timeout turns
        /// a missing answer into a failure.
        /// </summary>
        static byte Send(NetworkStream chyron, string message)
        {
            var data = Encoding.Unicode.GetBytes(message);
            chyron.Write(data, 0, data.Length);
            var answer = new byte[1];
            Assert.Equal(1, chyron.Read(answer, 0, 1));
            return answer[0];
        }

        /// <summary>
        /// The file goes in TagName1, an in-point such as 00:00:02:000 in TagName2 and the device
        /// in TagText2; TagText1 gets a fresh Guid on every call.
        /// </summary>
        static string Packet(string file, string inPoint)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-16\"?><dataPacket><TagName1>" + file + "</TagName1><TagText1>" + Guid.NewGuid()
                + "</TagText1><TagName2>" + inPoint + "</TagName2><TagText2>" + device + "</TagText2></dataPacket>";
        }

        [Fact]
        public void WcfControlsPlayback()
        {
            using (new Service())
            {
                WithProxy(proxy =>
                {
                    Assert.Equal(device, Assert.Single(proxy.getDevices()).guid);
                    // A path climbing out of the media folder is refused, and so is a missing
                    // file.
                    Assert.False(proxy.play("../x.wav", device, TimeSpan.Zero));
                    Assert.False(proxy.play("missing.wav", device, TimeSpan.Zero));
                    Assert.True(proxy.play("a.wav", device, TimeSpan.Zero));
                    Thread.Sleep(300);
                    var time = proxy.getTime();
                    Assert.True(time > TimeSpan.Zero);
                    // A level above 0.4 matches a.wav's sine of peak 0.5.
                    Assert.True(proxy.getLevels().left > 0.4f);
                    Assert.True(proxy.seekForward(0, 0, 1, 0));
                    Assert.True(proxy.getTime() >= time + TimeSpan.FromSeconds(1));
                    Assert.True(proxy.seekBackward(0, 0, 0, 500));
                    // After about 0.3 s, plus 1 s and minus 0.5 s, the position is near 0.8 s, so
                    // 5 s more would pass the 5 s end and is refused.
                    Assert.False(proxy.seekForward(0, 0, 5, 0));
                    Assert.Equal(device, proxy.getDevice());
                    Assert.True(proxy.stop());
                    Assert.Equal(TimeSpan.Zero, proxy.getTime());
                    Assert.Null(proxy.getDevice());
                    return 0;
                });
            }
        }

        [Fact]
        public void ServesTheWsdl()
        {
            using (new Service())
            using (var web = new WebClient())
            {
                Assert.Contains("IAudioPlayerWS", web.DownloadString("http://localhost:8008/?wsdl"));
            }
        }

        [Fact]
        public void ChyronPacketsCacheTheFileAndStartStopPlayIt()
        {
            using (new Service())
            using (var client = new TcpClient("127.0.0.1", 8000) { ReceiveTimeout = 20000 })
            {
                var chyron = client.GetStream();
                // A missing file, a path leaving the media folder and text that is no packet each
                // get 0.
                Assert.Equal(0, Send(chyron, Packet("missing.wav", "00:00:00:000")));
                Assert.Equal(0, Send(chyron, Packet("../BelraRia.exe", "00:00:00:000")));
                Assert.Equal(0, Send(chyron, "no packet"));
                var packet = Encoding.Unicode.GetBytes(Packet("a.wav", "00:00:02:000"));
                // 121 is odd, so with two bytes per UTF-16 character the first write ends
                // mid-character; the 300 ms pause makes the halves arrive apart, and the answer 1
                // comes only after the second half.
                chyron.Write(packet, 0, 121);
                Thread.Sleep(300);
                chyron.Write(packet, 121, packet.Length - 121);
                Assert.Equal(1, chyron.ReadByte());
                Assert.Equal(1, Send(chyron, ">>!START!<<"));
                Assert.True(WithProxy(proxy => proxy.getTime()) >= TimeSpan.FromSeconds(2));

                // An in-point that does not parse is still accepted, and the range check below
                // expects playback between 1 and 2 s.
                Assert.Equal(1, Send(chyron, Packet("a.wav", "soon")));
                Assert.Equal(1, Send(chyron, ">>!START!<<"));
                Assert.Equal(device, WithProxy(proxy => proxy.getDevice()));
                Assert.InRange(WithProxy(proxy => proxy.getTime()), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2));
                Assert.Equal(1, Send(chyron, ">>!STOP!<<"));
                Assert.Equal(TimeSpan.Zero, WithProxy(proxy => proxy.getTime()));
            }
        }

        [Fact]
        public void InstallutilRunsTheProjectInstaller()
        {
            string installutil = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe");
            foreach (var option in new[] { "", "/uninstall " })
            {
                var run = Process.Start(new ProcessStartInfo("mono", installutil + " " + option + "BelraRia.exe")
                    { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true });
                // Standard output is read to its end before WaitForExit so that a full pipe cannot
                // block the child.
                string output = run.StandardOutput.ReadToEnd();
                run.WaitForExit();
                Assert.Equal(0, run.ExitCode);
                Assert.Contains(option == "" ? "OnCommitted" : "OnAfterUninstall", output);
            }
        }

        [Fact]
        public void LogsOpenAndEndsWithCloseOnKill()
        {
            // With a client holding a connection on 8000, the log is expected to show OPEN, and to
            // show CLOSE after the kill that Service.Stop sends.
            using (var service = new Service())
            using (new TcpClient("127.0.0.1", 8000))
            {
                Assert.Contains(": OPEN", service.Log());
                Assert.True(service.Stop());
                Assert.Contains(": CLOSE", service.Log());
            }
        }
    }
}
