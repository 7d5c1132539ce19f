/*
 * Checks AudioPlayer on WAV files that Wav writes into a per-test temporary folder, with every
 * player on the first listed device and a latency of 50. Position moves with elapsed time, so
 * timing checks use ranges or polling through WaitFor.
 */
using System;
using System.IO;
using System.Threading;
using NAudio.Wave;
using Xunit;
using ZalraTro;

namespace Tests
{
    public class AudioPlayerTests : IDisposable
    {
        static readonly Guid device = AudioPlayer.getDevices()[0].guid;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a freshly named folder, and
        /// Dispose removes it with its files.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "player" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string twoSeconds;

        public AudioPlayerTests()
        {
            twoSeconds = Wav.Write(Path.Combine(dir, "two.wav"), 2);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms, about 5 s, then checks once more so that a condition
            // still false fails the test.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void GetDevicesListsTheOutputDevices()
        {
            var devices = AudioPlayer.getDevices();
            Assert.Single(devices);
            Assert.NotEqual(Guid.Empty, devices[0].guid);
            Assert.Equal(devices[0].description, devices[0].ToString());
        }

        [Fact]
        public void PlaysFromTheInPointAndAnswersQueries()
        {
            // The in-point is 500 ms; with the last argument true, the player is already playing
            // when the constructor returns.
            var player = new AudioPlayer(twoSeconds, TimeSpan.FromMilliseconds(500), device, 50, true);
            Assert.True(player.IsPlaying);
            Assert.Equal(device, player.GetDevice());
            Assert.Equal(TimeSpan.FromSeconds(2), player.Duration);
            Thread.Sleep(300);
            // Worked: a 500 ms in-point plus 300 ms of sleep gives about 800 ms; the range leaves
            // room for scheduling delays either way.
            Assert.InRange(player.CurrentPosition, TimeSpan.FromMilliseconds(600), TimeSpan.FromMilliseconds(1500));
            Assert.True(player.Stop());
            Assert.False(player.IsPlaying);
        }

        [Fact]
        public void InPointPastTheEndStartsAtZero()
        {
            // A 3 s in-point lies past the 2 s file, so the position falls back to zero.
            var player = new AudioPlayer(twoSeconds, TimeSpan.FromSeconds(3), device, 50, false);
            Assert.Equal(TimeSpan.Zero, player.CurrentPosition);
            Assert.True(player.Play());
            Assert.True(player.IsPlaying);
            player.Stop();
        }

        [Fact]
        public void SeeksKeepInsideTheFile()
        {
            var player = new AudioPlayer(twoSeconds, TimeSpan.FromSeconds(1), device, 50, false);
            // The last two arguments act as seconds and milliseconds: 1000 + 500 = 1500 ms is
            // accepted, but a further 500 ms would land on 2000 ms, the duration itself, and is
            // refused with the position unchanged.
            Assert.True(player.SeekForward(0, 0, 0, 500));
            Assert.Equal(TimeSpan.FromMilliseconds(1500), player.CurrentPosition);
            Assert.False(player.SeekForward(0, 0, 0, 500));
            Assert.Equal(TimeSpan.FromMilliseconds(1500), player.CurrentPosition);
            Assert.True(player.SeekBackward(0, 0, 1, 0));
            Assert.Equal(TimeSpan.FromMilliseconds(500), player.CurrentPosition);
            // Going back 500 ms from 500 would reach exactly zero, and back 1 s would go negative;
            // both are refused, as is SetPosition at the 2 s duration.
            Assert.False(player.SeekBackward(0, 0, 0, 500));
            Assert.False(player.SeekBackward(0, 0, 1, 0));
            Assert.Equal(TimeSpan.FromMilliseconds(500), player.CurrentPosition);
            Assert.True(player.SetPosition(TimeSpan.FromMilliseconds(1900)));
            Assert.Equal(TimeSpan.FromMilliseconds(1900), player.CurrentPosition);
            Assert.False(player.SetPosition(TimeSpan.FromSeconds(2)));
            Assert.Equal(TimeSpan.FromMilliseconds(1900), player.CurrentPosition);
        }

        [Fact]
        public void VolumeTakesZeroToOneAndAHalf()
        {
            // Volume accepts 0 to 1.5 inclusive; 1.6 and -0.1 are ignored, leaving the earlier 0.
            var player = new AudioPlayer(twoSeconds, TimeSpan.Zero, device, 50, false);
            player.Volume = 1.5f;
            Assert.Equal(1.5f, player.Volume);
            player.Volume = 0;
            player.Volume = 1.6f;
            player.Volume = -0.1f;
            Assert.Equal(0, player.Volume);
        }

        [Fact]
        public void LevelIsTheFirstChannelAfterVolumeAndFallsToZeroOnStop()
        {
            // A float file of peak 0.5 at volume 0.5 gives a level near 0.25; the lower bound
            // allows for metered samples short of the sine's peak, and with mono the right channel
            // mirrors the left.
            var player = new AudioPlayer(Wav.Write(Path.Combine(dir, "float.wav"), 2, true), TimeSpan.Zero, device, 50, false);
            player.Volume = 0.5f;
            player.Play();
            WaitFor(() => player.level.left > 0);
            Assert.InRange(player.level.left, 0.2f, 0.26f);
            Assert.Equal(player.level.left, player.level.right);
            player.Stop();
            Assert.Equal(0, player.level.left);
            Assert.Equal(0, player.level.right);
        }

        [Fact]
        public void QueriesAreNeutralWithoutAFileAndAfterTheEnd()
        {
            // With no file, Play fails and Volume reports -1, yet Stop still answers true.
            var missing = new AudioPlayer(Path.Combine(dir, "missing.wav"), TimeSpan.Zero, device, 50, false);
            Assert.False(missing.Play());
            AssertNeutral(missing);
            Assert.Equal(-1, missing.Volume);
            Assert.True(missing.Stop());

            // A 0.2 s file played from the start runs out well within WaitFor's 5 s; Duration then
            // drops to zero and the player answers as if it had no file.
            var player = new AudioPlayer(Wav.Write(Path.Combine(dir, "short.wav"), 0.2), TimeSpan.Zero, device, 50, true);
            WaitFor(() => player.Duration == TimeSpan.Zero);
            AssertNeutral(player);
        }

        static void AssertNeutral(AudioPlayer player)
        {
            Assert.False(player.IsPlaying);
            Assert.Equal(TimeSpan.Zero, player.CurrentPosition);
            Assert.Equal(TimeSpan.Zero, player.Duration);
            Assert.False(player.SeekForward(0, 0, 0, 1));
            Assert.False(player.SeekBackward(0, 0, 0, 1));
            Assert.False(player.SetPosition(TimeSpan.Zero));
            Assert.Equal(0, player.level.left);
        }
    }
}
