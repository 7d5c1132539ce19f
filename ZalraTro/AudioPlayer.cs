/*
 * Plays one WAV file through a chosen DirectSound output device and reports its position, volume
 * and peak levels. The constructor builds a chain of file reader, optional conversion to PCM,
 * volume channel, peak meter and output device. Seek and position calls move the file stream
 * directly. The meter's events update one set of levels shared by every player. When playback
 * stops, the output and file are released, so a new player is needed to play again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NAudio.Wave;
using NAudio.Wave.Compression;
using NAudio.Wave.SampleProviders;

namespace ZalraTro
{
    public class AudioPlayer : IAudioPlayer
    {
        /// <summary>
        /// Null until the device opens, and null again after playback stops or file setup fails;
        /// every transport call checks it first.
        /// </summary>
        private IWavePlayer waveOut = null;
        private WaveStream fileWaveStream = null;
        /// <summary>
        /// Set only after the device has opened successfully.
        /// </summary>
        private Guid lastDeviceGuid;
        /// <summary>
        /// Volume stage between the file stream and the meter.
        /// </summary>
        private SampleChannel waveChannel = null;

        /// <summary>
        /// Returns the shared peak levels while an output exists, and a fresh zero pair otherwise;
        /// callers get the live object, so its values keep changing as the meter fires.
        /// </summary>
        public AudioLevel level {
            get
            {
                if (waveOut != null)
                {
                    try
                    {
                        return audioLevel;
                    }
                    catch (Exception e)
                    {

                    }
                }
                return new AudioLevel() { left = 0, right = 0 };
            }
        }
        /// <summary>
        /// Static, so all players write to and read from this one pair of levels.
        /// </summary>
        private static AudioLevel audioLevel = new AudioLevel();
        /// <summary>
        /// Latency is given to DirectSoundOut in milliseconds; the setup result is not checked
        /// here, so a device or file that fails to open shows up later as Play returning false.
        /// </summary>
        public AudioPlayer(String fullFilePath, TimeSpan tcIn, Guid device, int latency, Boolean play)//count full path
        {
            initDevice(fullFilePath, tcIn, device, latency);
            if (play) Play();
        }

        /// <summary>
        /// Builds a fresh list on each call, pairing every DirectSound output device's GUID with
        /// its description.
        /// </summary>
        public static List<SoundDevice> getDevices()
        {
            List<SoundDevice> out_devices = new List<SoundDevice>();
            var devices = NAudio.Wave.DirectSoundOut.Devices.ToList();
            foreach (var v in devices)
            {
                out_devices.Add(new SoundDevice { guid = v.Guid, description = v.Description });
            }
            return out_devices;
        }


        /// <summary>
        /// Moves only when a stream exists and the target lies before its end; in a 60 s file, 30 s
        /// is applied, while 60 s or later returns false and leaves the position unchanged.
        /// </summary>
        public bool SetPosition(TimeSpan tcIn)
        {
            if (fileWaveStream != null && tcIn < fileWaveStream.TotalTime.Duration())
            {
                fileWaveStream.CurrentTime = tcIn;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Both read zero once playback has stopped, because the stopped handler drops the stream.
        /// </summary>
        public TimeSpan CurrentPosition { get { if (fileWaveStream != null) return fileWaveStream.CurrentTime; return TimeSpan.Zero; } }
        public TimeSpan Duration { get { if (fileWaveStream != null) return fileWaveStream.TotalTime; return TimeSpan.Zero; } }
        /// <summary>
        /// Only the Playing state counts; paused, stopped or released outputs give false.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if (waveOut == null) return false;
                if (waveOut.PlaybackState == PlaybackState.Playing)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reads -1 when no volume channel exists; writes outside 0 to 1.5 are ignored without
        /// error, so setting 2.0 leaves the volume unchanged.
        /// </summary>
        public float Volume
        {
            get
            {
                if (waveChannel != null) return waveChannel.Volume;
                return -1;
            }
            set
            {
                if (waveChannel != null)
                {
                    if (value >= 0 && value <= 1.5f) waveChannel.Volume = value;

                }
            }
        }

        /// <summary>
        /// Returns false when no output exists, for example after playback has stopped and released
        /// it.
        /// </summary>
        public bool Play()
        {
            if (waveOut != null)
            {
                waveOut.Play();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Always returns true; stopping raises PlaybackStopped, whose handler releases the output
        /// and the file.
        /// </summary>
        public bool Stop()
        {
            if (!(waveOut == null || waveOut.PlaybackState == PlaybackState.Stopped))
            {
                waveOut.Stop();
            }
            return true;
        }
        /// <summary>
        /// Adds the offset to the current time and applies it only if the result stays before the
        /// end; at 50 s in a 60 s file, seeking 15 s returns false and keeps the position.
        /// </summary>
        public bool SeekForward(int hours, int minutes, int seconds, int milliseconds)
        {
            if (fileWaveStream != null)
            {
                var newpos = fileWaveStream.CurrentTime.Add(new TimeSpan(0, hours, minutes, seconds, milliseconds));
                if (newpos < fileWaveStream.TotalTime)
                {
                    fileWaveStream.CurrentTime = newpos;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Subtracts the offset and applies it only if the result is strictly after zero; at 3 s,
        /// stepping back 5 s gives -2 s and returns false, and stepping back exactly 3 s is refused
        /// too.
        /// </summary>
        public bool SeekBackward(int hours, int minutes, int seconds, int milliseconds)
        {
            if (fileWaveStream != null)
            {
                var newpos = fileWaveStream.CurrentTime.Subtract(new TimeSpan(0, hours, minutes, seconds, milliseconds));
                if (newpos.Ticks > 0)
                {
                    fileWaveStream.CurrentTime = newpos;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Never null, although the return type allows it.
        /// </summary>
        public Guid? GetDevice()
        {
            return lastDeviceGuid;
        }

        /// <summary>
        /// Opens the file as WAV and converts any encoding other than PCM or IEEE float to PCM; the
        /// block-align stream lets later repositioning use positions that don't fall on block
        /// boundaries.
        /// </summary>
        private WaveStream GetWaveStream(String fileFullPath, TimeSpan tcIn)
        {
            WaveStream wavestream = new WaveFileReader(fileFullPath);
            // convert format for playback
            if (wavestream.WaveFormat.Encoding != WaveFormatEncoding.Pcm && wavestream.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
            {
                wavestream = WaveFormatConversionStream.CreatePcmStream(wavestream);
                wavestream = new BlockAlignReductionStream(wavestream);
            }
            // A start time at or past the end is ignored, so playback starts at zero.
            if (tcIn < wavestream.TotalTime.Duration()) wavestream.CurrentTime = tcIn;
            return wavestream;
        }

        /// <summary>
        /// Subscribes the level handler, so each metered block updates the shared levels.
        /// </summary>
        private MeteringSampleProvider GetMeteringSampleProvider(ISampleProvider source)
        {
            var postVolumeMeter = new MeteringSampleProvider(source);
            postVolumeMeter.StreamVolume += postVolumeMeter_StreamVolume;
            return postVolumeMeter;
        }

        /// <summary>
        /// Any earlier output or stream is stopped and dropped first; then the device is opened and
        /// the file chain is built, and a failure at either step returns false.
        /// </summary>
        private Boolean initDevice(String fileFullPath, TimeSpan tcIn, Guid device, int latency)
        {
            if (!(waveOut == null && fileWaveStream == null))
            {
                Stop();
                waveOut = null;
                fileWaveStream = null;
            }

            try
            {
                // If the device can't open, waveOut stays null and nothing else is set up.
                waveOut = new DirectSoundOut(device, latency);
                waveOut.PlaybackStopped += waveOut_PlaybackStopped;
                lastDeviceGuid = device;
            }
            catch (Exception e2)
            {
                return false;
            }
            
            try
            {
                fileWaveStream = GetWaveStream(fileFullPath, tcIn);
                waveChannel = new SampleChannel(fileWaveStream); // adding a WaveChannel for the fun of it

                // The meter wraps the volume channel, so the reported levels include the volume
                // setting.
                initWaveOut(GetMeteringSampleProvider(waveChannel));

            }
            catch (Exception e)
            {
                // With no file the output is released too, so Play has no effect and returns false.
                waveOut.Dispose();
                waveOut = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts the float samples back into a wave provider for the device; an Init failure
        /// returns false.
        /// </summary>
        private Boolean initWaveOut(ISampleProvider sampleProvider)
        {
            try
            {
                waveOut.Init(new SampleToWaveProvider(sampleProvider));
                
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Releases the output and closes the file once playback is no longer running, then zeroes
        /// the levels so meters drop to silence; after this the instance can't play again.
        /// </summary>
        private void waveOut_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (waveOut != null && waveOut.PlaybackState != PlaybackState.Playing)
            {
                waveOut.Dispose();
                waveOut = null;

                if (fileWaveStream != null) fileWaveStream.Close();
                fileWaveStream = null;

                // level
                audioLevel.left = 0;
                audioLevel.right = 0;
            }
        }

        /// <summary>
        /// Takes the first channel's peak for both sides, so after each block right equals left.
        /// </summary>
        private void postVolumeMeter_StreamVolume(object sender, StreamVolumeEventArgs e)
        {
            if (e.MaxSampleValues.Length == 2)
            {
                // can be used when stereo is added later on
                audioLevel.left = e.MaxSampleValues[0];
                audioLevel.right = e.MaxSampleValues[1];
            }
            audioLevel.left = e.MaxSampleValues[0];
            audioLevel.right = audioLevel.left;
        }
    }
}
