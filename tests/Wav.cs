using System;
using NAudio.Wave;

namespace Tests
{
    /// <summary>
    /// Writes a mono 8 kHz sine of peak 0.5, as 16-bit PCM or as IEEE float.
    /// </summary>
    static class Wav
    {
        public static string Write(string path, double seconds, bool ieeeFloat = false)
        {
            var format = ieeeFloat ? WaveFormat.CreateIeeeFloatWaveFormat(8000, 1) : new WaveFormat(8000, 16, 1);
            using (var writer = new WaveFileWriter(path, format))
            {
                for (int i = 0; i < 8000 * seconds; i++)
                {
                    writer.WriteSample(0.5f * (float)Math.Sin(i * 2 * Math.PI * 440 / 8000));
                }
            }
            return path;
        }
    }
}
