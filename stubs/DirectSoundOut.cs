// Stand-in for NAudio's DirectSound output device, built into ZalraTro only off Windows, where
// there is no dsound.dll. It offers one device and plays into nothing: a thread of its own reads
// the wave provider, latency milliseconds of audio every latency milliseconds, and drops the data,
// so position and level meters move as with a sound card.
using System;
using System.Collections.Generic;
using System.Threading;

namespace NAudio.Wave
{
    public class DirectSoundOut : IWavePlayer
    {
        private static readonly DirectSoundDeviceInfo device = new DirectSoundDeviceInfo
        {
            Guid = new Guid("5a1e0000-0000-4000-8000-00000000d50d"),
            Description = "Stand-in output (no sound)",
            ModuleName = ""
        };
        private readonly Guid deviceGuid;
        private readonly int latency;
        private IWaveProvider waveProvider;
        private Thread thread;
        private volatile PlaybackState playbackState = PlaybackState.Stopped;

        public static IEnumerable<DirectSoundDeviceInfo> Devices
        {
            get { return new[] { device }; }
        }

        public DirectSoundOut(Guid device, int latency)
        {
            deviceGuid = device;
            this.latency = latency;
        }

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public PlaybackState PlaybackState { get { return playbackState; } }

        public float Volume { get; set; } = 1;

        public void Init(IWaveProvider waveProvider)
        {
            this.waveProvider = waveProvider;
        }

        public void Play()
        {
            if (playbackState == PlaybackState.Stopped)
            {
                thread = new Thread(PlaybackThread) { IsBackground = true };
                playbackState = PlaybackState.Playing;
                thread.Start();
            }
            playbackState = PlaybackState.Playing;
        }

        public void Pause()
        {
            if (playbackState == PlaybackState.Playing) playbackState = PlaybackState.Paused;
        }

        /// <summary>
        /// Returns once the playback thread has ended and PlaybackStopped has been raised.
        /// </summary>
        public void Stop()
        {
            playbackState = PlaybackState.Stopped;
            var running = thread;
            if (running != null && running != Thread.CurrentThread) running.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private void PlaybackThread()
        {
            Exception error = null;
            try
            {
                if (deviceGuid != device.Guid) throw new InvalidOperationException("No sound device " + deviceGuid);
                var format = waveProvider.WaveFormat;
                var buffer = new byte[Math.Max(1, format.AverageBytesPerSecond * latency / 1000 / format.BlockAlign) * format.BlockAlign];
                while (playbackState != PlaybackState.Stopped)
                {
                    if (playbackState == PlaybackState.Playing && waveProvider.Read(buffer, 0, buffer.Length) == 0) break;
                    Thread.Sleep(latency);
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            playbackState = PlaybackState.Stopped;
            PlaybackStopped?.Invoke(this, new StoppedEventArgs(error));
        }
    }
}
